/*
 * Plays marker segments of one animation on the owner node each time a referenced widget is
 * clicked. The reference helper is set up in CtorPartial to attach OnClick to the target's Clicked
 * event and detach it again. On a click, GetNextMarkerProvider locates the provider holding the
 * animation's currently running marker and steps to the next one according to LoopType. That
 * provider yields a marker id, either fixed or random. The combined run option then decides
 * whether an animation that is already running may be restarted at that marker.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System.Collections.ObjectModel;

namespace Cyvinix.Core1.Common.Components {
	public class OnClickAnimation : CitronedMultiComponentMember, IPropertyLocker
	{
		/// <summary>
		/// Controls how GetNextMarkerProvider steps through MarkersOrder once it reaches the last
		/// provider: Loop wraps to the first, Once stops, and PingPong reverses direction.
		/// </summary>
		public enum LoopTypeEnum
		{
			Loop,
			PingPong,
			Once
		}

		public enum RunAnimationOption
		{
			DoNotRun,
			Run
		}

		/// <summary>
		/// A source of marker ids; ContainsMarkerId lets the component find the current position in
		/// MarkersOrder from the running marker.
		/// </summary>
		public abstract class MarkerProvider
		{
			public enum MarkerProviderRunAnimationOption
			{
				Inherited,
				DoNotRun,
				Run
			}

			/// <summary>
			/// Inherited keeps the component-level IfAnimationRunning; DoNotRun or Run overrides it
			/// for this provider only (see OnClick).
			/// </summary>
			private MarkerProviderRunAnimationOption ifAnimationRunning;
			
			/// <summary>
			/// Null until ProvideAnimationHelper is called, and TangerineListMarkerIds then returns
			/// null.
			/// </summary>
			protected SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> SelectAnimationsHelper;
			public abstract string PeekMarkerId();
			public abstract bool ContainsMarkerId(string markerId);
			[YuzuMember]
			public MarkerProviderRunAnimationOption IfAnimationRunning { get => ifAnimationRunning;
				[System.Obsolete("Yuzu Only")] set => ifAnimationRunning = value; }

			public virtual void ProvideAnimationHelper(SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> newAnimationsHelper)
			{
				SelectAnimationsHelper = newAnimationsHelper;
			}
			public IEnumerable<(string, object)> TangerineListMarkerIds() => SelectAnimationsHelper?.TangerineListMarkerIds(false);
		}

		public class SingleMarkerProvider : MarkerProvider
		{
			private string markerId;
			[YuzuMember]
			[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
			public string MarkerId { get => markerId; [System.Obsolete("Yuzu Only")] set => markerId = value; }

			/// <summary>
			/// Returns the stored id as-is; a null id makes OnClick do nothing.
			/// </summary>
			public override string PeekMarkerId() => MarkerId;

			public override bool ContainsMarkerId(string markerId) => (MarkerId == markerId);
		}

		public class RandomMarkerProvider : MarkerProvider
		{
			public class RandomMarkerWrapper
			{
				private string markerId;
				private SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
				[YuzuMember]
				[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
				public string MarkerId { get => markerId; [System.Obsolete("Yuzu Only")] set => markerId = value; }

				public void ProvideAnimationHelper(SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> newAnimationHelper)
				{
					selectAnimationsHelper = newAnimationHelper;
				}

				public IEnumerable<(string, object)> TangerineListMarkerIds() => selectAnimationsHelper?.TangerineListMarkerIds(false);
			}
			
			[YuzuMember]
			public ObservableCollection<RandomMarkerWrapper> MarkerIds { get; private set; } = new ObservableCollection<RandomMarkerWrapper>();

			/// <summary>
			/// Passes the current helper to wrappers as they are added; changes that carry no
			/// NewItems, such as removals, are ignored.
			/// </summary>
			public RandomMarkerProvider() {
				MarkerIds.CollectionChanged += (sender, args) => {
					if (args.NewItems == null) {
						return;
					}
					foreach (RandomMarkerWrapper item in args.NewItems) {
						item?.ProvideAnimationHelper(SelectAnimationsHelper);
					}
				};
			}
			
			public override string PeekMarkerId() {
				if (MarkerIds.Count <= 0) {
					// An empty list gives an empty string, not null, so OnClick still calls Run
					// with it.
					return string.Empty;
				}
				return MarkerIds[Mathf.RandomInt(MarkerIds.Count)].MarkerId;
			}
			
			/// <summary>
			/// Also pushes the helper to wrappers added earlier, which may have received a null
			/// helper before this call.
			/// </summary>
			public override void ProvideAnimationHelper(SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> newAnimationsHelper)
			{
				base.ProvideAnimationHelper(newAnimationsHelper);
				foreach (var item in MarkerIds) {
					item.ProvideAnimationHelper(SelectAnimationsHelper);
				}
			}

			public override bool ContainsMarkerId(string markerId) => MarkerIds.Any(wrapper => (wrapper.MarkerId == markerId));
		}
		
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
		/// <summary>
		/// Either +1 or -1, used only by PingPong; it persists between clicks, so it holds the
		/// direction of travel.
		/// </summary>
		private int markersMovingDirection = 1;
		private readonly LimeReferenceHelper<Widget> onClickNodeReferenceHelper;
		
		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> OnClickNodeReference {
			get => onClickNodeReferenceHelper;
			// The readonly helper instance is kept, since its Resetup callbacks were bound to it
			// in the constructor; the incoming value is synced into it instead.
			set => onClickNodeReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		public ObservableCollection<MarkerProvider> MarkersOrder { get; private set; } = new ObservableCollection<MarkerProvider>();
		
		[YuzuMember]
		public RunAnimationOption IfAnimationRunning { get => ifAnimationRunning; [System.Obsolete("Yuzu Only")] set => ifAnimationRunning = value; }
		
		[YuzuMember]
		public bool IsEnabled { get => isEnabled; [System.Obsolete("Yuzu Only")] set => isEnabled = value; }
		
		private bool isEnabled = true;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[System.Obsolete("Yuzu Only")]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId; 
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		public LoopTypeEnum LoopType { get => loopType; [System.Obsolete("Yuzu Only")] set => loopType = value; }
		
		public OnClickAnimation()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(null, true, "OnClick");
			// Gives every newly added provider this component's animation helper so its marker
			// drop-downs can list markers.
			MarkersOrder.CollectionChanged += (sender, args) => {
				if (args.NewItems == null) {
					return;
				}
				foreach (MarkerProvider item in args.NewItems) {
					if (item != null) {
						item.ProvideAnimationHelper(selectAnimationsHelper);
					}
				}
			};
			onClickNodeReferenceHelper = new LimeReferenceHelper<Widget>(this, LimeReferenceHelper.TargetReferenceNodeRelativeTextName,
				ReferenceTargetPathTypeEnum.Relative, true, false, null, null, null, null);
			// Must run after onClickNodeReferenceHelper is created, because it calls Resetup on
			// it.
			CtorPartial();
		}

		private MarkerProvider GetNextMarkerProvider()
		{
			// With no providers the result is null and OnClick does nothing.
			if (MarkersOrder.Count == 0) {
				return null;
			}
			MarkerProvider provider = null;
			var ownerNode = GetNodeOwner();
			if (ownerNode != null) {
				if (ownerNode.Animations.TryFind(selectAnimationsHelper.AnimationId, out var animation)) {
					// The first provider that contains the running marker wins; if the animation
					// is missing or no provider matches, playback restarts from the first
					// provider.
					provider = MarkersOrder.FirstOrDefault(prov => prov.ContainsMarkerId(animation.RunningMarkerId));
				}
			}
			if (provider == null) {
				return MarkersOrder[0];
			}
			var index = MarkersOrder.IndexOf(provider);
			switch (LoopType) {
				case LoopTypeEnum.Loop: {
					// With 3 providers, index 2 wraps back to 0.
					if (index != (MarkersOrder.Count - 1)) {
						return MarkersOrder[index + 1];
					} 
					return MarkersOrder[0];
				}
				case LoopTypeEnum.Once: {
					if (index != (MarkersOrder.Count - 1)) {
						return MarkersOrder[index + 1];
					} 
					// At the last provider, Once falls through to return null, so further clicks
					// do nothing.
					break;
				}
				case LoopTypeEnum.PingPong:
				{
					// With 3 providers at index 2 moving +1, newIndex 3 is out of range, so the
					// direction flips to -1 and index 1 is returned.
					var newIndex = index + markersMovingDirection;
					if (markersMovingDirection > 0) {
						if (newIndex < MarkersOrder.Count) {
							return MarkersOrder[newIndex];
						}
						markersMovingDirection *= -1;
						newIndex = index + markersMovingDirection;
						// Only happens with a single provider, where both directions leave the
						// range.
						if (newIndex < 0) {
							return MarkersOrder[0];
						}
						return MarkersOrder[newIndex];
					}
					if (newIndex >= 0) {
						return MarkersOrder[newIndex];
					}
					markersMovingDirection *= -1;
					newIndex = index + markersMovingDirection;
					if (newIndex >= MarkersOrder.Count) {
						return MarkersOrder[MarkersOrder.Count - 1];
					}
					return MarkersOrder[newIndex];
				}
			}
			return null;
		}

		/// <summary>
		/// The next provider is computed before IsEnabled is checked, so a disabled component can
		/// still flip the PingPong direction.
		/// </summary>
		private void OnClick() {
			var markerProvider = GetNextMarkerProvider();
			var markerId = markerProvider?.PeekMarkerId();
			if (IsEnabled && (markerId != null)) {
				var animationOwner = GetNodeOwner();
				if ((animationOwner != null) 
				    && animationOwner.Animations.TryFind(selectAnimationsHelper.AnimationId, out var animationToRun)) {
					// Starts from the component's option; a provider set to Inherited leaves it
					// unchanged.
					var combinedRunOption = IfAnimationRunning;
					switch (markerProvider.IfAnimationRunning) {
						case MarkerProvider.MarkerProviderRunAnimationOption.DoNotRun: 
							combinedRunOption = RunAnimationOption.DoNotRun; 
							break;
						case MarkerProvider.MarkerProviderRunAnimationOption.Run: 
							combinedRunOption = RunAnimationOption.Run; 
							break;
					}
					// DoNotRun only blocks a click while the animation is running; otherwise Run
					// restarts the animation at the chosen marker.
					if ((combinedRunOption == RunAnimationOption.DoNotRun) && animationToRun.IsRunning) {
						return;
					}
					animationToRun.Run(markerId);
				}
			}
		}

		public IEnumerable<(string, object)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			var currentOwner = GetNodeOwner();
			selectAnimationsHelper.OnOwnerChanged(currentOwner);
		}
		
		/// <summary>
		/// Locks OnClickNodeReference against external edits only; every other property, and any
		/// internal edit, stays editable.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) {
			if (!isExternal) {
				return false;
			}
			switch (propertyName) {
				case nameof(OnClickNodeReference): return true;
			}
			return false;
		}
		
		private RunAnimationOption ifAnimationRunning;
		
		private LoopTypeEnum loopType;

		private void CtorPartial()
		{
			// The first lambda attaches OnClick to a target's Clicked event and the second
			// detaches it.
			onClickNodeReferenceHelper.Resetup(
				target => { target.Clicked += OnClick; },
				target => { target.Clicked -= OnClick; }
			);
		}
	}

}
