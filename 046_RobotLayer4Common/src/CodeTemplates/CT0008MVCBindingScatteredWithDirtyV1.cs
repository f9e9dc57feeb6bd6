/*
 * Property-driven display whose FillStateHelper is started in OnBuilt instead of following the
 * in-game state. The setters write through SetField, and OnUpdating calls
 * ConsumeModelChangesIfNeeded before the base update. FillState copies the text to the label and
 * picks LowHealth or NormalHealth by a 0.1 threshold.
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
	public class CT0008MVCBindingScatteredWithDirtyV1 : CitronBaseFrame
	{
		SimpleText demoSimpleText1;

		float demoHealth;

		public float DemoHealthExternalProperty
		{
			get => demoHealth;

			// Goes through SetField so the helper receives the change; assigning demoHealth
			// directly would bypass it.
			set => fillStateHelper.SetField(ref demoHealth, value);
		}

		string demoText;

		public string DemoTextExternalProperty
		{
			get => demoText;

			set => fillStateHelper.SetField(ref demoText, value);
		}

		readonly FillStateHelper fillStateHelper;

		public CT0008MVCBindingScatteredWithDirtyV1() : base()
		{
			fillStateHelper = new FillStateHelper(false, false, false, FillState);
		}

		public CT0008MVCBindingScatteredWithDirtyV1(Vector2 position) : base(position)
		{
			fillStateHelper = new FillStateHelper(false, false, false, FillState);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			demoSimpleText1 = this.TryFind<SimpleText>("demoSimpleText1");

			// Started only after demoSimpleText1 is looked up, since FillState writes to it.
			fillStateHelper.Start();
		}

		protected override void OnUpdating(float delta)
		{
			// Called every update ahead of the base update, rather than at each setter.
			fillStateHelper.ConsumeModelChangesIfNeeded();

			base.OnUpdating(delta);
		}

		void FillState(bool animated)
		{
			demoSimpleText1.Text = DemoTextExternalProperty;

			// Health 0.05 gives LowHealth, while 0.1 or 0.8 give NormalHealth. The
			// CurrentAnimation checks stop a repeated fill from restarting the same animation.
			if (DemoHealthExternalProperty < 0.1)
			{
				if (demoSimpleText1.CurrentAnimation != "LowHealth")
					demoSimpleText1.TryRunAnimation("LowHealth");
			}
			else
			{
				if (demoSimpleText1.CurrentAnimation != "NormalHealth")
					demoSimpleText1.TryRunAnimation("NormalHealth");
			}
		}
	}
}
