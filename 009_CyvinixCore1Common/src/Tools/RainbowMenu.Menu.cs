using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Tools
{
	/// <summary>
	/// A developer menu over the game: a scrollable column of sections, each a header button that
	/// folds and unfolds its items (and subsections), coloured by section. Clicking an item runs
	/// its action and hides the menu.
	/// </summary>
	public class RainbowMenu
	{
		public enum MenuSizeType
		{
			Small,
			Medium,
			Large,
		}

		public readonly string FontName;
		public readonly MenuSizeType MenuType;

		public event Action Hidden;

		private readonly Widget container;
		private readonly Frame root;
		private readonly ScrollView scrollView;
		private readonly List<Section> sections = new List<Section>();
		private readonly List<Widget> itemPanels = new List<Widget>();

		public RainbowMenu(Widget container, int layer, string fontName, MenuSizeType menuType)
		{
			this.container = container;
			FontName = fontName;
			MenuType = menuType;
			root = new Frame { Id = "RainbowMenu", Layer = layer, Size = container.Size, HitTestTarget = true };
			scrollView = new ScrollView(root);
		}

		public Section Section(string name) => Section(-1, name, -1);

		/// <summary>
		/// Adds a folded section under the section with parentId, or at the top level for -1.
		/// </summary>
		public Section Section(int parentId, string name, int parentDepth)
		{
			var parent = sections.FirstOrDefault(s => s.Id == parentId);
			var id = sections.Count;
			var header = CreateItemButton(FontName);
			header.Text = name;
			header.Id = Helper.TrimTextForId(name);
			Helper.DecorateButton(header, ColorsExtensions.BasicColor(id));
			Helper.UpdateButtonSizeConstraints(header, MenuType);
			var itemPanel = new Frame { Id = (parent?.IdText ?? ".") + name + ".", Visible = false };
			header.Clicked = () => {
				itemPanel.Visible = !itemPanel.Visible;
				Relayout();
			};
			var host = parent?.ItemPanel ?? scrollView.Content;
			host.AddNode(header);
			host.AddNode(itemPanel);
			itemPanels.Add(itemPanel);
			var section = new Section(this, itemPanel, id) {
				Depth = parentDepth + 1,
				Id = id,
				IdText = itemPanel.Id,
			};
			sections.Add(section);
			return section;
		}

		public Button CreateItemButton(string fontName) => new Button { HitTestTarget = true };

		public void Show()
		{
			if (root.Parent == null)
			{
				container.Nodes.Insert(0, root);
			}
			Relayout();
		}

		public void Hide()
		{
			if (root.Parent == null)
			{
				return;
			}
			root.Unlink();
			Hidden?.Invoke();
		}

		public RainbowMenuSnapshot MakeSnapshot() => new RainbowMenuSnapshot(scrollView.ScrollPosition, itemPanels);

		/// <summary>
		/// Unfolds the sections that were unfolded and scrolls back; a null snapshot changes nothing.
		/// </summary>
		public void Restore(RainbowMenuSnapshot snapshot)
		{
			if (snapshot == null)
			{
				return;
			}
			foreach (var panel in itemPanels)
			{
				panel.Visible = snapshot.UnfoldedSections.Contains(panel.Id);
			}
			Relayout();
			scrollView.ScrollPosition = snapshot.ScrollPosition;
		}

		/// <summary>
		/// Stacks the visible widgets of a panel from the top, each panel as tall as its content.
		/// </summary>
		private void Relayout() => Stack(scrollView.Content);

		private static float Stack(Widget panel)
		{
			var y = 0f;
			foreach (var widget in panel.Nodes.OfType<Widget>())
			{
				if (!widget.Visible)
				{
					continue;
				}
				widget.Position = new Vector2(0, y);
				if (widget is Frame && !(widget is Button))
				{
					widget.Height = Stack(widget);
				}
				y += widget.Height;
			}
			return y;
		}
	}

	internal static class Helper
	{
		private static readonly Dictionary<RainbowMenu.MenuSizeType, float> heights = new Dictionary<RainbowMenu.MenuSizeType, float> {
			{ RainbowMenu.MenuSizeType.Small, 40 },
			{ RainbowMenu.MenuSizeType.Medium, 60 },
			{ RainbowMenu.MenuSizeType.Large, 80 },
		};

		/// <summary>
		/// The button is as tall as the menu size asks and wide enough for its text.
		/// </summary>
		public static void UpdateButtonSizeConstraints(Button button, RainbowMenu.MenuSizeType menuType)
		{
			var height = heights[menuType];
			var size = new Vector2(Math.Max(height * 4, (button.Text?.Length ?? 0) * height / 2), height);
			button.MinSize = size;
			button.Size = size;
		}

		public static void DecorateButton(Button button, Color4 color)
		{
			button.Color = color;
		}

		/// <summary>
		/// An id made of the text's letters and digits, others replaced by '_'.
		/// </summary>
		public static string TrimTextForId(string text)
		{
			var chars = (text ?? string.Empty).Trim().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray();
			return new string(chars);
		}
	}
}
