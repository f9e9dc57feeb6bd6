namespace Match3.Game
{
	/// <summary>
	/// What the Change processor of the host monitor is handed.
	/// </summary>
	public interface IMatch3HostMonitorEditor : IMatch3HostMonitor
	{
	}
}
