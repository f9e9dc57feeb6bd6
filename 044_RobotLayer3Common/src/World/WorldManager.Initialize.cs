using Robot.Layer3.Common.World.UserInput;

namespace Robot.Layer3.Common.World
{
    public partial class WorldManager
    {
        /// <summary>
        /// The world sits on the background layer of its activity, like the match3 background.
        /// </summary>
        private const int FragmentWorldLayer = 10;

        /// <summary>
        /// Zoom limits for the camera input of the world activity.
        /// </summary>
        public UserInputCameraSettings CameraSettings => cameraSettings;

        /// <summary>
        /// Builds the world fragment once, on first use, from the path of the first provider that
        /// has one and with the default zoom of the camera settings.
        /// </summary>
        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;
            UpdateWorldProvider();
            fragmentWorld = new FragmentWorld(worldPath, cameraSettings.DefaultZoom, this, FragmentWorldLayer);
        }
    }
}
