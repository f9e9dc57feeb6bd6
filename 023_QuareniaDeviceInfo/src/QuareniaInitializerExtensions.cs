/*
 * Extension method that registers a lambda on QuareniaInitializer under DeviceInfo's tag; when
 * run, the lambda calls DeviceInfo.Initialize with the given implementation.
 */
using Quarenia.Common.Initializer;

namespace Quarenia.DeviceInfo;

public static class QuareniaInitializerExtensions
{
    public static void DeviceInfo(this QuareniaInitializer quareniaInitializer, IDeviceInfo deviceInfo)
    {
        quareniaInitializer.RegisterModule(Quarenia.DeviceInfo.DeviceInfo.QuareniaInitializerTag, () => Quarenia.DeviceInfo.DeviceInfo.Initialize(deviceInfo));
    }
}
