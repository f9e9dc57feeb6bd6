namespace CyvaNex.Common.MaintainInfo
{
	/// <summary>
	/// RestartGame only attempts a restart, so the game may keep running afterwards.
	/// </summary>
	public interface IMaintainInfoEnvironment
	{
		/// <summary>
		/// Информация о временном окне, в котором ожидается, когда пользователь сможет снова заходить в игру.
		/// </summary>
		(string ConfigName, int Fallback) UnderMaintenanceWindowInfo { get; }
		
		/// <summary>
		/// Попытаться перезапустить игру.
		/// </summary>
		void RestartGame ();
	}
}
