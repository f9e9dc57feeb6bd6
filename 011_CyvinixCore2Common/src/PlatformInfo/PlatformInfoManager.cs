/*
 * Activate creates a single instance that exposes device and build facts. It asks
 * NativeEnvironment.Instance for a platform info environment and falls back to an all-default one
 * when none is returned, so NativeEnvironment must be initialized first. Each property reads the
 * environment, or BuildInfo for the build fields, on first access and caches the answer in a
 * field. Free storage space alone is read fresh on every call.
 */
namespace Cyvinix.Core2.Common.PlatformInfo
{
	using System;

	using Quarenia.BuildInfo;

	using Cyvinix.Core2.Common.Native;

	public class PlatformInfoManager
	{
		public enum DeviceType
		{
			Phone,
			Tablet,
			Desktop
		}

		/// <summary>
		/// Nested contract for the platform source, separate from the INativeEnvironment in the
		/// Native namespace; Initialize calls Activate on it once, right after obtaining it.
		/// </summary>
		public interface INativeEnvironment
		{
			string DeviceId { get; }
			string Manufacturer { get; }
			DeviceType DeviceTypeValue { get; }
			string ModelId { get; }
			string DeviceDescription { get; }
			string ApplicationSource { get; }
			ulong RamSizeBytes { get; }
			long StorageFreeSpaceBytes { get; }
			string SystemVersion { get; }
			string Region { get; }
			bool IsLowEnd { get; }
			bool IsEmulator { get; }

			void Activate();
		}

		INativeEnvironment localNativeEnvironment;

		public static PlatformInfoManager Instance { get; private set; }

		string cachedDeviceId;
		public string DeviceId
		{
			get
			{
				// A null answer is not cached, so a source that returns null, as the empty
				// environment does, is queried again on every access; the other string properties
				// follow the same rule.
				if (cachedDeviceId == null)
				{
					cachedDeviceId = localNativeEnvironment.DeviceId;
				}

				return cachedDeviceId;
			}
		}

		string cachedModelId;
		public string ModelId
		{
			get
			{
				if (cachedModelId == null)
				{
					cachedModelId = localNativeEnvironment.ModelId;
				}

				return cachedModelId;
			}
		}

		string cachedManufacturer;
		public string Manufacturer
		{
			get
			{
				if (cachedManufacturer == null)
				{
					cachedManufacturer = localNativeEnvironment.Manufacturer;
				}

				return cachedManufacturer;
			}
		}

		ulong? cachedRamSizeBytes;
		public ulong RamSizeBytes
		{
			get
			{
				// Value-type properties cache through a nullable field, so even a default answer
				// such as 0 or false is kept after the first read.
				if (cachedRamSizeBytes == null)
					cachedRamSizeBytes = localNativeEnvironment.RamSizeBytes;

				return cachedRamSizeBytes.Value;
			}
		}

		string cachedSystemVersion;
		public string SystemVersion
		{
			get
			{
				if (cachedSystemVersion == null)
				{
					cachedSystemVersion = localNativeEnvironment.SystemVersion;
				}

				return cachedSystemVersion;
			}
		}

		string cachedRegion;
		public string Region
		{
			get
			{
				if (cachedRegion == null)
				{
					cachedRegion = localNativeEnvironment.Region;
				}

				return cachedRegion;
			}
		}

		string cachedBuildNumber;
		public string BuildNumber
		{
			get
			{
				if (cachedBuildNumber == null)
				{
					// If BuildInfo.Instance is null, the property returns null and tries again on
					// the next access.
					cachedBuildNumber = BuildInfo.Instance?.VersionNumber;
				}

				return cachedBuildNumber;
			}
		}

		string cachedBuildVersion;
		public string BuildVersion
		{
			get
			{
				if (cachedBuildVersion == null)
				{
					cachedBuildVersion = BuildInfo.Instance?.VersionName;
				}

				return cachedBuildVersion;
			}
		}

		bool? cachedIsLowEnd;
		public bool IsLowEnd
		{
			get
			{
				if (cachedIsLowEnd == null)
					cachedIsLowEnd = localNativeEnvironment.IsLowEnd;

				return cachedIsLowEnd.Value;
			}
		}

		bool? cachedIsEmulator;
		public bool IsEmulator
		{
			get
			{
				if (cachedIsEmulator == null)
					cachedIsEmulator = localNativeEnvironment.IsEmulator;

				return cachedIsEmulator.Value;
			}
		}

		string cachedDeviceDescription;
		public string DeviceDescription
		{
			get
			{
				if (cachedDeviceDescription == null)
				{
					cachedDeviceDescription = localNativeEnvironment.DeviceDescription;
				}

				return cachedDeviceDescription;
			}
		}

		string cachedApplicationSource;
		public string ApplicationSource
		{
			get
			{
				if (cachedApplicationSource == null)
				{
					cachedApplicationSource = localNativeEnvironment.ApplicationSource;
				}

				return cachedApplicationSource;
			}
		}

		DeviceType? cachedDeviceTypeValue;
		public DeviceType DeviceTypeValue
		{
			get
			{
				if (cachedDeviceTypeValue == null)
					cachedDeviceTypeValue = localNativeEnvironment.DeviceTypeValue;

				return cachedDeviceTypeValue.Value;
			}
		}

		PlatformInfoManager()
		{
		}

		/// <summary>
		/// Reads the environment on every call, unlike the cached properties; the empty environment
		/// reports 0.
		/// </summary>
		public long CalculateFreeSpaceStorageBytes()
		{
			return localNativeEnvironment.StorageFreeSpaceBytes;
		}

		void Initialize()
		{
			// A null result from BuildPlatformInfoEnvironment selects the empty environment, so
			// the properties always have a non-null source once this line has run.
			localNativeEnvironment = NativeEnvironment.Instance.BuildPlatformInfoEnvironment() ?? new EmptyNativeEnvironment();
			localNativeEnvironment.Activate();
		}

		/// <summary>
		/// Used when the native environment provides no platform info; every value is the type default.
		/// </summary>
		private sealed class EmptyNativeEnvironment : INativeEnvironment
		{
			public string DeviceId { get { return null; } }
			public string Manufacturer { get { return null; } }
			public DeviceType DeviceTypeValue { get { return default(DeviceType); } }
			public string ModelId { get { return null; } }
			public string DeviceDescription { get { return null; } }
			public string ApplicationSource { get { return null; } }
			public ulong RamSizeBytes { get { return 0; } }
			public long StorageFreeSpaceBytes { get { return 0; } }
			public string SystemVersion { get { return null; } }
			public string Region { get { return null; } }
			public bool IsLowEnd { get { return false; } }
			public bool IsEmulator { get { return false; } }

			public void Activate()
			{
			}
		}

		public static void Activate()
		{
			// Only one activation is allowed; a second call throws and leaves the first instance
			// in place.
			if (Instance != null)
			{
				throw new InvalidOperationException("PlatformInfoManager already activated");
			}

			Instance = new PlatformInfoManager();
			Instance.Initialize();
		}
	}
}
