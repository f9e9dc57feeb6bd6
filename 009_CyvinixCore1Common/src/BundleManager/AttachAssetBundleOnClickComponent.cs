/*
 * Attaches a bundle when its node is clicked, building the bundle description from three
 * serialized properties. Whatever follows an attach, such as downloading a bundle that is not
 * present yet, is up to the active manager.
 */
using Cyvinix.Core1.Common.Components;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip(
		"Компонент необходим для пробрасывания клика по которому \"подключит\" бандл в игру.\n" +
		"Соответсвенно если бандла нет, он будет качаться.\n" +
		"\nThe component is necessary for forwarding a click on which it will \"connect\" the bundle to the game.\n" +
		"Accordingly, if there is no bundle, it will swing.")]
	public class AttachAssetBundleOnClickComponent : BaseOnClickComponent<AttachAssetBundleOnClickComponent>
	{
		/// <summary>
		/// Serialized settings copied into the bundle description on each click.
		/// </summary>
		private string bundleName;
		private bool isLightweight;
		private bool isCritical;

		[YuzuMember]
		[TangerineStaticProperty]
		public string BundleName
		{
			get => bundleName;
			[System.Obsolete("Yuzu Only")]
			set => bundleName = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public bool IsLightweight
		{
			get => isLightweight;
			[System.Obsolete("Yuzu Only")]
			set => isLightweight = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public bool IsCritical
		{
			get => isCritical;
			[System.Obsolete("Yuzu Only")]
			set => isCritical = value;
		}

		/// <summary>
		/// A new description is built on each click, so repeated clicks call AttachBundle again
		/// with the same values.
		/// </summary>
		protected override void OnClick()
		{
			AssetBundleManager.Instance.AttachBundle(new AssetBundleManager.BundleDescription(BundleName, IsLightweight, IsCritical));
		}
	}
}
