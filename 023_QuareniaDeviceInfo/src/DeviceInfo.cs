/*
 * Holds one process-wide object whose properties forward reads to the IDeviceInfo passed to
 * Initialize. Instance stays null until Initialize runs, and it cannot be replaced afterwards.
 */
using System;

namespace Quarenia.DeviceInfo;

public class DeviceInfo
{
    private readonly IDeviceInfo implementation;
    /// <summary>
    /// QuareniaInitializerExtensions registers this module under this key, which is the DeviceInfo
    /// type object itself.
    /// </summary>
    public static object QuareniaInitializerTag => typeof(DeviceInfo);

	public static DeviceInfo Instance { get; private set; }
	public string Model => implementation.Model;
	public string PlatformName => implementation.PlatformName;
	public string Manufacturer => implementation.Manufacturer;
	public string OSVersion => implementation.OSVersion;
	public string DeviceType => implementation.DeviceType;
	public ulong RamSizeBytes => implementation.RamSizeBytes;
	public string Region => implementation.Region;
	public DevicePerformanceClass PerformanceClass => implementation.PerformanceClass;
    public string LocalStoragePath => implementation.LocalStoragePath;
    public string TemporaryLocalStoragePath => implementation.TemporaryLocalStoragePath;

    private DeviceInfo(IDeviceInfo implementation)
    {
        this.implementation = implementation;
    }

    public static void Initialize(IDeviceInfo implementation)
    {
        // A second call throws instead of swapping implementations, so the first one passed in
        // stays for the rest of the process.
        if (Instance != null) throw new InvalidOperationException("DeviceInfo already initialized");
        Instance = new DeviceInfo(implementation);
    }
}
