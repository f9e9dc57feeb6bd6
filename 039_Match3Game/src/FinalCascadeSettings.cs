/*
 * Holds the editor-configured options for the final cascade that plays when a Match3 level ends:
 * on/off flags, float skip factors, a show-skip delay and three ordered item-kind lists. The class
 * derives from Lime's Frame, and every option is a Yuzu-serialized property with a Tangerine
 * tooltip, so its values come from loaded scene data rather than from code. Its one piece of logic
 * turns the allowed marble kinds into a digit string.
 */
using System.Collections.Generic;
using System.Text;
using Lime;
using Yuzu;

namespace Match3.Game
{
	[TangerineTooltip("Настройки работы финального каскада при завершении Match3 уровня.\n\n" +
		"Final cascade settings.")]
	public class FinalCascadeSettings : Frame
	{
		/// <summary>
		/// Every option follows this pattern: a public getter and a setter marked obsolete, so an
		/// assignment from game code produces a compiler warning while Yuzu can still assign the
		/// value when it deserializes the frame. Bool options missing from the data stay false.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Включение/отключение возможности пропустить каскад.\n\n" +
			"Enabling/disabling the ability to skip a final cascade.")]
		public bool CanSkipFinalCascade { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, бонусы уничтожаются по сценарию из БЗ, но одним проходом, в противном случае,\n" +
			"сценарий повторяется снова если в ходе хаотичных взрывов бонусов появляются новые бонусы.\n" +
			"If true, then fire all bonuses in one pass")]
		public bool EnableSemiSmartBonusesFiring { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то бонусы взрываются одновременно, не ожидая статичного состояния поля.\n" +
			"If true, then fire all bonuses simultaneously skipping of board static state.")]
		public bool SkipDelayBetweenBonusesFiring { get; [System.Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Starts as an empty list, so a freshly constructed frame reports no items instead of
		/// null. Only the marble entries are used by GetSmartFinalCascadeAllowedItemsAsString
		/// below.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Список марблов, которые будут высыпаться из спавнеров во время каскада.\n" +
			"List of available items during final cascade.")]
		public List<ItemKind> FinalCascadeAllowedItems { get; [System.Obsolete("Yuzu Only")] set; } = new List<ItemKind>();

		[YuzuMember]
		[TangerineTooltip("Если true, то предметы не осыпаются с невидимой части доски.\n" +
			"If true, then prevents items from falling outside the current longboard")]
		public bool LockCellsOutsideCurrentLongBoard { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Значение true позволяет отбросить избыточные ходы, которые не смогут превратиться в бонусы на фазах А2 и А3.\n" +
			"Значение false учитывает все оставшиеся ходы.\n" +
			"If true, then skip turns that cannot be turned to bonuses on the current board")]
		public bool IgnoreUnusedTurns { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Значение true позволяет не учитывать собранные ресурсы во время фазы, которая позже будет пропущена.\n" +
			"Значение false учитывает собранные ресурсы от начала фазы до её пропуска.\n" +
			"If true, then resources collected during the skipped phase are not counted.")]
		public bool DropCollectedInSkippedPhase { get; [System.Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Defaults to 0 when the data omits it, as do the factor properties below.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Задержка в секундах перед показом сцены (SkipCascade.tan) пропуска каскада.\n" +
			"Delay in seconds before showing the skip cascade scene.")]
		public float DelayBeforeShowSkip { get; [System.Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// The five Skip...Factor floats are plain stored values with no range checks here; nothing
		/// in this class combines or validates them.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Коэффициент за пропуск показа сообщения о победе.\n" +
			"Factor of skipping the compliments phase.")]
		public float SkipComplimentsFactor { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Коэффициент за пропуск уничтожения оставшихся блокеров и бонусов.\n" +
			"Factor of skipping the bonuses fire phase.")]
		public float SkipBonusesFireFactor { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Коэффициент за пропуск превращения оставшихся ходов в бонусы.\n" +
			"Factor of skipping the bonuses spawn phase.")]
		public float SkipExtraBonusesSpawnFactor { get; [System.Obsolete("Yuzu Only")] set; }
	
		[YuzuMember]
		[TangerineTooltip("Коэффициент за пропуск уничтожения заспавненых бонусов.\n" +
			"Factor of skipping the extra bonuses fire phase.")]
		public float SkipExtraBonusesFireFactor { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Коэффициент за повторное создание бонусов после каскада и их уничтожение.\n" +
			"Factor of skipping the extra cascade phase.")]
		public float SkipExtraCascadeFactor { get; [System.Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Ordered list that also starts empty; the position of each entry matters, since the
		/// tooltip describes it as the order in which bonuses appear.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Порядок появления бонусов из оставшихся ходов.\n" +
			"The order of the appearance of bonuses from the remaining turns.")]
		public List<ItemKind> FinalCascadeBonuses { get; [System.Obsolete("Yuzu Only")] set; } = new List<ItemKind>();

		[YuzuMember]
		[TangerineTooltip("Если true, стоящие на доске бонусы в начале каскада остаются не активированными.\n" +
			"If true, then bonuses do not fire up at the cascade beginning.")]
		public bool SkipBonusesFiringWhenCascadeStarts { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, стоящие на доске бонусы в конце каскада остаются не активированными.\n" +
			"If true, then bonuses do not fire up at the cascade finishing.")]
		public bool SkipBonusesFiringWhenCascadeEnds { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то бонусы тоже могут быть заменены другими бонусами. \n" +
			"If true, then bonus can be replaced by another bonuses.")]
		public bool TargetBonusesByExtraTurnSpawn { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то бонусы тоже будут заменяться, на аналогичный тип бонуса. \n" +
			"If true, then bonus will be replaced by the same kind.")]
		public bool ReplaceBonusesBySameKind { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то поле не будет засыпаться марблами. \n" +
			"If true, then board won't be filled by marbles.")]
		public bool StopFillBoardBeforeBonusesSpawn { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то поле блокируется от осыпания марблов. \n" +
			"If true, then board locked from marbles falling.")]
		public bool LockFromFallingBoardBeforeBonusesSpawn { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то доска стряхнет марблы с себя. \n" +
			"If true, then board will shake off marbles.")]
		public bool ShakeBoardBeforeFinishCascade { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, будет ли удар луча генерировать награду. \n" +
			"If true, then beam's hit will generate a reward.")]
		public bool IsExtraTurnHitGeneratesReward { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, то для засыпания доски марблами используются перечисленные в CascadeAllowedItems фишки. \n" +
			"If true, then board will be filled by items listed in CascadeAllowedItems.")]
		public bool UseCustomAllowedItems { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, засыпание доски не должно образовывать авто-матчи. \n" +
			"If true, then prevents auto-matches during board fills.")]
		public bool PreventMatchesDuringFinalCascade { get; [System.Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineTooltip("Если true, уничтожает механики препятствующие осыпанию. \n" +
			"If true, then destroys blockers")]
		public bool DestroyRemainingBlockers { get; [System.Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Another order-sensitive list that starts empty. It is kept apart from
		/// FinalCascadeBonuses: that list orders spawning, while this one orders destruction.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Порядок бонусов, в котором они будут уничтожаться при окончании" +
			" каскада для простого взрывания.\nThe order of bonuses in which they will be destroyed" +
			" at the end of the cascade for a simple explosion.")]
		public List<ItemKind> SemiSmartFiringBonusesOrder { get; [System.Obsolete("Yuzu Only")] set; } = new List<ItemKind>();

		/// <summary>
		/// Builds a compact string listing the allowed marbles by their one-based marble number, in
		/// list order, and skips every non-marble kind. An empty list, or one with no marbles,
		/// yields an empty string.
		/// </summary>
		public string GetSmartFinalCascadeAllowedItemsAsString()
		{
			// The list count is only a capacity hint; the final length depends on how many digits
			// each appended number has.
			var str = new StringBuilder(FinalCascadeAllowedItems.Count);
			foreach (var item in FinalCascadeAllowedItems) {
				if (item.IsMarble()) {
					// This is the offset from ItemMarble1 plus one, so ItemMarble1 appends 1 and a
					// kind whose enum value is two above it appends 3. Numbers go back to back
					// with no separator, so kinds at offsets 0 and 2 give "13".
					str.Append((int)item - (int)ItemKind.ItemMarble1 + 1);
				}
			}
			return str.ToString();
		}
	}
}
