/*
 * A UI frame loaded from a scene that plays a single Show animation, whose animation and marker
 * are chosen in the editor. The helper is built with the name of the frame's Visible property.
 * Callers start the animation with TryRunShowAnimation and can poll IsAnimationRunning to learn
 * when it has finished.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Utils;
using ValueType = System.ValueType;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public class FrameStartCustomization : CitronBaseFrame
	{
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListVisibleMarkersAnimationIds))]
		public string PanelVisibleAnimationId
		{
			// Animation that holds the Show marker, selected from the helper's list in the editor.
			get => visibleMarkersReferenceHelper.DisplayAnimationId;
			set => visibleMarkersReferenceHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListVisibleMarkersIds))]
		public string PanelVisibleShowMarkerId
		{
			get => visibleMarkersReferenceHelper.GetMarkerId(VisibleMarkers.Show);
			set => visibleMarkersReferenceHelper.SetMarkerId(VisibleMarkers.Show, value);
		}

		public FrameStartCustomization() 
		{
			// Passes the Visible property's name and a single Show marker to the helper.
			visibleMarkersReferenceHelper = new SelectAnimationsHelper<VisibleMarkers>(this, nameof(Visible), (VisibleMarkers.Show, "Show"));
		}

		public bool TryRunShowAnimation()
		{
			// Returns whether the helper could start the Show animation.
			return visibleMarkersReferenceHelper.TryRunAnimation(VisibleMarkers.Show);
		}

		public bool IsAnimationRunning()
		{
			return visibleMarkersReferenceHelper.IsRunning();
		}

		/// <summary>
		/// These two supply the editor's drop-down choices for the animation and marker properties.
		/// </summary>
		public IEnumerable<(string, object)> TangerineListVisibleMarkersAnimationIds()
		{
			return visibleMarkersReferenceHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string, object)> TangerineListVisibleMarkersIds()
		{
			return visibleMarkersReferenceHelper.TangerineListMarkerIds();
		}

		private enum VisibleMarkers
		{
			Show
		}

		/// <summary>
		/// Unlike FrameItemCustomization.Create, a newly constructed instance is passed to
		/// Node.Load, which fills it from the asset at AssetPath.
		/// </summary>
		public static FrameStartCustomization Create()
		{
			var frame = new FrameStartCustomization();
			return Node.Load<FrameStartCustomization>(AssetPath, frame);
		}
		
		private const string AssetPath = "Group_World/Group_GUI/Assets_ItemCustomization/Scenes/StartCustomization";

		private readonly SelectAnimationsHelper<VisibleMarkers> visibleMarkersReferenceHelper;
	}
}
