/*
 * Fallback IDeviceInfo that reads model, platform, manufacturer, OS version and idiom from
 * Xamarin.Essentials and region from the current culture. The remaining values are fixed: zero
 * RAM, an Unknown CPU with zero cores and zero frequency, and Ultra performance.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Environment = System.Environment;

namespace Quarenia.DeviceInfo;

public class DummyDeviceInfoImplementation : IDeviceInfo
{
    private const string UnknownParameterValue = "Unknown";

    public string Model => Xamarin.Essentials.DeviceInfo.Model;
    public string PlatformName => Xamarin.Essentials.DeviceInfo.Platform.ToString();
    public string Manufacturer => Xamarin.Essentials.DeviceInfo.Manufacturer;
    public string OSVersion => Xamarin.Essentials.DeviceInfo.Version.ToString();
    public string DeviceType => Xamarin.Essentials.DeviceInfo.Idiom.ToString();
    public ulong RamSizeBytes => default;
    public string Region => CultureInfo.CurrentCulture.Name;
    /// <summary>
    /// Builds a new CpuDeviceInfo on every read.
    /// </summary>
    public CpuDeviceInfo CPUInfo => new CpuDeviceInfo(default, default, UnknownParameterValue);
    public DisplayInfo DisplayInfo => DeviceDisplay.MainDisplayInfo;
    public DevicePerformanceClass PerformanceClass => DevicePerformanceClass.Ultra;
    public string LocalStoragePath
    {
        get
        {
            var result = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Adds the app domain's friendly name under the application data folder, so each app
            // domain name gets its own subfolder.
            result = System.IO.Path.Combine(result,AppDomain.CurrentDomain.FriendlyName);
            return result;
        }
    }
    public string TemporaryLocalStoragePath => System.IO.Path.GetTempPath();

    public void GetAdvertisingId(Action<(string id, bool isTrackingLimited), Exception> callback)
    {
        // Runs the callback on a thread-pool thread with a null id, tracking not limited and a
        // null exception; a null callback is skipped.
        Task.Run(() => { callback?.Invoke(default, default); });
    }
}
