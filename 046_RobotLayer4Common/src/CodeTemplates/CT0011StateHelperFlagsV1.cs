/*
 * Builds a flag-driven state machine on a StateHelper. DemoHandleClick raises a flag, and
 * ProcessStateInner, given to the helper, moves DemoState1 to DemoState2 once it consumes that
 * flag. DemoClone copies the object and rebinds a cloned helper to the clone's own processor.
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
	public class CT0011StateHelperFlagsV1
	{
		StateHelper<DemoState, DemoStateFlag> stateHelper;

		public CT0011StateHelperFlagsV1()
		{
			stateHelper = new StateHelper<DemoState, DemoStateFlag>(DemoState.DemoState1, ProcessStateInner);
		}

		public void DemoHandleClick()
		{
			stateHelper.RiseFlag(DemoStateFlag.DemoFlagged);
		}

		void ProcessStateInner()
		{
			// Only DemoState1 has a case, so flags raised in DemoState2 are not consumed by this
			// method.
			switch (stateHelper.Value)
			{
				case DemoState.DemoState1:
					if (stateHelper.ConsumeFlag(DemoStateFlag.DemoFlagged))
						stateHelper.Value = DemoState.DemoState2;

					break;
			}
		}

		public CT0011StateHelperFlagsV1 DemoClone()
		{
			// MemberwiseClone copies the stateHelper reference. It is replaced on the next line;
			// otherwise both objects would share one helper whose callback points at the original.
			var clone = (CT0011StateHelperFlagsV1)MemberwiseClone();

			clone.stateHelper = stateHelper.Clone(clone.ProcessStateInner);

			return clone;
		}

		enum DemoState
		{
			DemoState1,
			DemoState2,
		}

		enum DemoStateFlag
		{
			DemoFlagged,
		}
	}
}
