/*
 * Binds a list of data items to a list of child frames. DemoItemsOwnerWidget subscribes to the
 * shared provider while in game. On each change it reuses existing children by index, loads new
 * ones for extra items and unlinks the surplus. It then passes each child its item's name and
 * health. Each child shows the name and picks the LowHealth or NormalHealth animation by a 0.1
 * threshold.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Quarenia.Network;
using Quarenia.Analytics;
using Quarenia.CrashReporting;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Solvelix.Common.Analytics;
using Match3.Meta;
using Robot.Layer3.Common;

namespace Robot.Layer4.Common.CodeTemplates
{
	public class CT0005MVCBindingRedV1 : CitronBaseFrame
	{
		SimpleText demoSimpleText;

		public CT0005MVCBindingRedV1() : base() { }

		public CT0005MVCBindingRedV1(Vector2 position) : base(position) { }

		protected override void OnBuilt()
		{
			base.OnBuilt();

			demoSimpleText = this.TryFind<SimpleText>("demoSimpleText");
		}

		/// <summary>
		/// Health below 0.1 selects LowHealth: 0.05 runs LowHealth, while 0.1 or 0.7 run
		/// NormalHealth. The CurrentAnimation check keeps a repeated fill from restarting an
		/// animation that is already current.
		/// </summary>
		void FillState(string name, float health)
		{
			demoSimpleText.Text = name;

			if (health < 0.1)
			{
				if (CurrentAnimation != "LowHealth")
					TryRunAnimation("LowHealth");
			}
			else
			{
				if (CurrentAnimation != "NormalHealth")
					TryRunAnimation("NormalHealth");
			}
		}

		class DemoItemsOwnerWidget : CitronBaseFrame
		{
			public DemoItemsOwnerWidget() : base() { }

			protected override void OnInGameChanged()
			{
				base.OnInGameChanged();

				if (this.IsInGame())
				{
					DemoDataProvider.Instance.Subscribe(FillState);
				}
				else
				{
					DemoDataProvider.Instance.Unsubscribe(FillState);
				}
			}

			void FillState()
			{
				// Starts at -1 so that after the loop it holds the last used child index. With no
				// items it stays -1, and the loop below unlinks every child.
				var count = -1;

				foreach (var demoValue in DemoDataProvider.Instance.GetItems())
				{
					count++;

					CT0005MVCBindingRedV1 node;

					if (count < Nodes.Count)
					{
						// Assumes each child at this index is a CT0005MVCBindingRedV1; a child of
						// another type throws InvalidCastException.
						node = (CT0005MVCBindingRedV1)Nodes[count];
					}
					else
					{
						node = Node.Load<CT0005MVCBindingRedV1>("demoCT0005MVCBindingRedV1");
						Nodes.Push(node);
					}

					node.FillState(demoValue.Name, demoValue.Health);
				}

				// Walks from the end down to the last used index. For example, with 5 children and
				// 3 items, count is 2, and indexes 4 and then 3 are unlinked.
				for (var index = Nodes.Count - 1; index > count; index--)
					Nodes[index].Unlink();
			}
		}

		class DemoDataItem
		{
			public string Name;
			public float Health;
		}

		class DemoDataProvider
		{
			public static DemoDataProvider Instance = new DemoDataProvider();

			List<DemoDataItem> demoItems = new List<DemoDataItem>();

			event Action Changed;

			public void AddItem(DemoDataItem demoDataItem)
			{
				demoItems.Add(demoDataItem);
				Changed?.Invoke();
			}

			public void RemoveItem(DemoDataItem demoDataItem)
			{
				// Notifies only when the item was actually found and removed.
				if (demoItems.Remove(demoDataItem))
					Changed?.Invoke();
			}

			/// <summary>
			/// Applies the processor to every item, then notifies once, even when the list is
			/// empty.
			/// </summary>
			public void ChangeItem(Action<DemoDataItem> processor)
			{
				foreach (var demoDataItem in demoItems)
					processor(demoDataItem);

				Changed?.Invoke();
			}

			public IEnumerable<DemoDataItem> GetItems()
			{
				// Returns the list itself, not a copy; adding or removing items while a caller
				// enumerates it throws InvalidOperationException.
				return demoItems;
			}

			public void Subscribe(Action onChanged)
			{
				// Remove-then-add keeps a repeated Subscribe from registering the handler twice;
				// the call after it fills the view at once.
				Changed -= onChanged;
				Changed += onChanged;
				onChanged();
			}

			public void Unsubscribe(Action onChanged)
			{
				Changed -= onChanged;
			}
		}
	}
}
