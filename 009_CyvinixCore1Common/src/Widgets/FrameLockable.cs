/*
 * Frame node whose thirteen serialized flags choose which standard widget properties
 * IsPropertyLocked reports as locked. A query answers false for every name unless isExternal is
 * true. For an external query, a Widget property name maps to its own flag, and the flag
 * properties themselves always report locked. Adding another lockable property takes a field, a
 * Yuzu property, and switch cases for both the widget property name and the flag name.
 */
using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Lockable/")]
	public class FrameLockable : Cyvinix.Core1.Common.CitronLifeCycle.CitronBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// Both constructors only pass through to CitronBaseFrame.
		/// </summary>
		public FrameLockable()
		{
		}

		public FrameLockable(Vector2 position) : base(position)
		{
		}

		/// <summary>
		/// Backing fields for the flags below. They default to false, so a fresh frame locks
		/// nothing until a flag is loaded or set.
		/// </summary>
		private bool scaleLocked;
		private bool rotationLocked;
		private bool sizeLocked;
		private bool pivotLocked;
		private bool paddingLocked;
		private bool colorLocked;
		private bool anchorsLocked;
		private bool blendingLocked;
		private bool shaderLocked;
		private bool visibleLocked;
		private bool hitTestMethodLocked;
		private bool clipChildrenLocked;
		private bool renderTargetLocked;

		[YuzuMember]
		public bool ScaleLocked
		{
			get
			{
				return scaleLocked;
			}
			// Obsolete only makes code that assigns the flag get a compiler warning; it does not
			// stop the serializer from setting it on load. The other twelve flags follow the same
			// pattern.
			[Obsolete("Yuzu Only")]
			set
			{
				scaleLocked = value;
			}
		}

		[YuzuMember]
		public bool RotationLocked
		{
			get
			{
				return rotationLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				rotationLocked = value;
			}
		}

		[YuzuMember]
		public bool SizeLocked
		{
			get
			{
				return sizeLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				sizeLocked = value;
			}
		}

		[YuzuMember]
		public bool PivotLocked
		{
			get
			{
				return pivotLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				pivotLocked = value;
			}
		}

		[YuzuMember]
		public bool PaddingLocked
		{
			get
			{
				return paddingLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				paddingLocked = value;
			}
		}

		[YuzuMember]
		public bool ColorLocked
		{
			get
			{
				return colorLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				colorLocked = value;
			}
		}

		[YuzuMember]
		public bool AnchorsLocked
		{
			get
			{
				return anchorsLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				anchorsLocked = value;
			}
		}

		[YuzuMember]
		public bool BlendingLocked
		{
			get
			{
				return blendingLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				blendingLocked = value;
			}
		}

		[YuzuMember]
		public bool ShaderLocked
		{
			get
			{
				return shaderLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				shaderLocked = value;
			}
		}

		[YuzuMember]
		public bool VisibleLocked
		{
			get
			{
				return visibleLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				visibleLocked = value;
			}
		}

		[YuzuMember]
		public bool HitTestMethodLocked
		{
			get
			{
				return hitTestMethodLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				hitTestMethodLocked = value;
			}
		}

		[YuzuMember]
		public bool ClipChildrenLocked
		{
			get
			{
				return clipChildrenLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				clipChildrenLocked = value;
			}
		}

		[YuzuMember]
		public bool RenderTargetLocked
		{
			get
			{
				return renderTargetLocked;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				renderTargetLocked = value;
			}
		}

		/// <summary>
		/// Virtual, so a subclass can lock further names and fall back to this result for the rest.
		/// </summary>
		public virtual bool IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Non-external queries never see a lock, whatever the flags hold.
			if (!isExternal)
			{
				return false;
			}

			// nameof yields the plain member name, so an external query for "Scale" returns
			// ScaleLocked and one for "Size" returns SizeLocked.
			switch (propertyName)
			{
				case nameof(Widget.Scale):
					return ScaleLocked;
				case nameof(Widget.Rotation):
					return RotationLocked;
				case nameof(Widget.Size):
					return SizeLocked;
				case nameof(Widget.Pivot):
					return PivotLocked;
				case nameof(Widget.Padding):
					return PaddingLocked;
				case nameof(Widget.Color):
					return ColorLocked;
				case nameof(Widget.Anchors):
					return AnchorsLocked;
				case nameof(Widget.Blending):
					return BlendingLocked;
				case nameof(Widget.Shader):
					return ShaderLocked;
				case nameof(Widget.Visible):
					return VisibleLocked;
				case nameof(Widget.HitTestMethod):
					return HitTestMethodLocked;
				case nameof(Widget.ClipChildren):
					return ClipChildrenLocked;
				case nameof(Widget.RenderTarget):
					return RenderTargetLocked;
				// The lock flags report locked to every external query, so the lock settings are
				// themselves shielded the same way as the properties they guard.
				case nameof(ScaleLocked):
				case nameof(RotationLocked):
				case nameof(SizeLocked):
				case nameof(PivotLocked):
				case nameof(PaddingLocked):
				case nameof(ColorLocked):
				case nameof(AnchorsLocked):
				case nameof(BlendingLocked):
				case nameof(ShaderLocked):
				case nameof(VisibleLocked):
				case nameof(HitTestMethodLocked):
				case nameof(ClipChildrenLocked):
				case nameof(RenderTargetLocked):
					return true;
				// Any other name, including members of the base frame not listed here, is reported
				// unlocked.
				default:
					return false;
			}
		}
	}
}
