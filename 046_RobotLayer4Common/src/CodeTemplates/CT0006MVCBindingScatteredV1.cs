/*
 * Shows a frame whose display depends on several scattered fields. The property setters and
 * DemoProvideMoreData write through the FillStateHelper's SetField. FillState and CleanState are
 * handed to the helper, and its Start and Stop follow the in-game state. FillState writes each
 * text into its label and chooses LowHealth or NormalHealth by a 0.1 threshold, rewinding the
 * animation when not animated.
 */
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
	public class CT0006MVCBindingScatteredV1 : CitronBaseFrame
	{
		SimpleText demoSimpleText1;
		SimpleText demoSimpleText2;

		float demoHealth;

		public float DemoHealthExternalProperty
		{
			get => demoHealth;

			set => fillStateHelper.SetField(ref demoHealth, value);
		}

		string demoText;

		public string DemoTextExternalProperty
		{
			get => demoText;

			set => fillStateHelper.SetField(ref demoText, value);
		}

		float demoHealth2;
		string demoText2;

		/// <summary>
		/// Built in each constructor with identical arguments, so both construction paths bind the
		/// same FillState and CleanState.
		/// </summary>
		readonly FillStateHelper fillStateHelper;

		public CT0006MVCBindingScatteredV1() : base()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState, null,
				CleanState);
		}

		public CT0006MVCBindingScatteredV1(Vector2 position) : base(position)
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState, null,
				CleanState);
		}

		public void DemoProvideMoreData(string text2, float health2)
		{
			// Both fields are set inside one transaction scope, and the using block ends that
			// scope even if a SetField call throws.
			using (fillStateHelper.BeginTransaction())
			{
				fillStateHelper.SetField(ref demoText2, text2);
				fillStateHelper.SetField(ref demoHealth2, health2);
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			demoSimpleText1 = this.TryFind<SimpleText>("demoSimpleText1");
			demoSimpleText2 = this.TryFind<SimpleText>("demoSimpleText2");
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();

			if (this.IsInGame())
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		/// <summary>
		/// The first label reads through the public properties and the second reads the backing
		/// fields directly; both yield the stored values.
		/// </summary>
		void FillState(bool animated)
		{
			demoSimpleText1.Text = DemoTextExternalProperty;

			if (DemoHealthExternalProperty < 0.1)
			{
				// For example, health 0.05 with animated false runs LowHealth and then rewinds
				// DefaultAnimation. If LowHealth is already current, nothing runs or rewinds.
				if (demoSimpleText1.CurrentAnimation != "LowHealth")
				{
					demoSimpleText1.TryRunAnimation("LowHealth");

					if (!animated)
						demoSimpleText1.DefaultAnimation.Rewind();
				}
			}
			else
			{
				if (demoSimpleText1.CurrentAnimation != "NormalHealth")
				{
					demoSimpleText1.TryRunAnimation("NormalHealth");

					if (!animated)
						demoSimpleText1.DefaultAnimation.Rewind();
				}
			}

			demoSimpleText2.Text = demoText2;

			// Same 0.1 threshold for the second label: 0.09 gives LowHealth and 0.1 gives
			// NormalHealth.
			if (demoHealth2 < 0.1)
			{
				if (demoSimpleText2.CurrentAnimation != "LowHealth")
				{
					demoSimpleText2.TryRunAnimation("LowHealth");

					if (!animated)
						demoSimpleText2.DefaultAnimation.Rewind();
				}
			}
			else
			{
				if (demoSimpleText2.CurrentAnimation != "NormalHealth")
				{
					demoSimpleText2.TryRunAnimation("NormalHealth");

					if (!animated)
						demoSimpleText2.DefaultAnimation.Rewind();
				}
			}
		}

		/// <summary>
		/// Clears the running marker id on both labels' default animations, using the labels found
		/// in OnBuilt.
		/// </summary>
		void CleanState()
		{
			demoSimpleText1.DefaultAnimation.RunningMarkerId = null;
			demoSimpleText2.DefaultAnimation.RunningMarkerId = null;
		}
	}
}
