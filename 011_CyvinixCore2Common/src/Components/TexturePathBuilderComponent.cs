/*
 * Builds an Image's texture path from an ordered list of animable parts. FillStateInner joins the
 * parts, normalises separators and assigns a new SerializableTexture. When a single part's Path
 * changes, that part finds this component on the owning node and asks its helper to refresh.
 * Building the component or attaching an owner starts the helper, and detaching stops it.
 * OnOwnerChanged also passes the owner on to the list.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Формирует путь к текстуре из списка. Для работы компонента необходимо вешать его на Image виджет.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Image))]
	[TangerineMenuPath("Value Providers/")]
	[TangerineTooltip("Формирует путь к текстуре из списка. Для работы компонента необходимо вешать его на Image виджет.\n\n" +
		"Builds a texture path from list. Component has to be applied on Image Widget.")]
	public class TexturePathBuilderComponent : CitronComponent<TexturePathBuilderComponent>
	{
		[YuzuMember]
		[TangerineTooltip("Список частей используемых для формирования пути к текстуре.\n\nList of the texture path parts.")]
		public AnimableList<Value> Paths { get => paths; [Obsolete("Yuzu Only")] set => paths = value; }

		private AnimableList<Value> paths = new();

		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		public TexturePathBuilderComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			// The list receives the owner node, or null on detach. Value.FillStateInner walks two
			// Owner links up to reach that node.
			Paths.Owner = (IAnimable) Owner;
			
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
			if (Owner is not Image image) return;
			string result = string.Concat(Paths.Select(el => el.Path));
			// Each run of backslash, pipe, colon or slash becomes one slash, and slashes at the
			// ends are trimmed. For example, parts "/Assets\", "Sprites/" and "icon" join to
			// "/Assets\Sprites/icon", which becomes "Assets/Sprites/icon".
			result = Regex.Replace(result, @"[\\|:\/]+", "/").Trim('/');
			image.Texture = new SerializableTexture(result);
		}

		public class Value : Animable
		{
			private readonly FillStateHelper fillStateHelper;
			
			[TangerineTooltip("Часть пути к текстуре. В пределах одной части допускается ставить разделитель, например: Assets/Sprites\n\nPart of the texture path. In frame of one part, there is available to insert devider, for example : Assets/Sprites")]
			[YuzuMember]
			public string Path
			{
				get => path;
				set => fillStateHelper.SetField(ref path, value);
			}
			
			private string path = string.Empty;
			
			public Value()
			{
				fillStateHelper = new FillStateHelper(true, true, false, FillStateInner);
			}

			private void FillStateInner(bool animated)
			{
				// An edit to one part makes the parent component rebuild the whole path. It stops
				// silently if no node or no such component is found.
				if (Owner?.Owner is not Node node) return;
				
				node.Components.Get<TexturePathBuilderComponent>()?.fillStateHelper.ModelChanged();
			}
		}
	}
}
