/*
 * Backs the storage manager on Android by reporting free and total space of the application-data
 * folder, polling free space on a background thread to raise SpaceChanged, and pre-allocating
 * files. Initialize must run first, since it creates the descriptor that every space query reads.
 * Polling is started and stopped through callbacks handed to the subscription helper.
 */
using System;
using System.Threading;
using System.IO;
using Android.OS;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common;
using Lime;
using Math = System.Math;

namespace Cyvinix.Core1.Android.StorageManagement;

public class StorageManagerNativeEnvironment : Core1.Common.StorageManagement.StorageManager.INativeEnvironment
{
	readonly SubscriptionHelper spaceChanged;
	Java.IO.File descriptor;
	string appDataPath;
	/// <summary>
	/// Token of the active watcher thread. Each thread keeps its own copy and exits once this field
	/// no longer refers to it, so stopping or restarting ends older threads at their next check.
	/// </summary>
	volatile object spaceWatcherActivator;

	ulong Core1.Common.StorageManagement.StorageManager.INativeEnvironment.FreeSpaceBytes => ClampSpace(descriptor.FreeSpace);
	ulong Core1.Common.StorageManagement.StorageManager.INativeEnvironment.TotalSpaceBytes => ClampSpace(descriptor.TotalSpace);

	SubscriptionHelper Core1.Common.StorageManagement.StorageManager.INativeEnvironment.SpaceChanged => spaceChanged;

	public StorageManagerNativeEnvironment()
	{
		spaceChanged = new BasicSubscriptionHelper("StorageManagerNativeEnvironment", 64, null, null, StartSpaceObserving, StopSpaceObserving);
	}
	
	void StartSpaceObserving()
	{
		StopSpaceObserving();

		var startActivator = new object();
		spaceWatcherActivator = startActivator;

		var lastKnownSpace = descriptor.FreeSpace;
		new Thread(() => {
			const int Period = 10000;
			var lastTime = DateTime.Now;

			while (true) {
				var now = DateTime.Now;
				// Sleeps a full period before each check, so free space is compared about every
				// ten seconds, and a stop is noticed only then.
				if (now - lastTime < TimeSpan.FromMilliseconds(Period)) {
					Thread.Sleep(Period);
					continue;
				}

				lastTime = now;

				if (startActivator == null || spaceWatcherActivator != startActivator) {
					break;
				}

				var currentSpace = descriptor.FreeSpace;
				if (lastKnownSpace == currentSpace) {
					continue;
				}

				lastKnownSpace = currentSpace;
				spaceChanged.Notify();
			}
		}) { IsBackground = true }.Start();
	}

	void StopSpaceObserving()
	{
		spaceWatcherActivator = null;
	}

	void Core1.Common.StorageManagement.StorageManager.INativeEnvironment.Initialize()
	{
		appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
		descriptor = new Java.IO.File(appDataPath);
	}

	bool Core1.Common.StorageManagement.StorageManager.INativeEnvironment.TryOccupyFileSync(string path, long size, long initialPosition, out FileStream fileStream)
	{
		return TryOccupyFileSync(path, size, initialPosition, out fileStream);
	}

	/// <summary>
	/// Negative Java values become 0, so callers get an unsigned byte count.
	/// </summary>
	static ulong ClampSpace(long value) => (ulong)Math.Clamp(value, 0, long.MaxValue);

	internal static bool TryOccupyFileSync(string path, long size, long initialPosition, out FileStream fileStream)
	{
		FileStream stream = null;
		try {
			// A positive size keeps existing content and grows the file, while zero or less
			// truncates it through FileMode.Create.
			stream = new FileStream(path, size > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.None);
			if (size > 0) {
				var buffer = new byte[1048576];
				stream.Position = stream.Length;
				while (stream.Length < size) {
					// Appends zero-filled chunks of at most 1 MiB until the length reaches size,
					// so a 2.5 MiB target on an empty file writes 1, 1 and 0.5 MiB. A file already
					// longer than size is left as is.
					stream.Write(buffer, 0, (int)Math.Min(size - stream.Length, buffer.Length));
				}

				stream.Flush();
				stream.Position = 0;
			}

			// initialPosition is applied only when it lies strictly between 0 and size; otherwise
			// the stream stays at 0.
			if (initialPosition > 0 && initialPosition < size) {
				stream.Position = initialPosition;
			}
		} catch (UnauthorizedAccessException e) {
			Common.Log.Instance.Info($"Can not access busy file {path}: {e}");

			// Unable to access busy file. Hope someone will release it soon.
			Thread.Sleep(5000);
			return TryOccupyFileSync(path, size, initialPosition, out fileStream);
		} catch (IOException e) {
			Common.Log.Instance.Info($"Can not occupy file {path}: {e}");
			// For other I/O errors the partial file is closed and deleted, cleanup errors are
			// swallowed, and false is returned.
			try {
				stream?.Close();
				if (File.Exists(path)) {
					File.Delete(path); // Try delete corrupted file if possible.
				}
			} catch (System.Exception) {
			}

			fileStream = null;
			return false;
		}

		fileStream = stream;
		return true;
	}
}
