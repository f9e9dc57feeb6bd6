using System; 
using System.Linq; 
using System.Collections.Generic; 
using Lime; 
using Yuzu; 
using Cyvinix.Core1.Common.Conditions; 
using Cyvinix.Core1.Common.Utils; 
using Cyvinix.Core1.Common.Time; 

namespace CyvaNex.Common.RateUs
{
	#if ALRAVIO_EDITOR
	[TangerineMenuPath ( "RateUs/" )] 
	[TangerineTooltip ( 
		"Условие проходит, если количество ответов заданного типа входит в заданный диапазон\n" +
		"The condition passes if the number of responses of the specified type is within the specified range"
	)]
	#endif
	public class ConditionRateUsAnswersLogged : AvailabilityConditionBase
	{
		private readonly IntValueRangeHelper answersCountHelper;
		private readonly DateTimeOffsetValueRangeHelper dateRangeHelper;
		

		public override void Subscribe( out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null )
		{
			new DelegatableNaiveConditionSubscription( out subscription, holder =>
				{
					RateUsManager.Instance?.DatesChanged.Subscribe( ref holder.Subscription, null, onChanged );
				}, ( out TimeSpan? time, out int? increment ) =>
				{
					time = null;
					increment = null;

					int count = 0;

					IEnumerable<RateUsManager.Answer> answers = RateUsManager.Instance?.EnumerateLoggedAnswers();
					if ( answers == null )
						return false;

					foreach ( var answer in answers)
					{
						if ( answer.Type == AnswersType
							&& DateRange.Check ( TimeManager.Instance.Now, answer.Date ) )
						{
							count++;
						}
					}

					return AnswersCount.Check ( count );
				}, holder =>
				{
					holder.Subscription?.Unsubscribe();
				}
			).Start();
		}

		RateUsManager.AnswerType answersType;
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip ( 
			"Тип искомых ответов\n" +
			"Type of answers sought"
		)]
		public RateUsManager.AnswerType AnswersType
		{
			get => answersType;
			[Obsolete ( "Yuzu Only" )]
			set => answersType = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip (
			"Требуемое количество ответов заданного типа\n" +
			"Required number of responses of a given type"
		)]
		public IntValueRangeHelper AnswersCount
		{
			get => answersCountHelper;
			[Obsolete ( "Yuzu only" )]
			set => answersCountHelper.SyncSetWith ( value );
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Временной диапазон относительно текущего времени,\n" +
			"в котором должно быть последнее предложение на оценку\n" +
			"The time range, relative to the current time,\n" +
			"in which the last offer for evaluation should be"
		)]
		public DateTimeOffsetValueRangeHelper DateRange
		{
			get => dateRangeHelper;
			[Obsolete( "Yuzu only" )]
			set => dateRangeHelper.SyncSetWith( value );
		}

		public ConditionRateUsAnswersLogged()
		{
			answersCountHelper = new ( 0, IntValueRangeHelper.EntryType.Infinity, 0, IntValueRangeHelper.EntryType.Infinity );
			dateRangeHelper = new ( 0, DateTimeOffsetValueRangeHelper.EntryType.Infinity, 0, DateTimeOffsetValueRangeHelper.EntryType.Infinity );
		}
	}

	#if ALRAVIO_EDITOR
	[TangerineMenuPath ( "RateUs/" )] 
	[TangerineTooltip (
		"Условие проходит, если количество запросов оценить игру соответствует\n" +
		"заданному значению в заданный временной интервал от текущего момент\n" +
		"The condition passes if the number of requests to evaluate\n" +
		"the game matches the given value in the given time interval from the current moment"
	)]
	#endif
	public class ConditionRateUsPopupAppearance : AvailabilityConditionBase
	{
		private readonly IntValueRangeHelper countRangeHelper;
		private readonly DateTimeOffsetValueRangeHelper dateRangeHelper;

		public override void Subscribe ( out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null )
		{
			new DelegatableNaiveConditionSubscription ( out subscription, holder =>
				{
					RateUsManager.Instance.DatesChanged.Subscribe ( ref holder.Subscription, null, onChanged );
				}, ( out TimeSpan? time, out int? increment ) =>
				{
					time = null;
					increment = null;

					bool checkDate ( DateTimeOffset date ) => DateRange.Check ( TimeManager.Instance.Now, date );
					
					int count = RateUsManager.Instance
						.EnumeratePopupAppearanceDates ( PopupType, VersionFilter == VersionFilterType.Current )
						.Where( checkDate )
						.Count();

					return CountRange.Check ( count );
				}, holder =>
				{
					holder.Subscription.Unsubscribe();
				}
			).Start ();
		}


		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip ( 
			"Показы какого окна анализировать\n" +
			"Displays of which window to analyze"
		)]
		public RateUsManager.PopupType PopupType { get; [Obsolete ( "Yuzu Only" )] set; }


		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Фильтр показов по версии игры.\n" +
			"All - проверяет количество показа окна во всех версиях\n" +
			"Current - проверяет количество показа окна в текущей версии\n\n" +
			"Filter impressions by game version.\n" +
			"All - checks the number of times the window has been shown in all versions\n" +
			"Current - checks the number of times the window has been shown in the current version"
		)]
		public VersionFilterType VersionFilter { get; [Obsolete ( "Yuzu Only" )] set; }


		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip (
			"Количество показов окон.\n" + 
			"The number of window displays."
		)]
		public IntValueRangeHelper CountRange
		{
			get => countRangeHelper;
			[Obsolete ( "Yuzu only" )]
			set => countRangeHelper.SyncSetWith ( value );
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Временной диапазон относительно текущего времени,\n" +
			"в котором должно быть последнее предложение на оценку\n" +
			"The time range, relative to the current time,\n" +
			"in which the last offer for evaluation should be"
		)]
		public DateTimeOffsetValueRangeHelper DateRange
		{
			get => dateRangeHelper;
			[Obsolete( "Yuzu only" )]
			set => dateRangeHelper.SyncSetWith( value );
		}

		public ConditionRateUsPopupAppearance ()
		{
			countRangeHelper = new ( 0, IntValueRangeHelper.EntryType.Infinity, 0, IntValueRangeHelper.EntryType.Infinity );
			dateRangeHelper = new ( 0, DateTimeOffsetValueRangeHelper.EntryType.Infinity, 0, DateTimeOffsetValueRangeHelper.EntryType.Infinity );
		}


		public enum VersionFilterType
		{
			All,
			Current,
		}
	}
}
