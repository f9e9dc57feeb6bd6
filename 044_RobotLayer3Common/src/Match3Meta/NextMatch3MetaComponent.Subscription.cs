namespace Robot.Layer3.Common.Match3Meta
{
	public partial class NextMatch3MetaComponent
	{
		/// <summary>
		/// While started, every change of the meta refills the next level's view.
		/// </summary>
		private void OnStart()
		{
			Match3MetaManager.Instance.Subscribe(fillStateHelper.ModelChangedForSubscription);
		}

		private void OnStop()
		{
			Match3MetaManager.Instance.Unsubscribe(fillStateHelper.ModelChangedForSubscription);
		}
	}
}
