/*
 * A toggle frame that drives its look through four markers of one animation. SetSelected and
 * SetActive update the isSelected and isEnable flags and call FillState. FillState maps the pair
 * to a State and runs the matching marker only when that State changes. Clicks reach OnClicked
 * from every Button found in the descendants when OnBuilt runs. OnClicked flips the selection only
 * when the button is enabled and SelfControlled. BuildForTangerine creates the default Button
 * child, the Check image and the marker layout.
 */
using System;
using System.Reflection;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Toggle Button")]
	[TangerineNodeBuilder(nameof(BuildForTangerine))]
	public class ToggleButton : CitronBaseFrame, IPropertyLocker
	{
		/// <summary>
		/// The last visual state applied. It stays Undefined until the first FillState, which makes
		/// that first call rewind the animation.
		/// </summary>
		private State currentState = State.Undefined;
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
		
		public delegate void OnSelectionChanged(bool isSelected, bool byUser);
		public event OnSelectionChanged SelectionChanged;
		public event Action ToggleClicked;
		
		//позволяет кнопке менять состояние самостоятельно.
		//для принудительного изменения состояния можно использовать SetSelected метод
		[YuzuMember]
		public bool SelfControlled
		{
			get => selfControlled;
			[Obsolete("Yuzu Only")]
			set => selfControlled = value;
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		private bool isEnable = true;
		/// <summary>
		/// Stays null until SetSelected is first called, and GetValueOrDefault reads null as
		/// unchecked. Even so, SetSelected(false) on a new button passes the equality check and
		/// raises SelectionChanged.
		/// </summary>
		private bool? isSelected = null;
		private bool selfControlled;

		public ToggleButton()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");
		}

		/// <summary>
		/// With neededCallFillState false the flag changes but the visuals wait for the next
		/// FillState. Repeating the same value later returns early and does not fill either.
		/// </summary>
		public void SetActive(bool value, bool neededCallFillState = true)
		{
			if (isEnable == value)
				return;

			isEnable = value;

			if (neededCallFillState)
				FillState();
		}
		
		/// <summary>
		/// SelectionChanged is raised before FillState, so handlers run while the old animation
		/// state is still shown.
		/// </summary>
		public void SetSelected(bool value, bool byUser = false)
		{
			if (isSelected == value)
				return;
			
			isSelected = value;
			SelectionChanged?.Invoke(value, byUser);
			FillState();
		}

		private void BuildForTangerine()
		{
			Button button = new Button {Id = "Button"};
			Nodes.Add(button);

			Image check = new Image() {Id = "Check", HitTestMethod = HitTestMethod.Contents};
			Nodes.Add(check);

			button.ExpandToContainerWithAnchors();

			Type buttonType = typeof(Button);
			var tangerineNodeBuilderAttribute = buttonType.GetCustomAttribute<TangerineNodeBuilderAttribute>();
			// Runs the Button's own editor builder, a non-public instance method named in its
			// attribute, so the child gets the same default setup as a standalone Button.
			if (tangerineNodeBuilderAttribute?.MethodName != null)
			{
				var method = buttonType.GetMethod(tangerineNodeBuilderAttribute.MethodName,
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

				method?.Invoke(button, new object[0]);
			}

			// Frames 0 and 1 are static inactive poses. Checked plays from frame 2 to the unnamed
			// stop at 12, and Unchecked plays from 13 to the unnamed stop at 23.
			var animation = new Animation(){Id = selectAnimationsHelper.AnimationId};
			animation.Markers.Add(new Marker("Checked_Inactive", 0, MarkerAction.Stop));
			animation.Markers.Add(new Marker("Unchecked_Inactive", 1, MarkerAction.Stop));
			animation.Markers.Add(new Marker("Checked", 2, MarkerAction.Play));
			animation.Markers.Add(new Marker("", 12, MarkerAction.Stop));
			animation.Markers.Add(new Marker("Unchecked", 13, MarkerAction.Play));
			animation.Markers.Add(new Marker("", 23, MarkerAction.Stop));
			Animations.Add(animation);
		}
		
		private void FillState()
		{
			// The switch is on !isEnable, so the true arm is the disabled case. For example,
			// isEnable false with isSelected true gives CheckedInactive.
			State state = !isEnable switch
			{
				true => isSelected.GetValueOrDefault() ? State.CheckedInactive : State.UncheckedInactive,
				false => isSelected.GetValueOrDefault() ? State.Checked : State.Unchecked
			};

			if (state != currentState)
			{
				switch (state)
				{
					case State.CheckedInactive:
						TryRunAnimation("Checked_Inactive", selectAnimationsHelper.AnimationId);
						break;
					case State.UncheckedInactive:
						TryRunAnimation("Unchecked_Inactive", selectAnimationsHelper.AnimationId);
						break;
					case State.Checked:
						TryRunAnimation("Checked", selectAnimationsHelper.AnimationId);
						break;
					case State.Unchecked:
						TryRunAnimation("Unchecked", selectAnimationsHelper.AnimationId);
						break;
				}

				// Only the first change away from Undefined also calls RewindAnimation with 1f.
				if (currentState == State.Undefined)
					this.RewindAnimation(selectAnimationsHelper.AnimationId, 1f);
			}

			currentState = state;
		}

		public System.Collections.Generic.IEnumerable<(string, object)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		private void OnClicked()
		{
			// ToggleClicked is still raised when the button is disabled or not SelfControlled. In
			// those cases the selection is left unchanged.
			if (isEnable && SelfControlled)
				SetSelected(!isSelected.GetValueOrDefault(), true);

			ToggleClicked?.Invoke();
		}
		
		protected override void OnBuilt()
		{
			base.OnBuilt();
			HitTestTarget = true;

			// Every Button descendant present at this point is subscribed, so a single click
			// raises OnClicked once for each subscribed Button that fires Clicked.
			foreach (Node node in Descendants)
			{
				if (node is Button button)
					button.Clicked += OnClicked;
			}
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// HitTestMethod is locked only for external requests; internal ones are never locked.
			if (!isExternal)
				return false;

			switch (propertyName)
			{
				case nameof(HitTestMethod):
					return true;
			}

			return false;
		}

		private enum State
		{
			Undefined,
			CheckedInactive,
			UncheckedInactive,
			Checked,
			Unchecked
		}
	}
}
