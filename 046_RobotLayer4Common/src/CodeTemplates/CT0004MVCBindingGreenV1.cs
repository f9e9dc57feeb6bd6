/*
 * Binds one label to a shared provider. While the frame is in game, FillState is subscribed to the
 * provider's change event, and every DemoValue assignment pushes the new string into the label.
 * FillState uses the label found in OnBuilt, so it relies on building having happened before the
 * frame enters the game.
 */
using System;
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
	public class CT0004MVCBindingGreenV1 : CitronBaseFrame
	{
		SimpleText demoSimpleText;

		public CT0004MVCBindingGreenV1() : base() { }

		public CT0004MVCBindingGreenV1(Vector2 position) : base(position) { }

		protected override void OnBuilt()
		{
			base.OnBuilt();

			demoSimpleText = this.TryFind<SimpleText>("demoSimpleText");
		}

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
			demoSimpleText.Text = DemoDataProvider.Instance.DemoValue;
		}

		/// <summary>
		/// Single shared instance; every frame of this type listens to the same value.
		/// </summary>
		class DemoDataProvider
		{
			public static DemoDataProvider Instance = new DemoDataProvider();

			public string DemoValue
			{
				get => demoValue;
				set
				{
					demoValue = value;
					// Notifies on every assignment, even when the new value equals the old one.
					Changed?.Invoke();
				}
			}

			string demoValue;

			event Action Changed;

			/// <summary>
			/// Removing first keeps a handler from being registered twice when Subscribe repeats.
			/// The immediate call fills the view with the current value, which is null before any
			/// assignment.
			/// </summary>
			public void Subscribe(Action onChanged)
			{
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
