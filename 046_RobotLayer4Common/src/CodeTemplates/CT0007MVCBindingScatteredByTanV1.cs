/*
 * Shows a frame whose text depends on layout rather than on data fields. The helper is started
 * once in OnBuilt, and ForceModelChanges is requested at the start of every update, before the
 * base update. FillState shows "Shrink" while the label is narrower than 500 and "Wide" otherwise.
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
	public class CT0007MVCBindingScatteredByTanV1 : CitronBaseFrame
	{
		SimpleText demoSimpleText1;

		readonly FillStateHelper fillStateHelper;

		public CT0007MVCBindingScatteredByTanV1() : base()
		{
			fillStateHelper = new FillStateHelper(false, false, false, FillState);
		}

		public CT0007MVCBindingScatteredByTanV1(Vector2 position) : base(position)
		{
			fillStateHelper = new FillStateHelper(false, false, false, FillState);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			demoSimpleText1 = this.TryFind<SimpleText>("demoSimpleText1");

			// Started after the label lookup so that FillState has a label to measure.
			fillStateHelper.Start();
		}

		protected override void OnUpdating(float delta)
		{
			// Placed before base.OnUpdating so that the fill request uses the label size as it
			// stands at this point in the frame.
			fillStateHelper.ForceModelChanges();

			base.OnUpdating(delta);
		}

		void FillState(bool animated)
		{
			// For example, a width of 499.9 gives "Shrink", while 500 or more gives "Wide".
			if (demoSimpleText1.Size.X < 500)
			{
				demoSimpleText1.Text = "Shrink";
			}
			else
			{
				demoSimpleText1.Text = "Wide";
			}
		}
	}
}
