/*
 * Click component that detaches the bundle named by BundleName from the asset bundle manager when
 * clicked. The click handling itself comes from BaseOnClickComponent.
 */
using System;
using Cyvinix.Core1.Common.Components;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Asset Bundle/")]
	[TangerineTooltip("Компонент необходим для пробрасывания клика по которому \"отключить\" бандл от игры.\n\nThe component is necessary for forwarding a click on which to \"disable\" the bundle from the game.")]
	public class DetachAssetBundleOnClickComponent : BaseOnClickComponent<DetachAssetBundleOnClickComponent>
	{
		private string bundleName;

		protected override void OnClick()
		{
			// Instance is dereferenced without a null check, so a manager must exist at click
			// time.
			AssetBundleManager.Instance.DetachBundle(BundleName);
		}

		[TangerineStaticProperty]
		[YuzuMember]
		public string BundleName
		{
			get
			{
				return bundleName;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				bundleName = value;
			}
		}
	}
}
