/*
 * Reports Android device facts to the platform-info manager: a persistent device identifier, phone
 * or tablet class, hardware and OS details, install source, SIM region, a low-end verdict and
 * whether the app runs under an emulator. Most values are read on each property access from Build,
 * from system services reached through the supplied activity delegate, or from sysfs and procfs
 * files. When a source is absent they fall back to "Unknown" or 0. Emulator detection runs nine
 * independent probes over build strings, system properties, kernel and process files, blacklisted
 * file names and installed packages. Activate starts that scan on a thread-pool thread, and the
 * result is cached once under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core1.Android;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.PlatformInfo;
using Java.IO;
using Lime;
using Exception = System.Exception;
using Yuzu;
using File = System.IO.File;

namespace Cyvinix.Core2.Android.PlatformInfo
{
	public class PlatformInfoNativeEnvironmentImpl : PlatformInfoManager.INativeEnvironment
	{
		/// <summary>
		/// Fallback text the string properties return when the platform gives null or empty values.
		/// </summary>
		private const string UnknownParameterValue = "Unknown";

		/// <summary>
		/// Called on each use rather than stored as an activity, so properties see the current
		/// activity and must handle it returning null.
		/// </summary>
		private readonly Func<Activity> activityProvider;
		private readonly object isEmulatorLock;
		/// <summary>
		/// Null until the first emulator scan finishes; isEmulatorLock guards both the null check
		/// and the assignment, so concurrent callers run the scan only once.
		/// </summary>
		private bool? cachedIsEmulator;

		string PlatformInfoManager.INativeEnvironment.DeviceId
		{
			get
			{
				string androidId = null;
				try
				{
					androidId = Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
				}
				catch
				{
				}

				// An empty value, "unknown" or "0" is not returned here. The setting is then read
				// a second time and returned as is. Only an exception from that second read leads
				// to the file-based fallback.
				if (!string.IsNullOrEmpty(androidId) && androidId != "unknown" && androidId != "0")
				{
					return androidId;
				}

				try
				{
					return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
				}
				catch
				{
					// Once written, the fallback identifier lives in a settings file, so later
					// calls and later runs return the same GUID.
					var plainPlatformInfoFilePath = GameEnvironment.GetDataCustomFilePath("PlatformInfo.dat");
					if (File.Exists(plainPlatformInfoFilePath))
					{
						try
						{
							var plainPlatformInfo = PersistenceLibrary.ForSettings.ReadObjectFromFile<PlainPlatformInfo>(plainPlatformInfoFilePath);
							return plainPlatformInfo.DeviceId;
						}
						catch (Exception e)
						{
							// An unreadable file is logged here, deleted below and replaced by a
							// fresh GUID, so the identifier changes in that case.
							Log.Instance.Warning($"Can not read PlainPlatformInfo from file \"{plainPlatformInfoFilePath}\" {e}");
						}

						File.Delete(plainPlatformInfoFilePath);
					}
					
					var info = new PlainPlatformInfo(Guid.NewGuid().ToString());
					// Written in binary format and read back through the same persistence library
					// above.
					PersistenceLibrary.ForSettings.WriteObjectToFile<PlainPlatformInfo>(plainPlatformInfoFilePath, info, Lime.Persistence.Format.Binary);
					return info.DeviceId;
				}
			}
		}

		PlatformInfoManager.DeviceType PlatformInfoManager.INativeEnvironment.DeviceTypeValue
		{
			get
			{
				// Dividing the pixel size by dots per inch gives width and height in inches; the
				// vector length is the diagonal.
				var size = Lime.Application.MainWindow.Display.Size;
				var dpi = Lime.Application.ScreenDPI;

				// A zero DPI component would make the division meaningless, so the device is
				// classed as a phone.
				if (dpi.X == 0.0f || dpi.Y == 0.0f)
				{
					return PlatformInfoManager.DeviceType.Phone;
				}

				// Example: 1080x1920 at 420 dpi gives about 2.57x4.57 inches, a diagonal near 5.2,
				// so Phone; 1600x2560 at 240 dpi gives about 12.6, so Tablet.
				var diagonal = (size / dpi).Length;
				// Threshold in inches; a diagonal of exactly 7 counts as Tablet.
				const float deviceSizeFactor = 7;
				if (diagonal < deviceSizeFactor)
				{
					return PlatformInfoManager.DeviceType.Phone;
				}

				return PlatformInfoManager.DeviceType.Tablet;
			}
		}

		string PlatformInfoManager.INativeEnvironment.Manufacturer => !string.IsNullOrEmpty(Build.Manufacturer) ? Build.Manufacturer : UnknownParameterValue;

		string PlatformInfoManager.INativeEnvironment.ModelId => !string.IsNullOrEmpty(Build.Model) ? Build.Model : UnknownParameterValue;

		string PlatformInfoManager.INativeEnvironment.DeviceDescription => UnknownParameterValue;

		ulong PlatformInfoManager.INativeEnvironment.RamSizeBytes
		{
			get
			{
				var activity = activityProvider();
				if (activity == null)
				{
					return 0;
				}

				var pm = activity.Application?.PackageManager;
				// ReSharper disable once UnusedVariable
				var package = pm?.GetInstallerPackageName(ActivityDelegate.Instance.Activity.PackageName);

				// A missing activity or service yields 0, which IsLowEnd counts as at or below 1
				// GiB.
				var activityManager = activity.GetSystemService(Context.ActivityService) as ActivityManager;
				if (activityManager == null)
				{
					return 0;
				}

				// TotalMem is the total memory accessible to the kernel, in bytes.
				var memoryInfo = new ActivityManager.MemoryInfo();
				activityManager.GetMemoryInfo(memoryInfo);

				return (ulong) memoryInfo.TotalMem;
			}
		}

		string PlatformInfoManager.INativeEnvironment.ApplicationSource
		{
			get
			{
				var pm = activityProvider()?.Application?.PackageManager;
				// The installer's package name, or null when none was recorded, which becomes
				// "Unknown".
				var package = pm?.GetInstallerPackageName(ActivityDelegate.Instance.Activity.PackageName);
				return !string.IsNullOrWhiteSpace(package) ? package : UnknownParameterValue;
			}
		}

		/// <summary>
		/// Bytes available to the app on the filesystem that holds the local application data
		/// folder.
		/// </summary>
		long PlatformInfoManager.INativeEnvironment.StorageFreeSpaceBytes => new StatFs(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)).AvailableBytes;

		string PlatformInfoManager.INativeEnvironment.SystemVersion => Build.VERSION.SdkInt.ToString();

		string PlatformInfoManager.INativeEnvironment.Region
		{
			get
			{
				var activity = activityProvider();
				if (activity == null)
				{
					return UnknownParameterValue;
				}

				var telephonyManager = activity.GetSystemService(Context.TelephonyService) as global::Android.Telephony.TelephonyManager;
				if (telephonyManager == null)
				{
					return UnknownParameterValue;
				}

				// Country code of the SIM provider, lowercased so "US" becomes "us"; an empty code
				// gives "Unknown".
				var region = telephonyManager.SimCountryIso;
				return !string.IsNullOrEmpty(region) ? region.ToLower() : UnknownParameterValue;
			}
		}

		bool PlatformInfoManager.INativeEnvironment.IsLowEnd
		{
			get
			{
				// 1024*1024*1024 is 1 GiB (1073741824 bytes); a device reporting 0 RAM also lands
				// here.
				if (((PlatformInfoManager.INativeEnvironment)this).RamSizeBytes <= 1024 * 1024 * 1024)
				{
					return true;
				}

				// Each core's cpuinfo_max_freq is in kHz, so the sum is the total peak kHz across
				// cores; a core whose file can't be read adds -1.
				long cpuFrequencySummary = 0;
				var cpuCoresCount = System.Environment.ProcessorCount;
				for (var i = 0; i < cpuCoresCount; ++i)
				{
					cpuFrequencySummary += GetCpuFrequency(i);
				}

				// 2,400,000 kHz in total. For example, four cores at 600000 kHz each sum exactly
				// to this and count as low end.
				const long cpuFreqFirstGenFor4Cores = 2400 * 1000;
				if (cpuFrequencySummary <= cpuFreqFirstGenFor4Cores)
				{
					return true;
				}

				// The emulator scan is the costliest test and runs only when the RAM and CPU
				// checks pass.
				if (((PlatformInfoManager.INativeEnvironment)this).IsEmulator)
				{
					return true;
				}

				return false;
			}
		}

		bool PlatformInfoManager.INativeEnvironment.IsEmulator
		{
			get
			{
				// Blocks while a background scan from Activate holds the lock, so the cached
				// result is set before the probes are evaluated again for the returned value.
				EnsureIsEmulated();
				return IsEmulator();
			}
		}

		public PlatformInfoNativeEnvironmentImpl(Func<Activity> activityProvider)
		{
			this.activityProvider = activityProvider;
			isEmulatorLock = new object();
		}
		
		/// <summary>
		/// Serializable holder for the fallback device identifier kept in PlatformInfo.dat.
		/// </summary>
		private class PlainPlatformInfo
		{
			[YuzuMember]
			public string DeviceId;

			/// <summary>
			/// Parameterless constructor kept for the deserializer; the Obsolete mark flags any
			/// other direct use.
			/// </summary>
			[Obsolete("Yuzu Only")]
			public PlainPlatformInfo()
			{
			}

			public PlainPlatformInfo(string deviceId)
			{
				DeviceId = deviceId;
			}
		}

		void PlatformInfoManager.INativeEnvironment.Activate()
		{
			// Runs the scan off the calling thread so the file and process probes don't block the
			// caller.
			ThreadPool.QueueUserWorkItem(_ =>
			{
				EnsureIsEmulated();
			});
		}

		private void EnsureIsEmulated()
		{
			lock (isEmulatorLock)
			{
				// Already computed, so later calls return without rescanning.
				if (cachedIsEmulator != null)
				{
					return;
				}

				cachedIsEmulator = IsEmulator();
			}
		}

		private static long GetCpuFrequency(int cpuId)
		{
			try
			{
				// The sysfs file holds the core's maximum frequency in kHz as a single line of
				// text.
				using (var cpuInfoReader = new RandomAccessFile($"/sys/devices/system/cpu/cpu{cpuId}/cpufreq/cpuinfo_max_freq", "r"))
				{
					var cpuInfo = cpuInfoReader.ReadLine();
					// A null line gives 0; a missing file or a non-numeric line lands in the catch
					// and yields -1.
					return cpuInfo == null ? 0 : long.Parse(cpuInfo);
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private static bool IsEmulator()
		{
			// Every probe runs even after one succeeds, so the log lists each detection reason.
			var result = false;
			CheckEmulator(FindEmuFingerprints, nameof(FindEmuFingerprints), ref result);
			CheckEmulator(FindEmuCpuModel, nameof(FindEmuCpuModel), ref result);
			CheckEmulator(FindBlacklistedEmuFiles, nameof(FindBlacklistedEmuFiles), ref result);
			CheckEmulator(FindEmuDrivers, nameof(FindEmuDrivers), ref result);
			CheckEmulator(FindEmuLibsInMemory, nameof(FindEmuLibsInMemory), ref result);
			CheckEmulator(FindEmuApks, nameof(FindEmuApks), ref result);
			CheckEmulator(FindEmuProps, nameof(FindEmuProps), ref result);
			CheckEmulator(FindEmuOsRelease, nameof(FindEmuOsRelease), ref result);
			CheckEmulator(FindEmuPackages, nameof(FindEmuPackages), ref result);
			return result;

			// Sets the shared flag to true on a positive probe, never back to false, and logs the
			// probe's name.
			static void CheckEmulator(Func<bool> checker, string tag, ref bool result)
			{
				if (checker())
				{
					result = true;
					Log.Instance.Info("Emulator detected: " + tag);
				}
			}

			bool FindEmuFingerprints()
			{
				var isEmu = false;
				
				// A lot of emulators use image names like vbox86p, etc.
				isEmu  = Regex.Match(Build.Fingerprint ?? "", "vbox86p|ttvm_hdragon|(^andyos/)|remix_x86|android_x86.*cwhuang", RegexOptions.IgnoreCase).Success || isEmu;

				// Each match is ORed after the call, so every field is tested; null Build fields
				// become empty strings before matching.
				isEmu  = Regex.Match(Build.Manufacturer ?? "", ".*genymotion.*|.*tiantianvm.*", RegexOptions.IgnoreCase).Success || isEmu;
				isEmu  = Regex.Match(Build.Model ?? "", "google_sdk|droid4x|emulator|android sdk built for x86|tiantianvm|virtualbox", RegexOptions.IgnoreCase).Success || isEmu;
				isEmu  = Regex.Match(Build.Product ?? "", ".*google_sdk.*|.*sdk_x86.*|.*vbox86p.*|.*ttvm_hdragon.*|.*remix_x86_64.*|.*remix_x86.*", RegexOptions.IgnoreCase).Success || isEmu;
				isEmu  = Regex.Match(Build.Hardware ?? "", ".*goldfish.*|.*vbox86.*|.*ttVM_x86.*|.*remix_x86_64.*|.*remix_x86.*", RegexOptions.IgnoreCase).Success || isEmu;

				return isEmu;
			}

			bool FindEmuProps()
			{
				var isEmu = false;
				
				// Exact string comparisons; any other value counts as no match.
				isEmu  = AndroidUtils.GetSystemProperty("ro.kernel.qemu") == "1" || isEmu;
				isEmu  = AndroidUtils.GetSystemProperty("ro.setupwizard.mode") == "EMULATOR" || isEmu;

				// Remix OS, Phoenix OS, PrimeOS
				isEmu  = !string.IsNullOrWhiteSpace(AndroidUtils.GetSystemProperty("ro.remixos.has_ethernet")) || isEmu;
				// These three properties count when they hold any non-whitespace value at all.
				isEmu  = !string.IsNullOrWhiteSpace(AndroidUtils.GetSystemProperty("ro.phoenix.os.branch")) || isEmu;  
				isEmu  = !string.IsNullOrWhiteSpace(AndroidUtils.GetSystemProperty("ro.primeos.version.type")) || isEmu;

				return isEmu;
			}

			bool FindEmuOsRelease()
			{
				var isEmu = false;
				// An unreadable file makes this probe report false.
				if (AndroidUtils.TryReadFileBySystemProcess("/proc/sys/kernel/osrelease", out var kernelVersion))
				{
					isEmu = Regex.Match(kernelVersion, "phoenixos|primeos|microsoft", RegexOptions.IgnoreCase).Success;
				}

				return isEmu;
			}

			bool FindEmuDrivers()
			{
				// /proc/misc lists registered misc device names; this match is case-sensitive,
				// unlike the other pattern probes.
				return AndroidUtils.TryReadFileBySystemProcess("/proc/misc", out var modules) &&
				       Regex.Match(modules, "vboxguest|vboxuser|memuguest|memuuser|nemuguest|nemuuser|vmci").Success;
			}

			bool FindEmuCpuModel()
			{
				if (!AndroidUtils.TryReadFileBySystemProcess("/proc/cpuinfo", out var cpuInfo))
				{
					return false;
				}
				
				// Trim only affects the prefix test; Contains checks the raw line, and both tests
				// are case-sensitive.
				foreach (var line in cpuInfo.Split('\n'))
				{
					if (line.Trim().StartsWith("model name") && line.Contains("virtual processor"))
					{
						return true;
					}
					
					if (line.Trim().StartsWith("Hardware") && line.Contains("Virtual Machine"))
					{
						return true;
					}
				}

				return false;
			}

			bool FindEmuLibsInMemory()
			{
				// /proc/self/maps lists the files mapped into this process, so loaded libraries
				// show up by path.
				if (!AndroidUtils.TryReadFileBySystemProcess("/proc/self/maps", out var libList))
				{
					return false;
				}

				// Matches "lib", one of the alternatives, then anything ending ".so", e.g. a
				// mapped path ending in libEGL_emulation.so.
				var pattern = "lib(" +
				              "GLES_bst" + // Bluestacks
				              "|" +
				              "(EGL|GLESv1_CM|GLESv2)_(emulation|tiantianVM|swiftshader)" +
				              "|pga" +
				              "|andy-hostconn-server" + // Andy
				              "|andyprop" + // Andy
				              "|vmware-rpc" + // VMWare
				              ")" +
				              ".*\\.so";
				return Regex.Match(libList, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled).Success;
			}

			bool FindBlacklistedEmuFiles()
			{
				// Each entry pairs a directory with the exact file names to look for there.
				var blacklistInfo = new[]
				{
					(dir: "/dev", files: new HashSet<string>
					{
						"vboxguest",
						"vboxuser",
						"memuguest",
						"memuuser",
						"nemuguest",
						"nemuuser",

						"memufp",
						"memufp_audio",
						"memufp_command",
						"memufp_ime",
						"memufp_memud",
						"memufp_vinput",

						// Bluestacks
						"bst_gps",
						"bstpgaipc",

						// QEMU
						"qemu_pipe",
						"goldfish_pipe",
						"vmci",
					}),
					
					("/dev/socket", new HashSet<string>
					{
						// Genymotion
						"genyd",
						"baseband_genyd",

						// Bluestacks
						"bstfolderd",

						// QEMU
						"qemud",
					}),

					("/", new HashSet<string>
					{
						// Andy
						"fstab.andy",
						"ueventd.andy.rc", 
						"init.andy.rc",
						"init.andy.cloud.rc",
						"init.andy.desktop.rc",

						// Nox
						"fstab.nox", 
						"init.nox.rc",
						"ueventd.nox.rc",

						"x86.prop",
						"ueventd.android_x86.rc", 
						"ueventd.android_x86_64.rc",

						"ueventd.ttVM_x86.rc",
						"init.ttVM_x86.rc", 
						"fstab.ttVM_x86",
						"fstab.vbox86",
						"init.vbox86.rc",
						"ueventd.vbox86.rc",

						// Remix OS
						"ueventd.remix_x86_64.rc",
						"ueventd.remix_x86.rc",
						"init.remixos.rc",
						"init.remix_x86_64.rc",
						"fstab.remix_x86_64",
						"fstab.remix_x86",
					}),

					("/etc", new HashSet<string>
					{
						"init.microvirt.sh",
						
						// Nox
						"init.nox.sh",

						// Andy
						"init.andy.sh",
						"vmci-reachability.andy.sh",
						"logging.andy.sh",
					}),

					("/system/lib/egl", new HashSet<string>
					{
						"libGLES_bst.so",
						"libEGL_emulation.so",
						"libGLESv1_CM_emulation.so",
						"libGLESv2_emulation.so",

						"libEGL_swiftshader.so",
						"libGLESv1_CM_swiftshader.so",
						"libGLESv2_swiftshader.so",
						"libGLESv2_tiantianVM.so",
					}),

					("/vendor/lib/egl", new HashSet<string>
					{
						"libGLES_bst.so",
						"libEGL_emulation.so",
						"libGLESv1_CM_emulation.so",
						"libGLESv2_emulation.so",

						"libEGL_swiftshader.so",
						"libGLESv1_CM_swiftshader.so",
						"libGLESv2_swiftshader.so",
						"libGLESv2_tiantianVM.so",
					}),

					("/system/lib", new HashSet<string>
					{
						// Bluestacks
						"libbstfolder_jni.so",
						
						"libpga.so",
						
						// Nox
						"libnoxd.so", 
						"libnoxspeedup.so",
						
						// VirtualBox
						"vboxguest.ko",
						"vboxsf.ko",

						// MicroVirt
						"libmicrovirt.so",
						
						"memuguest.ko",
						"memusf.ko",
						"nemuguest.ko",
						"nemusf.ko",

						// VMWare
						"vmci.ko",
						"vmhgfs.ko",
						"libvmware-rpc.so",
						
						// Andy
						"andypipe.ko",
						"libandy-hostconn-server.so", 
						"libandy-proto-cpp.so",
						"libandybattery.so", 
						"libandyprop.so",
					}),

					("/system/bin", new HashSet<string>
					{
						// Bluestacks
						"bstfolder_ctl",
						"bstfolderd",
						"bstshutdown",
						"bstshutdown_core",
						"bstsvcmgrtest",
						"bstsyncfs",

						// Nox
						"enable_nox",
						"nox",
						"nox-prop",
						"nox-vbox-sf",
						"noxd",
						"noxscreen",
						"noxspeedup",
						"shellnox",

						// MicroVirt
						"memud",
						"microvirt-prop",
						"microvirt-vbox-sf",
						"microvirt_setprop",
						"microvirtd",

						// VBox
						"mount.vboxsf",

						"mount.nemusf",

						// Andy
						"andy-hostconn-server",
						"andy-prop",
						"andy-prop-binder-service",
						"andy-prop-zmq-server",
						"andy-reachability",
						"andy-vbox-sf",

						// VMWare
						"mount.vmhgfs",

						"nemuVM-nemu-control",
						"nemuVM-nemu-sf",
						"nemuVM-nemu-service", 
						"nemuVM-nemu-prop",
					}),

					("/system/usr/keychars", new HashSet<string>
					{
						"nox_gpio.kcm"
					}),
					("/system/usr/keylayout", new HashSet<string>
					{
						"nox_gpio.kl", 
						
						"Andy_Virtual_Input.kl",
						
						"Andy_Virtual_Joystick.kl",

						"nemuVM_Virtual_Input.kl", 
					}),

					("/system/framework", new HashSet<string>
					{
						"remixos.services.core.jar"
					}),

					("/sys/bus/virtio/devices", new HashSet<string>
					{
						"virtio0",
						"virtio1",
						"virtio2",
					}), 
				};

				// Stops at the first directory containing a listed name; CheckEmulatorFiles skips
				// directories that don't exist.
				foreach (var (dir, files) in blacklistInfo)
				{
					// A subdirectory whose own name is in the set is entered one level and must
					// also contain a listed file.
					if (CheckEmulatorFiles(dir, @file => files.Contains(@file), true))
					{
						return true;
					}
				}

				return false;
			}

			bool FindEmuApks()
			{
				var apkDirs = new [] 
				{
					"/system/app",
					"/system/priv-app"
				};
				foreach (var dir in apkDirs)
				{
					// Names are matched case-insensitively by pattern; a subdirectory counts only
					// when both its name and a file within it match.
					if (CheckEmulatorFiles(dir, @file => Regex.Match(@file, "com\\.bluestacks|nox_help_en|memulauncher|memuime|andyroid|jideanalytics|jidesetupwizard|phoenixoneforx86|floydwiz\\.primefeedback", RegexOptions.Compiled | RegexOptions.IgnoreCase).Success, true))
					{
						return true;
					}
				}

				return false;
			}

			bool FindEmuPackages()
			{
				// A null list from the package manager means no detection.
				var packageInfos = global::Android.App.Application.Context.PackageManager?.GetInstalledApplications(PackageInfoFlags.MatchAll);
				if (packageInfos == null)
				{
					return false;
				}

				foreach (var packageInfo in packageInfos)
				{
					// The pattern can match anywhere in the package name; null names become empty
					// strings.
					if (Regex.Match(packageInfo.PackageName ?? "", "com\\.(microvirt|memulauncher|bignox|noxhelp|bluestacks|(andy(appmonitor|clipboard|layoutswitcher|shortcutter))|jide\\.(analytics|setupwizard|appstore)|chaozhuo\\.(phoenixosvip|phoenixonelauncher)|floydwiz\\.primefeedback)|net\\.andyroid\\.andysystem", RegexOptions.Compiled | RegexOptions.IgnoreCase).Success)
					{
						return true;
					}
				}

				return false;
			}

			// Returns true on the first name the checker accepts and logs its full path; a null
			// checker or a missing directory gives false.
			bool CheckEmulatorFiles(string dirPath, Func<string, bool> checker, bool subdirectoriesIncluded)
			{
				if (checker == null)
				{
					return false;
				}
				
				var directoryInfo = new DirectoryInfo(dirPath);
				if (!directoryInfo.Exists)
				{
					return false;
				}

				try
				{
					// Files are tested before subdirectories.
					foreach (var file in directoryInfo.EnumerateFiles())
					{
						if (checker(file.Name))
						{
							Log.Instance.Info("Emulator Detection: Found " + Path.Combine(dirPath, file.Name));
							return true;
						}
					}

					if (subdirectoriesIncluded)
					{
						foreach (var subdir in directoryInfo.EnumerateDirectories())
						{
							// The recursive call passes false, so the search goes at most one
							// level deep.
							if (checker(subdir.Name) && CheckEmulatorFiles(Path.Combine(dirPath, subdir.Name), checker, false))
							{
								return true;
							}
						}
					}
				}
				catch (UnauthorizedAccessException)
				{
					// /dev/socket
				}

				// A directory that denies access is treated as containing no match; other
				// exception types are not caught here.
				return false;
			}
		}
	}
}
