/*
 * Sets the owning FrameProgress's RuntimeProgress from numbers pushed into this component. A value
 * written to Number is used directly unless both a current and a maximum value have arrived
 * through the acceptors handed out by FindById; in that case their capped ratio is used instead.
 * Every input goes to fillStateHelper, whose callback is FillStateInner. Building the component or
 * attaching an owner starts the helper, and detaching stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.Widgets;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Нужен для вызова анимации прогресса с нужным прогрессом, опираясь на данные, полученные у NumberAcceptors.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineAllowedParentTypes(typeof(FrameProgress))]
	[TangerineTooltip("Нужен для вызова анимации прогресса с нужным прогрессом, опираясь на данные, полученные у NumberAcceptors.\n\n" +
		"It is needed to call the progress animation with the desired progress,\n" +
		"based on the data received from the NumberAcceptors."
	)]
	public class NumberAcceptorToFrameProgressComponent : CitronComponent<NumberAcceptorToFrameProgressComponent>, INumberAcceptor, IReferencableComponent, IMultiReferencableComponent<INumberAcceptor>
	{
		[TangerineStaticProperty] [YuzuMember] public string Id { get; [Obsolete("Yuzu Only")] set; }
		[TangerineStaticProperty] [YuzuMember] public string CurValueComponentId { get; [Obsolete("Yuzu Only")] set; }
		[TangerineStaticProperty] [YuzuMember] public string MaxValueComponentId { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// These values come only from the acceptors that FindById returns for MaxValueComponentId
		/// and CurValueComponentId, and they take precedence over number only once both are
		/// non-null.
		/// </summary>
		private double? overrideCurValue;
		private double? overrideMaxValue;

		private double? number;
		/// <summary>
		/// The setter has no getter, and writes go through fillStateHelper.SetField rather than
		/// straight into the field.
		/// </summary>
		public double Number { set => fillStateHelper.SetField(ref number, value); }
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		/// <summary>
		/// Each acceptor is created on the first enumeration that matches its id and is reused
		/// afterwards, so repeated lookups return the same instance.
		/// </summary>
		private DelegatableNumberAcceptor curValueDelegatableNumberAcceptor;
		private DelegatableNumberAcceptor maxValueDelegatableNumberAcceptor;

		public NumberAcceptorToFrameProgressComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true,
				false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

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
		/// The method does nothing unless the owner is a FrameProgress, and it ignores the animated
		/// flag.
		/// </summary>
		private void FillStateInner(bool animated)
		{
			if (Owner is not FrameProgress framePrimaryAnimationProgress) return;

			if (overrideCurValue != null && overrideMaxValue != null)
			{
				// A zero maximum counts as full, and only the upper bound is capped: cur 3 and max
				// 4 give 0.75, cur 5 and max 4 give 1.25 capped to 1, and max 0 gives 1.
				framePrimaryAnimationProgress.RuntimeProgress =
					overrideMaxValue == 0 ? 1 :
					Mathf.Min(1, (float)(overrideCurValue / overrideMaxValue));
				return;
			}

			// When either override is missing, the raw number is used, or 0 if Number was never
			// set.
			framePrimaryAnimationProgress.RuntimeProgress = (float) (number ?? default);
		}
	
		IEnumerable<INumberAcceptor> IMultiReferencableComponent<INumberAcceptor>.FindById(string componentId)
		{
			IEnumerable<INumberAcceptor> enumerable = null;
			FindByIdPartial(componentId, ref enumerable);
			return enumerable ?? Enumerable.Empty<INumberAcceptor>();
		}

		private void FindByIdPartial(string componentId, ref IEnumerable<INumberAcceptor> enumerable)
		{
			// Impl is a lazy iterator, so no acceptor is created until the caller enumerates the
			// result. An id equal to both configured ids yields both acceptors, the max acceptor
			// first.
			enumerable = Impl();
			
			IEnumerable<INumberAcceptor> Impl()
			{
				if (componentId == MaxValueComponentId)
				{
					// Each received value is stored as the override, and then the helper is
					// notified through ModelChanged.
					maxValueDelegatableNumberAcceptor ??= new DelegatableNumberAcceptor(value =>
					{
						overrideMaxValue = value;
						fillStateHelper.ModelChanged();
					});
					yield return maxValueDelegatableNumberAcceptor;
				}

				if (componentId == CurValueComponentId)
				{
					curValueDelegatableNumberAcceptor ??= new DelegatableNumberAcceptor(value =>
					{
						overrideCurValue = value;
						fillStateHelper.ModelChanged();
					});
					yield return curValueDelegatableNumberAcceptor;
				}
			}
		}
	}
}
