/*
 * Builds pieces of a menu. A snapshot records the scroll position and the ids of visible item
 * panels. Section adds styled buttons to its panel through the owning RainbowMenu. Item ties a
 * button to its action and its enabled check.
 */
using System;
using System.Collections.Generic;
using Lime;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Tools
{
	public class RainbowMenuSnapshot
	{
		internal readonly float ScrollPosition;
		internal readonly List<string> UnfoldedSections;

		/// <summary>
		/// Only panels that are visible at construction time are recorded, by their Id. Hidden
		/// panels are left out.
		/// </summary>
		public RainbowMenuSnapshot (float scrollPosition, IEnumerable<Widget> itemPanels)
		{
			ScrollPosition = scrollPosition;
			UnfoldedSections = new List<string> ();
			foreach (var panel in itemPanels) {
				if (panel.Visible)
					UnfoldedSections.Add (panel.Id);
			}
		}	
	}

	public class Item
	{
		readonly Button button;

		readonly RainbowMenu.MenuSizeType menuType;
		public string Text {
			get { return button.Text; }
			// Changing the text also recalculates the button's size constraints for this menu
			// type, so a longer label resizes the button.
			set {
				button.Text = value;
				Helper.UpdateButtonSizeConstraints (button, menuType);
			}
		}

		public Action Action;
		public Func<bool> Enabled;

		public Item (Button button, RainbowMenu.MenuSizeType menuType)
		{	
			this.button = button;
			this.menuType = menuType;
		}
	}

	public class Section
	{
		readonly int colorIndex;
		readonly RainbowMenu Menu;
		public readonly Widget ItemPanel;
		public int Depth = 0;
		public int Id = -1;
		public string IdText = ".";

		public Section (RainbowMenu menu, Widget itemPanel, int colorIndex)
		{	
			Menu = menu;
			ItemPanel = itemPanel;
			this.colorIndex = colorIndex;
		}

		public Section SubSection (string name)
		{
			// The new section is created by the menu, which is given this section's Id and Depth.
			return Menu.Section (Id, name, Depth);
		}

		public Item Item (string text, Action action, Func<bool> enabled = null)
		{	
			var button = Menu.CreateItemButton (Menu.FontName);
			Helper.DecorateButton (button, ColorsExtensions.BasicColor (colorIndex));
			button.Id = Helper.TrimTextForId (text);

			var item = new Item (button, Menu.MenuType) {
				Text = text,
				Action = action,
				Enabled = enabled ?? (() => { return true; })
			};
				
			button.Text = item.Text;
			Helper.UpdateButtonSizeConstraints (button, Menu.MenuType);
			// A click runs the item's action first, then hides the menu.
			button.Clicked = () => {
				item.Action ();
				Menu.Hide ();
			};
			// The enabled check is evaluated once here, when the button is created.
			button.Enabled = item.Enabled ();

			ItemPanel.AddNode (button);

			return item;
		}
	}

}
