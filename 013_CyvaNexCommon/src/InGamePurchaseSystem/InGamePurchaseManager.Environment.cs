namespace CyvaNex.Common.InGamePurchaseSystem
{
	public partial class InGamePurchaseManager
	{
		/// <summary>
		/// What the game hands in on activation; the manager asks nothing of it yet.
		/// </summary>
		public interface IEnvironment
		{
		}
	}
}
