/*
 * Pushes the combined download progress of all bundles into referenced view objects on every
 * update: the downloaded byte count, the total byte count and their ratio as a fraction. Nothing
 * is written while the total is zero, so views keep their last values. The three reference
 * properties exist for serialization and are locked against external edits.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip(
		"Компонент необходим для пробрасывания во вью текущий прогресс скачивания обновлений." +
		"\n\n" +
		"The component is necessary for forwarding the current progress of downloading updates into the view.")]
	public class AssetBundleLoadingProgressComponent : CitronComponent<AssetBundleLoadingProgressComponent>, IPropertyLocker
	{
		/// <summary>
		/// Each helper resolves a serialized reference to the view objects that receive one value;
		/// they are created once in the constructor and never replaced, since the setters only sync
		/// into them.
		/// </summary>
		private readonly LimeReferenceHelper<IObjectAcceptor<long>> downloadedNumberReferenceHelper;
		private readonly LimeReferenceHelper<IObjectAcceptor<long>> totalNumberReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> frameProgressReferenceHelper;

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IObjectAcceptor<long>> DownloadedNumberReference
		{
			get => downloadedNumberReferenceHelper;
			// SyncSetWith copies the deserialized reference into the existing helper instead of
			// swapping the instance.
			set => downloadedNumberReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IObjectAcceptor<long>> TotalNumberReference
		{
			get => totalNumberReferenceHelper;
			set => totalNumberReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> FrameProgressReference
		{
			get => frameProgressReferenceHelper;
			set => frameProgressReferenceHelper.SyncSetWith(value);
		}

		public AssetBundleLoadingProgressComponent()
		{
			downloadedNumberReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<long>>(this);
			totalNumberReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<long>>(this);
			frameProgressReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this);
		}

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			// The early return on zero total also guards the division below, so nothing is written
			// before any download sizes are known.
			var downloadedProgress = AssetBundleManager.Instance.GetAllBundlesDownloadProgress();
			if (downloadedProgress.TotalBytes == 0)
			{
				return;
			}

			// Ratio of downloaded to total bytes, computed in double; for example 150 of 600 bytes
			// gives 0.25.
			var progress = downloadedProgress.TotalBytes == 0
				? 0
				: downloadedProgress.DownloadedBytes / (double)downloadedProgress.TotalBytes;

			// Every referenced number acceptor gets the same ratio, and every long acceptor the
			// raw byte counts.
			foreach (var reference in frameProgressReferenceHelper.EnumerateReferencedInstances())
			{
				reference.Number = progress;
			}

			foreach (var reference in downloadedNumberReferenceHelper.EnumerateReferencedInstances())
			{
				reference.Value = downloadedProgress.DownloadedBytes;
			}

			foreach (var reference in totalNumberReferenceHelper.EnumerateReferencedInstances())
			{
				reference.Value = downloadedProgress.TotalBytes;
			}
		}

		/// <summary>
		/// Only external edits are locked, and only for the three reference properties; internal
		/// changes and every other property stay unlocked.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(DownloadedNumberReference):
				case nameof(TotalNumberReference):
				case nameof(FrameProgressReference):
					return true;
			}

			return false;
		}
	}
}
