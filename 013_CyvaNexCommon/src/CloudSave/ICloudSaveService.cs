/*
 * Cloud save contract: attach and detach hooks, subscriptions for local and remote changes, taking
 * server progress, downloading a save, and uploading one with callbacks.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using System;

namespace CyvaNex.Common.CloudSave
{
	/// <summary>
	/// Интерфейс облачных сохранений.
	/// </summary>
	public interface ICloudSaveService
	{
		SubscriptionHelper Changed { get; }
		SubscriptionHelper RemoteSaveChanged { get; }

		void OnAttached ();
		void OnDetached ();

		SharedStorage ConsumeServerProgress ();
		void DownloadSave ();
		void UploadSave (SharedStorage save, Action beforeUpload, Action afterUpload);
	}
}
