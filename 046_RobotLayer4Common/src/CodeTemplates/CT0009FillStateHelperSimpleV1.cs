/*
 * Uses the FillStateHelper pattern outside any node. DemoProperty1 and DemoProperty2 write through
 * SetField. FillState, handed to the helper, recomputes DemoProperty3 as their sum and raises
 * DemoChanged.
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
	public class CT0009FillStateHelperSimpleV1
	{
		readonly FillStateHelper fillStateHelper;

		float demoProperty1;

		public float DemoProperty1
		{
			get => demoProperty1;

			set => fillStateHelper.SetField(ref demoProperty1, value);
		}

		float demoProperty2;

		public float DemoProperty2
		{
			get => demoProperty2;

			set => fillStateHelper.SetField(ref demoProperty2, value);
		}

		float demoProperty3;

		/// <summary>
		/// Has no setter; the value changes only when FillState runs.
		/// </summary>
		public float DemoProperty3
		{
			get => demoProperty3;
		}

		public event Action DemoChanged;

		public CT0009FillStateHelperSimpleV1()
		{
			fillStateHelper = new FillStateHelper(true, true, false, FillState);
		}

		void FillState(bool animated)
		{
			// For example, DemoProperty1 1.5 and DemoProperty2 2 give 3.5. The event fires after
			// the sum is stored, so listeners read the new value.
			demoProperty3 = demoProperty1 + demoProperty2;

			DemoChanged?.Invoke();
		}
	}
}
