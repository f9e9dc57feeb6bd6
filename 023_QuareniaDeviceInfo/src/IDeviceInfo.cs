/*
 * Contract a platform implementation fulfils. DeviceInfo forwards most of these members, but it
 * exposes neither CPUInfo nor DisplayInfo.
 */
using Xamarin.Essentials;

namespace Quarenia.DeviceInfo;

public interface IDeviceInfo
{
    string Model { get; }
    string PlatformName { get; }
    string Manufacturer { get; }
    string OSVersion { get; }
    string DeviceType { get; }
    string Region { get; }
    ulong RamSizeBytes { get; }
    CpuDeviceInfo CPUInfo { get; }
    DisplayInfo DisplayInfo { get; }
    DevicePerformanceClass PerformanceClass { get; }
    string LocalStoragePath { get; }
    string TemporaryLocalStoragePath { get; }
   
}
