/*
 * Tells Solvelix authorization when the game is ready and supplies copies of the shared save.
 * IsReady stays false until Start runs, and Start sets it before notifying so listeners read true.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.CloudSave;
using Cyvinix.Solvelix.Common.Authorization;

namespace Robot.Layer4.Common
{
	public class SolvelixAuthorizationEnvironment : SolvelixAuthorization.IEnvironment
	{
		private readonly SubscriptionHelper changed;

		private bool isReady;

		SubscriptionHelper SolvelixAuthorization.IEnvironment.Changed
		{
			get
			{
				return this.changed;
			}
		}

		bool SolvelixAuthorization.IEnvironment.IsReady
		{
			get
			{
				return this.isReady;
			}
		}

		public SolvelixAuthorizationEnvironment()
		{
			this.changed = new BasicSubscriptionHelper("SolvelixAuthorizationEnvironment", 64, null, null, null, null);
		}

		public void Start()
		{
			this.isReady = true;
			this.changed.Notify();
		}

		SharedStorage SolvelixAuthorization.IEnvironment.GetClonedStorageForNewSave()
		{
			// Cloud-save preprocessing runs first so the clone carries its result.
			CloudSaveManager.Instance.ProcessCurrentSharedStorageBeforeSend();
			return AsyncStorage2<SharedStorage>.Instance.Clone();
		}
	}
}
