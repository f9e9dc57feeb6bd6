/*
 * Runs the animation marker named after Lime.Application.Platform on the animation selected in
 * AnimationId. A FillStateHelper invokes FillState; the helper is started when the component gets
 * an owner and stopped when the owner is cleared.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary> [Art]
	/// Запускает маркер анимации в зависимости от текущей платформы (Android, iOS, Win и т.д.)
	///
	/// Triggers an animation marker based on the current platform (Android, iOS, Win, etc.)</summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("[Art]\nЗапускает маркер анимации в зависимости от текущей платформы (Android, iOS, Win и т.д.)\n\nTriggers an animation marker based on the current platform (Android, iOS, Win, etc.)")]
	public class AnimateByPlatformComponent : NodeComponent
	{
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
		
		private FillStateHelper fillStateHelper;
		
		private void FillState(bool animated)
		{
			// Owner is read once, and without an owner there is nothing to animate.
			Node owner = Owner;
			if (owner == default) return;
			// The marker is looked up by the string form of the platform value, so the marker name
			// has to match that text.
			owner.TryRunAnimation(Lime.Application.Platform.ToString(), selectAnimationsHelper.AnimationId);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		public AnimateByPlatformComponent()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(Owner);
			CtorPartial();
		}

		public IEnumerable<(string displayMarkerName, object markerId)> TangerineListAnimationIds()
		{
			return selectAnimationsHelper.TangerineListAnimationIds();
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			// The animation helper learns the new owner before the fill helper is started, so a
			// fill triggered by Start works against the current owner.
			selectAnimationsHelper.OnOwnerChanged(Owner);
			OnOwnerChangedPartial(oldOwner);
		}
		
		void OnOwnerChangedPartial(Node owner)
		{
			if (Owner != null) fillStateHelper.Start();
			else fillStateHelper.Stop();
		}
		
		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}
	}
}
