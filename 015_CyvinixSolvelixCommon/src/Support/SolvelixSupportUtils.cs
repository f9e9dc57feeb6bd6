/*
 * Registers a parser with the server boxes manager singleton that turns raw boxes into stored
 * values.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Solvelix.Common.CloudSave;

namespace Cyvinix.Solvelix.Common.Support
{
	public static class SolvelixSupportUtils
	{
		public static void ActivateServerBoxes() {
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser(rawBox => {
				// Box type index 3 yields SharedStorage's SoftReset; any other index yields null.
				switch (rawBox.BoxTypeIndex) {
					case 3:
						return SharedStorage.Instance.SoftReset;
					default:
						return null;
				}
			}));
		}
	}
}
