/*
 * Keeps a text acceptor filled with random text while its owner is in the game. Each entry pairs a
 * text with availability conditions. The entries come in groups, and later groups are checked
 * first. FillState, StartState and CleanState are passed to a FillStateHelper as callbacks, and
 * OnInGameOwnerChanged starts or stops that helper. Only the Always policy subscribes entries to
 * their conditions, so a condition change can request a refill. The chosen text is kept in
 * currentPath, and under OncePerLife that value blocks any later reassignment.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components {
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Providers/")]
	[TangerineTooltip(
		"Находит TextAcceptor и присваивает в него случайный текст в зависимости от условий." +
		"\nПриоритет выбора идет снизу в верх между списками." +
		"\n" +
		"\nFinds a TextAcceptor and assigns random text to it depending on the conditions." +
		"\nThe selection priority goes from bottom to top between lists."
	)]
	public class RandomTextToTextAcceptorComponent : CitronComponent<RandomTextToTextAcceptorComponent> {
		public enum AcceptanceType {
			Always,
			OncePerAppearance,
			OncePerLife
		}

		[TangerineToStringUsingMethod("GetIdForTangerine")]
		public class ConditionsText {
			[YuzuMember][TangerineStaticProperty][TangerineTooltip("Условия, при которых текст становится доступным.\n\nConditions under which text becomes available.")]
			public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; } = new AvailabilityConditions();

			[YuzuMember][TangerineTooltip("Текст который нужно присвоить.\n\nThe text to be assigned.")]
			public string Text { get; [Obsolete("Yuzu Only")] set; } = "";
			
			/// <summary>
			/// Set by StartState and cleared by CleanState. While it is null, FillState evaluates
			/// the conditions with CheckImmediately instead.
			/// </summary>
			internal IConditionsSubscription Subscription;
			
			[Obsolete("Tangerine Only")]
			static public string GetIdForTangerine(ConditionsText source) {
				if (Toolbox.IsNullOrWhiteSpace(source.Text)) {
					return "";
				}
				// Returns the part after the last slash or backslash. For example, "ui/greet"
				// gives "greet". The whole text is kept when the separator comes first ("/x") or
				// last ("a/").
				var index = source.Text.LastIndexOfAny(@"\/".ToCharArray());
				if (index <= 0 || index == source.Text.Length - 1) {
					return source.Text;
				}
				return source.Text.Substring(index + 1);
			}
		}

		private FillStateHelper fillStateHelper;
		/// <summary>
		/// Stays null until FillState assigns a text. No code in this class sets it back to null,
		/// so under OncePerLife the first assignment is final.
		/// </summary>
		private string currentPath = null;
		/// <summary>
		/// A scratch list reused by every FillState call. It is cleared before each scan.
		/// </summary>
		private readonly List<string> paths = new List<string>();
		[YuzuMember][Obsolete("Yuzu Only")][TangerineTooltip("Ссылка на виджет, у которого есть ITextAcceptor.\n\nA link to a widget that has an ITextAcceptor.")] public LimeReferenceHelper<ITextAcceptor> TextAcceptorReference {
			get { return textAcceptorReferenceHelper; } set { textAcceptorReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember][TangerineTooltip("Группы текстов, из которых будет кидаться раном.\nЧем ниже список, тем выше у него приоритет для рандома.\n\nGroups of texts from which the wound will be thrown.\nThe lower the list, the higher its priority for randomness.")]
		public List<List<ConditionsText>> RandomTextGroups { get; [Obsolete("Yuzu Only")] set; } = new List<List<ConditionsText>>();

		[YuzuMember][TangerineTooltip("Если значение true, то текст присваивается только один раз.\n\nIf true, then the text is assigned only once.")] 
		public AcceptanceType AcceptancePolicy { get; [Obsolete("Yuzu Only")] set; } = AcceptanceType.OncePerLife;

		readonly LimeReferenceHelper<ITextAcceptor> textAcceptorReferenceHelper;
		
		public RandomTextToTextAcceptorComponent() {
			textAcceptorReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(
				this, "TextAcceptor",
				ReferenceTargetPathTypeEnum.Descendants, false, false);
			CtorPartial();
		}

		private void CtorPartial() {
			fillStateHelper = new FillStateHelper(false,
				true, false,
				onFillState: FillState, onStartState: StartState, onCleanState: CleanState);

			// Hands the reference helper the same ModelChangedForSubscription callback that
			// condition subscriptions use.
			textAcceptorReferenceHelper.Resetup(null,
				null, fillStateHelper.ModelChangedForSubscription);
		}

		override protected void OnInGameOwnerChanged() {
			base.OnInGameOwnerChanged();
			var owner = Owner;
			// The helper is started only when the owner exists and is in the game. In every other
			// case it is stopped.
			if (owner != null && owner.IsInGame()) {
				fillStateHelper.Start();
			} else {
				fillStateHelper.Stop();
			}
		}
		
		void FillState(bool animated) {
			if (RandomTextGroups.Count < 1) {
				return;
			}
			// Если текст уже показывался и нужно показывать 1 раз, то больше не присваиваем.
			if (currentPath != null && AcceptancePolicy == AcceptanceType.OncePerLife) {
				return;
			}
			paths.Clear();
			// Scans from the last group to the first and stops at the first group with any
			// available entry. For example, with groups [A, B] and [C], an available C is always
			// chosen. A or B is considered only when C is unavailable.
			for (var i = RandomTextGroups.Count - 1; i >= 0; i--) {
				var currentTextGroup = RandomTextGroups[i];
				foreach (var textGroup in currentTextGroup) {
					// Entries without conditions are skipped, so they are never chosen.
					if (textGroup.AvailabilityConditions == null) {
						continue;
					}
					// A live subscription is checked if one exists. Otherwise the conditions are
					// evaluated directly.
					if (textGroup.Subscription?.Check() == true || (textGroup.Subscription == null && textGroup.AvailabilityConditions.CheckImmediately())) {
						paths.Add(textGroup.Text);
					}
				}
				if (paths.Count > 0) {
					break;
				}
			}
			if (paths.Count > 0) {
				// One collected entry is picked at random, and its text goes to every referenced
				// acceptor.
				currentPath = paths[Mathf.RandomInt(0, paths.Count - 1)];
				foreach (var textAcceptor in textAcceptorReferenceHelper.EnumerateReferencedInstances()) {
					textAcceptor.Text = currentPath;
				}
			}
		}

		void StartState() {
			if (RandomTextGroups.Count < 1) {
				return;
			}
			for (var i = RandomTextGroups.Count - 1; i >= 0; i--) {
				var currentTextGroup = RandomTextGroups[i];
				if (currentTextGroup != null) {
					// The OncePerAppearance and OncePerLife policies skip subscribing. Under them,
					// FillState relies only on CheckImmediately.
					if (AcceptancePolicy != AcceptanceType.OncePerAppearance && AcceptancePolicy != AcceptanceType.OncePerLife) {
						foreach (var textGroup in currentTextGroup) {
							textGroup.AvailabilityConditions?.Subscribe(out textGroup.Subscription, () => {
								fillStateHelper.ModelChangedForSubscription();
							});
						}
					}
				}
			}
		}

		void CleanState() {
			if (RandomTextGroups.Count < 1) {
				return;
			}
			foreach (var textGroup in RandomTextGroups) {
				if (textGroup != null) {
					foreach (var condition in textGroup) {
						// Each subscription is cancelled and then nulled, so FillState falls back
						// to a direct condition check.
						condition.Subscription?.Unsubscribe();
						condition.Subscription = null;
					}
				}
			}
		}
	}
}
