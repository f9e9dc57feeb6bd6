/*
 * Sends a quiz-answer analytics event when one of a dialog's answer buttons is clicked. The
 * component records when its owning DialogWidget was shown, and CtorPartial hands the reference
 * helper two lambdas: one subscribes a click handler on each referenced button, the other
 * unsubscribes it. Each handler reports the answer's position, the day, the player level, the quiz
 * id and the seconds since the dialog was shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Lime;
using Robot.Layer3.Common.CutscenesSystem.Dialog;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer4.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(DialogWidget))]
	[TangerineMenuPath("Analytics/")]
	[TangerineTooltip("Компонент, отправляющий аналитическое событие об ответе на квиз.\n\n" +
		"Component that dispatches an analytic event about quiz answer.")]
	public class AnalyticsEventQuizAnswerComponent : CitronComponent<AnalyticsEventQuizAnswerComponent>
	{
		/// <summary>
		/// Set on each OnShown of the owning dialog; the click handler measures answer time from
		/// it.
		/// </summary>
		private DateTimeOffset dialogShownTime;

		/// <summary>
		/// Moves the OnShown subscription from the old owner to the new one, so only the current
		/// dialog updates the shown time. An owner that is not a DialogWidget gets no subscription.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			if (oldOwner is DialogWidget oldDialogWidget)
			{
				oldDialogWidget.OnShown -= OnDialogWidgetShown;
			}
			if (Owner is DialogWidget dialogWidget)
			{
				dialogWidget.OnShown += OnDialogWidgetShown;
			}
		}

		private void OnDialogWidgetShown()
		{
			dialogShownTime = TimeManager.Instance.Now;
		}

		#region Fields

		private string quizId;

		[YuzuMember]
		[TangerineTooltip("Уникальный идентификатор квиза\n\n" +
			"Quiz unique identificator")]
		public string QuizId
		{
			get => quizId;
			[Obsolete("Yuzu Only")]
			set => quizId = value;
		}

		private readonly LimeReferencesListHelper<Widget> quizAnswerButtonsReferencesHelper;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Список ссылок на кнопки, которые являются вариантами ответа на квиз\n\n" +
			"List of links to buttons, which are answer options for a quiz")]
		public LimeReferencesListHelper<Widget> QuizAnswerButtonsReferencesHelper
		{
			get => quizAnswerButtonsReferencesHelper;
			// Copies the incoming list into the existing readonly helper rather than replacing it,
			// so the callbacks wired in CtorPartial stay attached.
			set => quizAnswerButtonsReferencesHelper.SyncSetWith(value);
		}

		#endregion

		/// <summary>
		/// Keeps the exact delegate added to each widget, because a lambda can only be removed from
		/// Clicked with the same instance.
		/// </summary>
		private readonly Dictionary<Widget, Action> subscribedWidgetClickActions = new();

		public AnalyticsEventQuizAnswerComponent()
		{
			// Answer1 to Answer4 give four answer slots.
			quizAnswerButtonsReferencesHelper = new LimeReferencesListHelper<Widget>(this)
			{
				new LimeReferenceHelper<Widget>(this, "Answer1"),
				new LimeReferenceHelper<Widget>(this, "Answer2"),
				new LimeReferenceHelper<Widget>(this, "Answer3"),
				new LimeReferenceHelper<Widget>(this, "Answer4"),
			};
			// Must run after the helper is created, since it calls Resetup on it.
			CtorPartial();
		}

		private void CtorPartial()
		{
			quizAnswerButtonsReferencesHelper.Resetup(
				(widget, indexProvider) =>
				{
					Action clickAction = () =>
					{
						if (string.IsNullOrEmpty(quizId))
						{
							Log.Instance.Error("AnalyticsEventQuizAnswerComponent field quizId can't be empty string!");
							return;
						}
						// For example, 3.27 seconds is sent as "3.3" by the F1 format.
						var answerTime = (TimeManager.Instance.Now - dialogShownTime).TotalSeconds;
						var analyticsEvent = new CustomAnalyticsEvent("Cutscenes.Quiz.FinishQuiz", PrivacyRegulationsSeverity.Violating, new (string, object)[]
						{
							("variant_number", indexProvider() + 1),
							("day_id", QuestManager.Instance.GetDayNumber()),
							("level", RobotGame.GetPlayerLevel()),
							("quiz_id", quizId),
							("variant_time", answerTime.ToString("F1")),
						});
						AnalyticsManager.Instance.TrackEvent(analyticsEvent, SolvelixAnalytics.AnalyticsCommonTag);
					};
					// Dictionary.Add throws if the same widget is subscribed twice without being
					// removed first.
					subscribedWidgetClickActions.Add(widget, clickAction);
					widget.Clicked += clickAction;
				},
				(widget, index) =>
				{
					// The indexer throws if the widget was never subscribed.
					var clickAction = subscribedWidgetClickActions[widget];
					widget.Clicked -= clickAction;
					subscribedWidgetClickActions.Remove(widget);
				},
				null);
		}
	}
}
