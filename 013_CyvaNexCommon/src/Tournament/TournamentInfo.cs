using System;
using Cyvinix.Core1.Common.Time;
using static CyvaNex.Common.Tournament.TournamentManager;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	/// <summary>
	/// Информацию о событии.
	/// </summary>
	public class TournamentInfo
	{
		/// <summary>
		/// Id события
		/// </summary>
		[YuzuMember]
		public string Id { get; set; }

		/// <summary>
		/// Дата запуска события (по UTC)
		/// </summary>
		[YuzuMember]
		public DateTimeOffset StartDate { get; set; }

		/// <summary>
		/// Дата окончания события (по UTC)
		/// </summary>
		[YuzuMember]
		public DateTimeOffset EndDate { get; set; }

		/// <summary>
		/// Время до закрытия регистрации.
		/// </summary>
		[YuzuMember]
		public TimeSpan CloseTimeDuration { get; set; }

		/// <summary>
		/// Время до запрета менять очки.
		/// </summary>
		[YuzuMember]
		public TimeSpan BlindTimeDuration { get; set; }

		/// <summary>
		/// Событие активно?
		/// </summary>
		public bool IsActive
		{
			// Both bounds are inclusive, so the event counts as active at exactly StartDate and at
			// exactly EndDate.
			get { return TimeManager.Instance.Now.UtcDateTime >= StartDate && TimeManager.Instance.Now.UtcDateTime <= EndDate; }
		}

		/// <summary>
		/// Доступна ли регистрация в турнир?
		/// </summary>
		public bool RegisterationAvailable
		{
			// Sign-up closes CloseTimeDuration before the end: with a 7-day event and a 1-day
			// close duration, registration runs for the first 6 days.
			get { return TimeManager.Instance.Now.UtcDateTime >= StartDate && TimeManager.Instance.Now.UtcDateTime <= EndDate - CloseTimeDuration; }
		}

		/// <summary>
		/// Сколько осталось до конца события (без учета слепого периода)
		/// </summary>
		public TimeSpan TimeLeft
		{
			get
			{
				if (!IsActive)
					return TimeSpan.Zero;
				// Before the blind period starts, this counts down to the blind start; once inside
				// it, the countdown switches to the real end.
				var timeBlindLeft = (EndDate - BlindTimeDuration) - TimeManager.Instance.Now.UtcDateTime;
				var timeEndLeft = (EndDate - TimeManager.Instance.Now.UtcDateTime);
				// Example: 10 hours to the end with a 2-hour blind period gives 8 hours; with 1
				// hour left it gives 1 hour.
				return timeBlindLeft > TimeSpan.Zero ? timeBlindLeft : timeEndLeft;
			}
		}

		public override string ToString()
		{
			return
				$"	Id: {Id}\n" +
				$"	Start date: {StartDate}\n" +
				$"	End date: {EndDate}\n" +
				  $"	Blind start date: {EndDate - BlindTimeDuration}\n" +
				 $"	Registration close date: {EndDate - CloseTimeDuration}";
		}
	}
}
