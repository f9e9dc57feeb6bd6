using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime; 
using System; 
using Yuzu; 
using Cyvinix.Core1.Common.Utils; 

namespace CyvaNex.Common.RateUs
{
	#if ALRAVIO_EDITOR
	[TangerineRegisterComponent]
	[TangerineMenuPath ( "RateUs/" )]
	[TangerineTooltip ( "Для логирования оценки пользователя. Бывает 3 вида оценки:\n" +
		"При нажатие на PositiveOnClickWidgetReference - позитиваная оценка\n" +
		"При нажатие на NegativeOnClickWidgetReference - негативная оценка\n" +
		"При нажатие на NeutralOnClickWidgetReference - нетральная оценка\n" +

		"To log the user's rating. There are 3 types of evaluation:\n" +
		"When clicking on PositiveOnClickWidgetReference - positive evaluation\n" +
		"When clicking on NegativeOnClickWidgetReference - negative evaluation\n" +
		"When clicking on NeutralOnClickWidgetReference - neutral evaluation"
	)]
	#endif
	public class RateUsAnswerLoggingComponent : CitronComponent<RateUsAnswerLoggingComponent>, IPropertyLocker
	{
		private readonly LimeReferenceHelper<Widget> positiveOnClickWidgetReferenceHelper;
		private readonly LimeReferenceHelper<Widget> negativeOnClickWidgetReferenceHelper;
		private readonly LimeReferenceHelper<Widget> neutralOnClickWidgetReferenceHelper;

		private static void OnPositiveClicked ()
		{
			RateUsManager.Instance.LogEvaluationAnswer ( RateUsManager.AnswerType.Positive );
		}

		private static void OnNegativeClicked ()
		{
			RateUsManager.Instance.LogEvaluationAnswer ( RateUsManager.AnswerType.Negative );
		}

		private static void OnNeutralClicked ()
		{
			RateUsManager.Instance.LogEvaluationAnswer ( RateUsManager.AnswerType.Neutral );
		}

		#if ALRAVIO_EDITOR
		[TangerineTooltip ( "Lime-ссылка на виджет, при клике на который будет залогирована позитивная оценка приложения\n" +
			"Lime-link to the widget, when clicked, it will guarantee a positive assessment of the application"
		)]
		#endif
		[YuzuMember]
		[Obsolete ( "Yuzu Only" )]
		public LimeReferenceHelper<Widget> PositiveOnClickWidgetReference
		{
			get => positiveOnClickWidgetReferenceHelper;
			set => positiveOnClickWidgetReferenceHelper.SyncSetWith ( value );
		}


		#if ALRAVIO_EDITOR
		[TangerineTooltip ( "Lime-ссылка на виджет, при клике на который будет залогирована негативная оценка приложения\n" +
			"Lime-link to the widget, when clicked, it will guarantee a negative assessment of the application"
		)]
		#endif
		[YuzuMember]
		[Obsolete ( "Yuzu Only" )]
		public LimeReferenceHelper<Widget> NegativeOnClickWidgetReference
		{
			get => negativeOnClickWidgetReferenceHelper;
			set => negativeOnClickWidgetReferenceHelper.SyncSetWith ( value );
		}



		#if ALRAVIO_EDITOR
		[TangerineTooltip ( "Lime-ссылка на виджет, при клике на который будет залогирована нейтральная оценка приложения\n" +
			"Lime-link to the widget, when clicked, it will guarantee a neutral assessment of the application"
		)]
		#endif
		[YuzuMember]
		[Obsolete ( "Yuzu Only" )]
		public LimeReferenceHelper<Widget> NeutralOnClickWidgetReference
		{
			get => neutralOnClickWidgetReferenceHelper;
			set => neutralOnClickWidgetReferenceHelper.SyncSetWith ( value );
		}
		


		public RateUsAnswerLoggingComponent()
		{
			positiveOnClickWidgetReferenceHelper = new LimeReferenceHelper<Widget> ( this, string.Empty );
			negativeOnClickWidgetReferenceHelper = new LimeReferenceHelper<Widget> ( this, string.Empty );
			neutralOnClickWidgetReferenceHelper = new LimeReferenceHelper<Widget> ( this, string.Empty );

			CtorPartial ();
		}



		bool IPropertyLocker.IsPropertyLocked ( string propertyName, bool isExternal )
		{
			return isExternal && propertyName switch
			{
				nameof ( PositiveOnClickWidgetReference ) => true,
				nameof ( NegativeOnClickWidgetReference ) => true,
				nameof ( NeutralOnClickWidgetReference ) => true,

				_ => false
			};
		}

		private void CtorPartial ()
		{
			positiveOnClickWidgetReferenceHelper.Resetup ( widget =>
			{
				widget.Clicked += OnPositiveClicked;
			}, widget =>
			{
				widget.Clicked -= OnPositiveClicked;
			}
			);

			negativeOnClickWidgetReferenceHelper.Resetup ( widget =>
			{
				widget.Clicked += OnNegativeClicked;
			}, widget =>
			{
				widget.Clicked -= OnNegativeClicked;
			}
			);

			neutralOnClickWidgetReferenceHelper.Resetup ( widget =>
			{
				widget.Clicked += OnNeutralClicked;
			}, widget =>
			{
				widget.Clicked -= OnNeutralClicked;
			}
			);
		}
	}
}
