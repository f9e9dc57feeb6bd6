/*
 * Supplies Android device details to the shared device-info layer. Model, OS, idiom and display
 * data come straight from Xamarin.Essentials, RAM and SIM region come from Android system services
 * reached through the current activity, and CPU data comes from running cat on /proc and /sys
 * files. PerformanceClass combines these: too little RAM or a matching GPU name gives Low, and
 * otherwise an approximate benchmark score for this CPU is ranked against the scores of two fixed
 * reference CPUs. An initializer extension registers an AndroidDeviceInfo instance with the shared
 * DeviceInfo module.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Telephony;
using Xamarin.Essentials;
using Google.Ads.Identifier;
using Quarenia.Common.Initializer;
using Quarenia.Native.Android;
using static Quarenia.DeviceInfo.DeviceInfo;

namespace Quarenia.DeviceInfo.Android
{
    public enum AndroidCpuFamily
    {
        ARM,
        ARM64,
        x86
    }

    public class AndroidDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Fallback returned by Region, GetCpuName and GpuName when the real value cannot be read.
        /// </summary>
        private const string UnknownParameterValue = "Unknown";

        /// <summary>
        /// Equals 1,048,576,000 bytes, slightly less than 1 GiB; RAM below this makes
        /// PerformanceClass report Low.
        /// </summary>
        private const ulong LowRamBytes = 1000L * 1024 * 1024; // 1 GB

        /// <summary>
        /// Each access creates a new instance. Its frequency is passed in Hz, so that
        /// CpuDeviceInfo.MaxFrequencyMHz reads 1200 or 1400.
        /// </summary>
        private static CpuDeviceInfo LowCpuDeviceInfo => new CpuDeviceInfo(2, 1200UL * 1000 * 1000, UnknownParameterValue);
        private static CpuDeviceInfo MediumCpuDeviceInfo => new CpuDeviceInfo(4, 1400UL * 1000 * 1000, UnknownParameterValue);

        #region IDeviceInfo implementation
        public string Model
        {
            get => Xamarin.Essentials.DeviceInfo.Model;
        }

        public string PlatformName {
            get => Xamarin.Essentials.DeviceInfo.Platform.ToString();
        }

        public string Manufacturer {
            get => Xamarin.Essentials.DeviceInfo.Manufacturer;
        }

        public string OSVersion {
            get => Xamarin.Essentials.DeviceInfo.Version.ToString();
        }

        public string DeviceType {
            get => Xamarin.Essentials.DeviceInfo.Idiom.ToString();
        }

        public Xamarin.Essentials.DisplayInfo DisplayInfo {
            get => DeviceDisplay.MainDisplayInfo;
        }

        /// <summary>
        /// Returns 0 when there is no activity or no ActivityManager, and 0 is below LowRamBytes,
        /// so PerformanceClass then reports Low.
        /// </summary>
        public ulong RamSizeBytes
        {
            get
            {
                var activity = NativeEnvironment.Instance.Activity;
                if (activity == null)
                    return 0;
                var am = activity.GetSystemService(Context.ActivityService) as ActivityManager;
                if (am == null)
                    return 0;
                var memoryInfo = new ActivityManager.MemoryInfo();
                am.GetMemoryInfo(memoryInfo);
                return (ulong)memoryInfo.TotalMem;
            }
        }

        /// <summary>
        /// Uses the SIM's country ISO code in lower case, for example "US" becomes "us"; a missing
        /// activity, a missing service or an empty code gives "Unknown".
        /// </summary>
        public string Region
        {
            get
            {
                var activity = NativeEnvironment.Instance.Activity;
                if (activity == null)
                    return UnknownParameterValue;
                var telephonyService = activity.GetSystemService(Context.TelephonyService) as TelephonyManager;
                if (telephonyService == null)
                    return UnknownParameterValue;
                var region = telephonyService.SimCountryIso;
                return string.IsNullOrEmpty(region) ? UnknownParameterValue : region.ToLower();
            }
        }

        /// <summary>
        /// Every access launches one cat process per counted core, and each access of
        /// PerformanceClass reaches this getter again. Cores are assumed to be numbered 0 to n-1,
        /// matching the count from GetCoreNumber. If no file parses, the frequency stays 0.
        /// </summary>
        public CpuDeviceInfo CPUInfo {
            get {
                var coresNumber = GetCoreNumber();
                var cpuName = GetCpuName();
                ulong maxFrequency = 0;
                for (var i = 0; i < coresNumber; ++i)
                {
                    var filePath = $"/sys/devices/system/cpu/cpu{i}/cpufreq/cpuinfo_max_freq";
                    ulong corMaxFrequency = 0;
                    // All android devices have 'cat' command so we can gather information from the file system.
                    using (var process = new Java.Lang.ProcessBuilder(new[] { "/system/bin/cat", filePath }).Start())
                    {
                        // The output is read to its end, however soon the process exits. A
                        // file that fails to parse leaves this core's value at 0, so it cannot
                        // raise the maximum.
                        if (ulong.TryParse(new StreamReader(process.InputStream).ReadToEnd(), out corMaxFrequency) &&
                            corMaxFrequency > maxFrequency)
                        {
                            maxFrequency = corMaxFrequency;
                        }
                    }
                }
                // cpuinfo_max_freq is in kHz, so multiplying by 1000 gives Hz, the unit the
                // reference CPUs also use; for example, 1800000 kHz becomes 1,800,000,000 Hz.
                return new CpuDeviceInfo(coresNumber, maxFrequency * 1000, cpuName);
            }
        }

        /// <summary>
        /// The RAM and GPU checks come first; the benchmark estimate only decides between Low,
        /// Medium and High when neither check applies.
        /// </summary>
        public DevicePerformanceClass PerformanceClass {
            get {
                var isLowRam = RamSizeBytes < LowRamBytes;
                var isInOldPowerVrFamily = GpuName.Contains("powervr sgx 53") || GpuName.Contains("powervr sgx 54");
                if (isLowRam || isInOldPowerVrFamily)
                    return DevicePerformanceClass.Low;
                return GetPerformanceClassFromAntutuScore();
            }
        }

        private string GpuName
        {
            get { return UnknownParameterValue;
            }
        }

        public string LocalStoragePath => Path.Combine(NativeEnvironment.Instance.GetLocalStoragePath(), "downloaded_content/");

        public string TemporaryLocalStoragePath => Path.Combine(NativeEnvironment.Instance.GetTemporaryLocalStoragePath(), "unfinished_downloads/");

        /// <summary>
        /// Does the lookup on a thread-pool thread, and the callback runs on that thread. A null
        /// info object gives (null, false) with no exception. Any exception, including one from a
        /// missing activity, gives (null, false) together with that exception.
        /// </summary>
        public void GetAdvertisingId(Action<(string, bool), Exception> callback)
        {
            Task.Run(() =>
            {
                try
                {
                    var activity = NativeEnvironment.Instance.Activity;
                    var info = AdvertisingIdClient.GetAdvertisingIdInfo(activity.ApplicationContext);
                    if (info != null)
                        callback?.Invoke((info.Id, info.IsLimitAdTrackingEnabled), null);
                    else
                        callback?.Invoke((null, false), null);
                }
                catch (Exception ex)
                {
                    callback?.Invoke((null, false), ex);
                }
            });
        }
        #endregion

        /// <summary>
        /// The regex runs on the full path, and the parent path "/sys/devices/system/cpu/" contains
        /// no "cpu" followed by a digit. So only entries such as cpu0 through cpu7 are counted,
        /// giving 8, while cpufreq or cpuidle are not.
        /// </summary>
        private uint GetCoreNumber()
        {
            uint result = 0;
            // All android devices have 'cpu' folder in /sys/devices/system so we use them to determine number of cores.
            var files = Directory.EnumerateDirectories("/sys/devices/system/cpu/");
            foreach (var file in files)
            {
                if (Regex.IsMatch(file, @"cpu\d"))
                {
                    ++result;
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the first line of /proc/cpuinfo that starts with Hardware; with Multiline set, $
        /// together with . stops the match at the end of that line. For example, "Hardware\t: X"
        /// becomes "X". With no such line the result is "Unknown".
        /// </summary>
        private string GetCpuName()
        {
            // CPU name is specified in specific file which we read in cpu info class.
            var result = UnknownParameterValue;
            using (var process = new Java.Lang.ProcessBuilder(new[] { "/system/bin/cat", "/proc/cpuinfo" }).Start())
            {
                using (var sr = new StreamReader(process.InputStream))
                {
                    var cpuInfo = sr.ReadToEnd();
                    // Filter it to make name more user readable.
                    var match = Regex.Match(cpuInfo, @"Hardware.+$", RegexOptions.Multiline);
                    if (match.Success)
                    {
                        result = match.Value.Replace("Hardware\t: ", "");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Always returns ARM, so GetApproxAntutuScoreFromCoreInfo always uses the 2.0 multiplier.
        /// </summary>
        private static AndroidCpuFamily GetCpuFamily()
        {
            return AndroidCpuFamily.ARM;
        }

        /// <summary>
        /// Thresholds come from the same formula applied to the two reference CPUs, so the class
        /// depends only on where this CPU's score falls between them.
        /// </summary>
        private DevicePerformanceClass GetPerformanceClassFromAntutuScore()
        {
            var approxScore = GetApproxAntutuScoreFromCoreInfo(CPUInfo);

            if (approxScore < GetApproxAntutuScoreFromCoreInfo(LowCpuDeviceInfo))
                return DevicePerformanceClass.Low;
            else if (approxScore < GetApproxAntutuScoreFromCoreInfo(MediumCpuDeviceInfo))
                return DevicePerformanceClass.Medium;
            else
                return DevicePerformanceClass.High;
        }

        /// <summary>
        /// Score is (MHz × √cores × multiplier)² × 0.00035. For the low reference, (1200 × √2 × 2)²
        /// × 0.00035 = 11,520,000 × 0.00035 = 4032. For the medium reference, (1400 × 2 × 2)² ×
        /// 0.00035 = 10976. Squaring keeps the order, so the ranking follows MHz × √cores.
        /// </summary>
        private static double GetApproxAntutuScoreFromCoreInfo(CpuDeviceInfo cpuInfo)
        {
            var cpuFamily = GetCpuFamily();
            var multiplier = 2.0;
            if (cpuFamily == AndroidCpuFamily.ARM64)
                multiplier = 3.0;

            // These coefficient are just based on intuition. :)
            var score = cpuInfo.MaxFrequencyMHz * Math.Sqrt(cpuInfo.CoresNumber) * multiplier;
            return score * score * 0.00035;
        }
    }

    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// Registers under the DeviceInfo module's tag, also passing NativeEnvironment's tag. The
        /// registered action creates an AndroidDeviceInfo and passes it to DeviceInfo.Initialize.
        /// </summary>
        public static void DeviceInfo(this QuareniaInitializer quareniaInitializer)
        {
            quareniaInitializer.RegisterModule(QuareniaInitializerTag, () =>
            {
                Quarenia.DeviceInfo.DeviceInfo.Initialize(new AndroidDeviceInfo());
            }, NativeEnvironment.QuareniaInitializerTag);
        }
    }
}
