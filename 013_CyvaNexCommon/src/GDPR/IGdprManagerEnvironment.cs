namespace CyvaNex.Common.GDPR
{
	/// <summary>
	/// The GDPR manager needs only the terms-of-use window from its environment.
	/// </summary>
	public interface IGdprManagerEnvironment
	{
		/// <summary>
		/// Информация о временном окне, в котором ожидается, когда пользователь даст окончательное согласие
		/// на сбор и отправку аналитических данных.
		/// </summary>
		(string ConfigName, int Fallback) TermsOfUseWindowInfo { get; }
	}
}
