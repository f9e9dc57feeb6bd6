/*
 * Replaces the owner's content with a Frame loaded from an asset path that arrives as text through
 * ITextAcceptor. The text is stored through fillStateHelper, whose callback FillStateInner does
 * the load. Building the component or attaching an owner starts the helper, and detaching stops
 * it. Its tooltip marks it as obsolete in favour of OptimizationSpawner.
 */
using System;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Устарел! Вместо него использовать OptimizationSpawner
	/// </summary>
	[TangerineAllowedParentTypes(typeof(Node))]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Устарел! Вместо него использовать OptimizationSpawner\n\n" +
		"Транслирует путь до контета, чтоб заменить им имеющийся виджет.\n\n" +
		"Broadcasts the path to the content to replace the existing widget.")]
	public class StringAcceptorToContentPathComponent : CitronComponent<StringAcceptorToContentPathComponent>, ITextAcceptor, IReferencableComponent
	{
		[TangerineStaticProperty][YuzuMember] public string Id { get; [Obsolete("Yuzu Only")] set; }
		string ITextAcceptor.Text { set => fillStateHelper.SetField(ref text, value); }

		private string text;
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		public StringAcceptorToContentPathComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true,
				false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			// With no owner, or a null or empty path, the current content is left as it is.
			if (Owner == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			
			// The asset is loaded synchronously without preloading. If the loaded value is not a
			// Frame, nothing is replaced.
			if (AssetsManager.Instance.GetSimpleSync<Frame>(text, AssetsManager.PreloadAssetsType.None).Value is Frame frame)
			{
				Owner.ReplaceContent(frame);
			}
		}
	}
}
