/*
 * Reference-counts the StaticItemWidgets held by outstanding block contexts. AddItem counts the
 * item, then climbs to its ancestors for as long as each counted widget is Nested. It stores every
 * counted widget in the BlockContext it returns, and that context's Free releases each one count.
 */
using System;
using System.Collections.Generic;

namespace Robot.Layer3.Common.World.Items
{
	public class StaticItemsRegistry
	{
		private readonly Dictionary<StaticItemWidget, int> itemsRegistry;

		public StaticItemsRegistry()
		{
			itemsRegistry = new Dictionary<StaticItemWidget, int>();
		}

		public void AddItem(StaticItemWidget item, ref BlockContext? blockContext)
		{
			if (blockContext != null) {
				// An existing context must not be overwritten, so the caller passes null and
				// receives the new context.
				throw new InvalidOperationException("Passed blockContext must be null");
			}
			List<StaticItemWidget> items = new List<StaticItemWidget>();
			for (Lime.Node node = item; node != null; node = node.Parent) {
				if (node is StaticItemWidget itemWidget) {
					items.Add(itemWidget);
					itemsRegistry.TryGetValue(itemWidget, out int count);
					itemsRegistry[itemWidget] = count + 1;
					// The item itself is always counted. Climbing continues only past widgets
					// whose mode is Nested.
					if (itemWidget.HiddenMode != StaticItemWidget.HidingMode.Nested) {
						break;
					}
				}
			}
			blockContext = new BlockContext(items, this);
		}

		private void RemoveItem(StaticItemWidget item)
		{
			if (itemsRegistry.TryGetValue(item, out int count)) {
				// At the last release the key is removed, so IsRegistered and EnumerateItems
				// report only items still held.
				if (count > 1) {
					itemsRegistry[item] = count - 1;
				} else {
					itemsRegistry.Remove(item);
				}
			}
		}

		public IEnumerable<IStaticItem> EnumerateItems() => itemsRegistry.Keys;

		public bool IsRegistered(StaticItemWidget item) => itemsRegistry.ContainsKey(item);

		public class BlockContext
		{
			private readonly List<StaticItemWidget> items;
			private readonly StaticItemsRegistry registry;
			private bool used;

			public BlockContext(List<StaticItemWidget> items, StaticItemsRegistry registry)
			{
				this.items = items;
				this.registry = registry;
			}

			public void Free()
			{
				// Makes a second Free a no-op, so counts are never released twice.
				if (used) {
					return;
				}
				used = true;
				foreach (StaticItemWidget itemWidget in items) {
					registry.RemoveItem(itemWidget);
				}
			}
		}

	}
}
