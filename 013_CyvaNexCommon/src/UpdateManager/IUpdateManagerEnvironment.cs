namespace CyvaNex.Common.UpdateManager
{
	/// <summary>
	/// Checking for updates and forced updates use separate windows, each with its own config name
	/// and fallback.
	/// </summary>
	public interface IUpdateManagerEnvironment
	{
		/// <summary>
		/// Информация о временном окне, в котором ожидается, когда пользователь сможет проверять наличие обновлений.
		/// </summary>
		(string ConfigName, int Fallback) HasUpdateWindowInfo { get; }
		
		/// <summary>
		/// Информация о временном окне, в котором ожидается, когда пользователю крайне необходимо обновить игру.
		/// </summary>
		(string ConfigName, int Fallback) ForcedUpdateWindowInfo { get; }
	}
}
