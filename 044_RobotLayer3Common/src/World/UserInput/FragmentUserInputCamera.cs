using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.World.UserInput
{
	/// <summary>
	/// Input fragment that pans the world camera by dragging and zooms it by the mouse wheel,
	/// keeping the zoom within the camera settings. While disabled, input is ignored.
	/// </summary>
	public class FragmentUserInputCamera : FragmentInput
	{
		private readonly UserInputCameraSettings settings;

		private readonly StateHelper<InputFragmentState> stateHelper;

		private Vector2 dragStartCameraPosition;

		private bool isEnabledDesired;

		/// <summary>
		/// Reports Idle (the default) while detached, whatever the helper holds.
		/// </summary>
		public override InputFragmentState InputState => IsAttached ? stateHelper.Value : default;

		public bool IsEnabledDesired
		{
			get => isEnabledDesired;
			set
			{
				if (isEnabledDesired == value) return;
				isEnabledDesired = value;
				stateHelper.ProcessState();
			}
		}

		public FragmentUserInputCamera(UserInputCameraSettings settings, int fragmentLayer) : base(fragmentLayer)
		{
			this.settings = settings;
			stateHelper = new StateHelper<InputFragmentState>(InputFragmentState.Idle, ProcessStateInner);
			isEnabledDesired = true;
			HitTestTarget = true;

			var dragGesture = new DragGesture();
			dragGesture.Began += () => dragStartCameraPosition = WorldManager.Instance.Camera.Position;
			dragGesture.Changing += () => {
				// The drag distance is in screen units, so it is divided by the zoom to move the
				// camera by the same distance in the world.
				if (stateHelper.Value != InputFragmentState.Idle) return;
				var camera = WorldManager.Instance.Camera;
				camera.Position = dragStartCameraPosition - dragGesture.TotalDragDistance / camera.Zoom;
			};
			Gestures.Add(dragGesture);
		}

		public string GetInfo() => "FragmentUserInputCamera"
			+ $" State = {stateHelper.Value}";

		protected override void OnUpdating(float delta)
		{
			base.OnUpdating(delta);
			stateHelper.ProcessState();

			var wheel = Application.Input.WheelScrollAmount;
			if (stateHelper.Value == InputFragmentState.Idle && wheel != 0) {
				var camera = WorldManager.Instance.Camera;
				camera.Zoom = Mathf.Clamp(camera.Zoom * (1f + wheel * 0.001f), settings.MinZoom, settings.MaxZoom);
			}
		}

		private void ProcessStateInner()
		{
			switch (stateHelper.Value) {
				case InputFragmentState.Idle:
					if (!IsEnabledDesired) {
						stateHelper.Value = InputFragmentState.Pending;
					}
					break;
				case InputFragmentState.Pending:
					if (IsEnabledDesired) {
						stateHelper.Value = InputFragmentState.Idle;
					}
					break;
			}
		}
	}
}
