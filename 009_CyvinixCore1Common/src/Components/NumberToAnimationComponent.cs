/*
 * Runs a marker of a named owner animation, choosing the marker by a number. The number is the
 * serialized Number unless a value has been pushed through INumberAcceptor, which takes precedence
 * while it is not NaN. FillStateHelper is built in the constructor with FillStateInner as its
 * callback. It is started on build and when an owner is attached, stopped when the owner is
 * removed, and told of changes on OnAnimated. Provider writes also pass through it. FillStateInner
 * picks the marker with the smallest numeric Id that is not below the number.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;
using AnimationExtensions = Cyvinix.Core1.Common.Extensions.AnimationExtensions;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("[Art]\nНужен для того чтоб вызвать нужный маркер в нужной анимации в зависимости от числа.\n\nIt is needed in order to call the desired marker in the desired animation, depending on the number.")]
	public class NumberToAnimationComponent : CitronComponent<NumberToAnimationComponent>, INumberAcceptor
	{
		[YuzuMember]
		[TangerineTooltip("Пока компонент выключен, то анимации никак не запускаются.\n\nWhile the component is off, the animations do not start in any way.")]
		public bool Enabled
		{
			get { return enabled; }
			[Obsolete("Yuzu Only")]
			set
			{
				// Skips SetAnimatedField when the value is unchanged.
				if (enabled != value)
					this.SetAnimatedField(ref enabled, value);
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public string Id
		{
			get { return id; }
			[Obsolete("Yuzu Only")]
			set
			{
				id = value;
			}
		}

		[YuzuMember]
		public string AnimationId
		{
			get { return animationId; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref animationId, value);
			}
		}

		[YuzuMember]
		public float Number
		{
			get { return number; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref number, value);
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public AnimationExtensions.StartMode StartMode
		{
			get { return startMode; }
			[Obsolete("Yuzu Only")]
			set
			{
				startMode = value;
			}
		}

		[Obsolete]
		private float number;

		double INumberAcceptor.Number
		{
			set { NumberByProvider = value; }
		}

		public double NumberByProvider
		{
			get { return numberByProvider; }
			set { FillStateHelper.SetField(ref numberByProvider, value); }
		}
		[Obsolete]
		private double numberByProvider = double.NaN;

		/// <summary>
		/// Example: with no provider value and number 3 the result is 3. After a provider sets 5 it
		/// is 5 until the field is set back to NaN.
		/// </summary>
		public double NumberActual => double.IsNaN(numberByProvider) ? number : numberByProvider;

		[Obsolete]
		private string animationId = "ByNumber";

		[Obsolete("Use Enabled property")]
		private bool enabled = true;

		[UsedImplicitly]
		protected readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> FillStateHelper;

		public NumberToAnimationComponent() : base()
		{
			FillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (Owner != null)
				FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			else
				FillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			FillStateHelper.ModelChanged();
		}

		private string id;

		private AnimationExtensions.StartMode startMode;

		protected virtual void FillStateInner(bool animated)
		{
			// Does nothing while the owner is in content editing. The same happens if the
			// animation named by AnimationId is missing (the default name is "ByNumber") or if the
			// component is disabled.
			if (Owner.IsContentEditing())
				return;
			if (!Owner.Animations.TryFind(AnimationId, out var animation))
				return;
			if (!Enabled)
				return;

			var number = CalculateUsedNumber();
			// Only markers whose Id parses as a double count. Parsing uses the current culture
			// because no culture is given. Markers with other Ids are ignored, and with no numeric
			// markers nothing runs.
			var numberMarkers = animation.Markers.Where(marker => double.TryParse(marker.Id, out _)).ToList();
			if (numberMarkers.Count > 0)
			{
				Marker findedMarker = null;
				foreach (var marker in numberMarkers)
				{
					var markerNumber = double.Parse(marker.Id);
					if (markerNumber >= number)
					{
						// Keeps the smallest marker number that is at least the number. Example:
						// with markers 1, 5 and 10, a number of 4 selects 5, 10 selects 10, and 12
						// selects none.
						if (findedMarker == null || double.Parse(findedMarker.Id) > markerNumber)
						{
							findedMarker = marker;
						}
					}
				}
				if (findedMarker == null)
				{
					// When every numeric marker is below the number, falls back to the last
					// numeric marker in list order. That is not necessarily the largest Id.
					findedMarker = numberMarkers[numberMarkers.Count - 1];
				}

				// Passes 0 when animated is true and 1 otherwise, and asks for triggers to be
				// invoked in every case.
				animation.TryRun(findedMarker.Id, StartMode, animated ? 0f : 1f, AnimationExtensions.TriggersInvocationMode.InvokeAlways);
			}
		}

		/// <summary>
		/// Subclasses may override this to change the number used for marker selection.
		/// </summary>
		protected virtual double CalculateUsedNumber() => NumberActual;
	}
}
