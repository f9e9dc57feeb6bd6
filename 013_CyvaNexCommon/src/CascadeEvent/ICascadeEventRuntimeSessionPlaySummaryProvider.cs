namespace CyvaNex.Common.CascadeEvent
{
	/// <summary>
	/// Сводная информация о прохождение процедурно-генерируемых уровней
	/// Считает количество успешных результатов игрока
	/// по переданному описателю типу таргета и имени кливля
	/// количество таргетов одновременно расчитываемых контроллером подсчёта
	/// может быть больше одного для одного описателя
	/// </summary>
	public interface ICascadeEventRuntimeSessionPlaySummaryProvider
	{
		/// <summary>
		/// One description can match several targets; the result sums successful results across all
		/// of them.
		/// </summary>
		int GetSumCount (CascadeEventTargetDescription description);
	}
}
