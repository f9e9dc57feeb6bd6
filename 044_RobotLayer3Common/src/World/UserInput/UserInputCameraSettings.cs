/*
 * Holds camera zoom limits and a default zoom. The constructor stores them as given, without
 * checking their order.
 */
namespace Robot.Layer3.Common.World.UserInput
{
    public readonly struct UserInputCameraSettings
    {
        public float MinZoom { get; }
        public float MaxZoom { get; }
        public float DefaultZoom { get; }
        public UserInputCameraSettings(float minZoom, float maxZoom, float defaultZoom)
        {
            MinZoom = minZoom;
            MaxZoom = maxZoom;
            DefaultZoom = defaultZoom;
        }
    }
}
