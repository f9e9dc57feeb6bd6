/*
 * Passes when the ItemKindCollectedEventArg found in context names both the configured ItemKind
 * and the configured collecting action. The two settings are serialized through Yuzu and shown in
 * Tangerine. The event argument is looked up once at Subscribe, and onChanged fires on subscribe.
 * Each check compares that argument against the current settings.
 */
namespace Match3.Game.Common.Conditions
{
	using Match3.Game.Common.Support;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Yuzu;

	[TangerineMenuPath("Match3/")]
	[TangerineTooltip("Условие проходит, если найденный в контексте Match3.ActionedItem соответствует настройкам кондишена.\n\n" +
		"The condition is passed when the Match3.ActionedItem found in the context matches the condition setting.")]
	public class ConditionMatch3CollectedItemKindEventArg : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Found once; later checks keep using this same instance.
			ItemKindCollectedEventArg item = contextSeeker?.FindContext<ItemKindCollectedEventArg>();

			new DelegatableNaiveConditionSubscription(
					out subscription,
					onSubscribe: _ => onChanged(),
					onCheck: delegate (out TimeSpan? time, out int? increment)
					{
						increment = null;
						time = null;
						// Both fields must match. For example, a matching kind with a different
						// action gives false, and a missing event argument also fails.
						return item != null && item.ItemKind == ItemKind && item.CollectingAction == ItemKindAction;
					})
				.Start();
		}

		private ItemKind itemKind;

		[YuzuMember]
		[TangerineTooltip("Тип айтема.\n\nKind of the item.")]
		public ItemKind ItemKind
		{
			get => itemKind;
			// Marked obsolete as Yuzu only, so code should set the value through deserialization
			// and not directly.
			[Obsolete("Yuzu Only")]
			set => itemKind = value;
		}

		/// <summary>
		/// Action the item must have undergone, compared against CollectingAction.
		/// </summary>
		private ItemKindCollectedEventArg.CollectingActionType itemKindAction;

		[YuzuMember]
		[TangerineTooltip("Событие, случившееся с айтемом.\nВажно! Марблы не умеют спавниться!\n\n" +
			"An action that happened to the item.\nImportant! Marbles can't spawn!")]
		public ItemKindCollectedEventArg.CollectingActionType ItemKindAction
		{
			get => itemKindAction;
			[Obsolete("Yuzu Only")]
			set => itemKindAction = value;
		}
	}
}
