using System;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ConditionalRewardEvent
{
	/// <summary>
	/// One configured reward event: its id, conditions, reward, presenter, reuse and consumption
	/// rules.
	/// </summary>
	[TangerineTooltip("Тип, содержащий настройки ConditionalRewardEventType\n\nThe type that contains the ConditionalRewardEventType settings")]
	[TangerineToStringUsingMethod("GetIdForTangerine")]
	public class ConditionalRewardEventType
	{
		/// <summary>
		/// OncePerSession claims are cleared by the manager when a new session starts after a
		/// positive gap.
		/// </summary>
		public enum ReuseTypeEnum
		{
			/// <summary>
			/// Может получить только однажды и это навсегда (Default)
			/// Can only receive once and it's forever (Default)
			/// </summary>
			OncePerLife,
			/// <summary>
			/// Может забрать один раз на сессию
			/// Can receive it only once per session
			/// </summary>
			OncePerSession,
		}
		
		/// <summary>
		/// The manager lets OnlyByDomainConsumer and Any through for any consumer of the right id
		/// type; with no consumer id type, only Any passes.
		/// </summary>
		public enum ConsumptionTypeEnum
		{
			/// <summary>
			/// Может потреблять только уникальный идентификатор, который был указан в IRewardConsumerId.EventId (Default)
			/// Only the unique identifier that was specified in the IRewardConsumerId.EventId can be consumed (Default)
			/// </summary>
			OnlyByEventId,
			/// <summary>
			/// Может потреблять любой пользовтель
			/// Any consumer can consume it
			/// </summary>
			OnlyByDomainConsumer,
			/// <summary>
			/// Может потреблять и по идентификатору и пользователь
			/// Can be obtained by both identifier and consumer
			/// </summary>
			Any,
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Идентификатор евента с наградой\nEvent ID with reward")]
		public string Id
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		/// <summary>
		/// Once passed, the event id is saved as guaranteed until it is claimed.
		/// </summary>
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Условия, которые должны пройти хоть раз,\nи тогда награда будет доступна даже если эти условия потом перестанут проходить\n" +
		                                                       "Conditions that must be passed at least once,\nand then the reward will be available even if these conditions then cease to pass")]
		public AvailabilityConditions OnceConditions 
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		/// <summary>
		/// When null, a guaranteed event counts as passing.
		/// </summary>
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Условия, который должны проходить именно в момент вручения,\nиначе награда даже по OnceConditions не будет вручена" + 
		                                                       "\nConditions that must pass exactly at the time of delivery,\notherwise the award will not be awarded even for OnceConditions")]
		public AvailabilityConditions ImmediateConditions 
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Награда за ивент\nEvent reward")]
		public RewardType Reward 
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Путь к сцене-презентеру\nPath to the presenter scene")]
		public string DefaultPresenterPath
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Каким образом может происходить множественное вручение награды\nHow can multiple awards be given")]
		public ReuseTypeEnum ReuseType
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		[YuzuMember, TangerineStaticProperty, TangerineTooltip("При каком окружении эта награда сможет быть потреблена\nUnder what environment can this reward be consumed")]
		public ConsumptionTypeEnum ConsumptionType
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}

		/// <summary>
		/// Receives OnClaimEvent on claim, and OnIncrement when a condition check reports a
		/// positive count.
		/// </summary>
		[YuzuMember]
		public IConditionalRewardEvents EventsConsumer
		{
			get;
			[Obsolete("Yuzu Only")] set;
		}
		
		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(ConditionalRewardEventType source)
		{
			return source.Id;
		}
	}
}
