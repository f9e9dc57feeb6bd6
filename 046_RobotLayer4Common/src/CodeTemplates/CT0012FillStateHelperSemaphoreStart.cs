/*
 * Uses a FillStateHelper keyed by the HierarchyIndependentComponent enum, where start and stop
 * requests are made per key. OnBuilt starts the OnBuilt key, and owner changes start or stop the
 * OnOwnerChanged key. FillStateInner recomputes DemoProperty3 as the sum of the other two
 * properties and raises DemoChanged.
 */
using System;
using Lime;
using Yuzu;
using Quarenia.Network;
using Quarenia.Analytics;
using Quarenia.CrashReporting;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Solvelix.Common.Analytics;
using Match3.Meta;
using Robot.Layer3.Common;

namespace Robot.Layer4.Common.CodeTemplates
{
	public class CT0012FillStateHelperSemaphoreStart : CitronComponent<CT0012FillStateHelperSemaphoreStart>
	{
		/// <summary>
		/// Generic over the key enum, so each Start and Stop call names which lifecycle key it
		/// affects.
		/// </summary>
		readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		float demoProperty1;

		public float DemoProperty1
		{
			get => demoProperty1;

			// Goes through SetField so the helper receives the change; demoProperty3 is recomputed
			// only by FillStateInner.
			set => fillStateHelper.SetField(ref demoProperty1, value);
		}

		float demoProperty2;

		public float DemoProperty2
		{
			get => demoProperty2;

			set => fillStateHelper.SetField(ref demoProperty2, value);
		}

		float demoProperty3;

		public float DemoProperty3
		{
			get => demoProperty3;
		}

		public event Action DemoChanged;

		public CT0012FillStateHelperSemaphoreStart()
		{
			// This generic constructor takes two flags and the fill callback, unlike the
			// four-argument untyped helper used in other templates.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			// Marks the component as built; the OnOwnerChanged key is added or removed separately as the
			// owner changes.
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}
		
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			// Attaching to an owner starts the OnOwnerChanged key and detaching stops only that key,
			// leaving the OnBuilt key as it was.
			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		/// <summary>
		/// For example, 2 and 0.5 give 2.5. DemoChanged fires after the sum is stored, so handlers
		/// read the updated DemoProperty3.
		/// </summary>
		void FillStateInner(bool animated)
		{
			demoProperty3 = demoProperty1 + demoProperty2;

			DemoChanged?.Invoke();
		}
	}
}
