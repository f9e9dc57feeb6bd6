/*
 * Base for components that pick an animation marker from a widget's measured size. Markers in the
 * chosen animation are named with numbers. FindAppropriateMarker measures the referenced widget by
 * width, height, diagonal or area, and returns the smallest number not below that measure, or the
 * largest number when every marker is below it. A FillStateHelper, driven by flags for build,
 * owner presence and in-game owner and by model changes, calls the subclass's OnFillState and
 * OnCleanState.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core2.Common.Components.ByDistance
{
	public abstract class BaseByDistanceMultiComponentMember : CitronedMultiComponentMember
	{
		private FillStateHelper<Flag> fillStateHelper;
		protected readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
		private readonly LimeReferenceHelper<Widget> distanceWidgetLimeReference;

		private DistanceTypeEnum distanceType;

		protected abstract void OnFillState(bool animated);
		protected abstract void OnCleanState();

		/// <summary>
		/// Succeeds only when the reference resolves to a widget, the component has an owner and an
		/// animation is selected. The size includes scale, so Size (100, 50) at Scale (2, 1) gives
		/// (200, 50).
		/// </summary>
		protected bool TryGetTargetSize(out Vector2 size)
		{
			var widget = (distanceWidgetLimeReference.GetFirstOrDefaultInstance() as Node)?.AsWidget;
			if (widget != null && GetNodeOwner() != null && selectAnimationsHelper.HasAnimation())
			{
				size = widget.Size * widget.Scale;
				return true;
			}
			size = default;
			return false;
		}

		protected string FindAppropriateMarker(out Vector2 forSize)
		{
			if (!TryGetTargetSize(out forSize))
			{
				return null;
			}

			// lowerLimit tracks the largest numeric marker overall, and upperLimit tracks the
			// smallest one at or above checkValue; an empty id means none was found.
			var lowerLimit = (value: float.MinValue, markerId: "");
			var upperLimit = (value: float.MaxValue, markerId: "");
			float checkValue;
			switch (DistanceType)
			{
				case DistanceTypeEnum.Horizontal:
					checkValue = forSize.X;
					break;
				case DistanceTypeEnum.Vertical:
					checkValue = forSize.Y;
					break;
				case DistanceTypeEnum.Diagonal:
					checkValue = forSize.Length;
					break;
				case DistanceTypeEnum.Area:
					// Area is width times height, so markers for this type are compared with
					// values such as 20000 for a 200 by 100 widget.
					checkValue = forSize.X * forSize.Y;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			foreach (var (markerId, _) in selectAnimationsHelper.TangerineListMarkerIds(false))
			{
				// Non-numeric ids are ignored. With markers 50, 100 and 200 and a checkValue of
				// 120, upperLimit ends at 200. With a checkValue of 300 no upper limit is found,
				// so the largest marker, 200, is returned.
				if (!string.IsNullOrEmpty(markerId) && float.TryParse(markerId, out var currentMarkerId))
				{
					if (currentMarkerId > lowerLimit.value)
					{
						lowerLimit = (currentMarkerId, markerId);
					}

					if (currentMarkerId >= checkValue && upperLimit.value > currentMarkerId)
					{
						upperLimit = (currentMarkerId, markerId);
					}
				}
			}

			// With no numeric markers both ids stay empty, so the result is an empty string rather
			// than null.
			if (!string.IsNullOrEmpty(upperLimit.markerId))
			{
				return upperLimit.markerId;
			}
			return lowerLimit.markerId;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет размер которого анализируется\n\nLink to the widget whose size is analyzed")]
		public LimeReferenceHelper<Widget> DistanceWidgetLimeReference
		{
			get => distanceWidgetLimeReference;
			[Obsolete("Yuzu Only")]
			set => distanceWidgetLimeReference.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип относительно, которого вычисляется коэффициент для выбора анимации.\n\nThe type of relative to which the coefficient is calculated to select the animation.")]
		public DistanceTypeEnum DistanceType
		{
			get => distanceType;
			[Obsolete("Yuzu Only")]
			set => distanceType = value;

		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[TangerineStaticProperty]
		[TangerineTooltip("Анимация в рамках которой будет работать компонент\n\nThe animation within which the component will work")]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set
			{
				// Only an actual change of animation triggers a model refresh.
				if (selectAnimationsHelper.TryChangeDisplayAnimationId(value))
				{
					OnModelChanged();
				}
			}
		}

		public BaseByDistanceMultiComponentMember()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(
				null, "ByDistance", Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());
			distanceWidgetLimeReference = new LimeReferenceHelper<Widget>(this);

			CtorPartial();
		}

		public override void OnBuilt()
		{
			base.OnBuilt();
			OnBuiltPartial();
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();

			// The animation helper is retargeted before the fill flags change, so a fill triggered
			// by the flags reads the new owner's animation.
			selectAnimationsHelper.OnOwnerChanged(GetNodeOwner());

			OnOwnerChangedPartial();
		}

		public IEnumerable<(string id, object ivar)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		protected void OnModelChanged()
		{
			ModelChangedPartial();
		}

		private enum Flag
		{
			OnInGameOwnerChanged,
			OnOwnerChanged,
			OnBuilt,
		}

		public enum DistanceTypeEnum
		{
			Horizontal,
			Vertical,
			Diagonal,
			Area,
		}

		private void CtorPartial()
		{
			// Binds the subclass's abstract fill and clean hooks to the helper.
			fillStateHelper = new FillStateHelper<Flag>(true, false, OnFillState, null, OnCleanState);
		}

		private void OnOwnerChangedPartial()
		{
			var nodeOwner = GetNodeOwner();
			// The in-game flag is set only for an owner that is in game, and the owner flag is set
			// for any owner, so losing the owner clears both.
			if (nodeOwner != null && nodeOwner.IsInGame())
			{
				fillStateHelper.Start(Flag.OnInGameOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(Flag.OnInGameOwnerChanged);
			}
			if (nodeOwner != null)
			{
				fillStateHelper.Start(Flag.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(Flag.OnOwnerChanged);
			}
		}

		private void ModelChangedPartial()
		{
			// Lets the helper refresh the filled state after a property such as the animation or
			// the checkpoint marker changes.
			fillStateHelper.ModelChanged();
		}

		private void OnBuiltPartial()
		{
			fillStateHelper.Start(Flag.OnBuilt);
		}
	}
}
