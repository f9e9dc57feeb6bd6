/*
 * Managed support API that passes each call on to the Java-bound TelmeriaSupport method of the
 * same name. ToApiConfig rebuilds a managed SeldaNoConfig as a platform config through its
 * builder. It copies plain values, sends dictionaries as JSON and converts each custom contact-us
 * flow with its own ToApiFlow; a conversation flow calls back into ToApiConfig for its nested
 * config. SetDelegate wraps a managed ISupportDelegate in SupportDelegateBridge, a Java object the
 * platform calls. The bridge forwards each callback and casts its integer codes to the managed
 * enums.
 */
using System.Collections.Generic;
using Android.App;
using Com.Telmeria.Xamarin.Flows;
using Newtonsoft.Json;

namespace SeldaNo
{
	/// <summary>
	/// Callbacks of a support session; set with TelmeriaSupport.SetDelegate.
	/// </summary>
	public interface ISupportDelegate
	{
		void SessionBegan();
		void SessionEnded();
		void NewConversationStarted(string newConversationMessage);
		void UserRepliedToConversation(string reply);
		void UserCompletedCustomerSatisfactionSurvey(int rating, string feedback);
		/// <summary>
		/// The bool returned here reaches the platform unchanged through the bridge.
		/// </summary>
		bool HandleTapOnAttachmentFile(string path);
		void DidReceiveNotification(int newMessagesCount);
		void ConversationEnded();
		void DidCheckIfConversationActive(bool isActive);
		void DidReceiveUnreadMessagesCount(int count);
		/// <summary>
		/// user is rebuilt from the platform's user object and is null when that object is null.
		/// </summary>
		void AuthenticationFailed(TelmeriaUser user, AuthenticationFailureReason reason);
		void UserDidClickOnActionWithTypeAndData(TelmeriaActionType actionType, string data);
	}

	/// <summary>
	/// Static facade over the Java-bound support screens. A UI parent must be an Android Activity
	/// or null; any other type throws InvalidCastException at the cast.
	/// </summary>
	public class TelmeriaSupport
	{
		public static void ShowFAQs(object uiParent, SeldaNoConfig config)
		{
			// The cast runs before the platform call, so a non-Activity parent throws before
			// anything is shown.
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.ShowFAQs((Activity)uiParent, ToApiConfig(config));
		}

		public static void ShowConversation(object uiParent, SeldaNoConfig config)
		{
			// A null config is passed on as a null platform config.
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.ShowConversation((Activity)uiParent, ToApiConfig(config));
		}

		public static void RequestUnreadMessagesCount(bool shouldFetchFromServer)
		{
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.RequestUnreadMessagesCount(shouldFetchFromServer);
		}

		public static void LeaveBreadCrumb(string breadCrumb)
		{
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.LeaveBreadCrumb(breadCrumb);
		}

		public static void ClearBreadCrumbs()
		{
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.ClearBreadCrumbs();
		}

		public static void SetDelegate(ISupportDelegate supportDelegate)
		{
			// null clears the platform delegate instead of wrapping it. Each call makes a new
			// bridge object.
			Com.Telmeria.Xamarin.Support.TelmeriaSupport.SetDelegate(supportDelegate == null ? null : new SupportDelegateBridge(supportDelegate));
		}

		/// <summary>
		/// Copies a config into a new platform config. The platform setters return the same
		/// builder, so their results are not used. Dictionaries travel as JSON; the FAQ tag filter
		/// has no platform constructor here and is not copied.
		/// </summary>
		internal static Com.Telmeria.Xamarin.Support.SeldaNoConfig ToApiConfig(SeldaNoConfig config)
		{
			// Lets the show methods and nested conversation flows pass a null config straight
			// through.
			if (config == null)
			{
				return null;
			}

			var builder = new Com.Telmeria.Xamarin.Support.SeldaNoConfig.Builder();
			// The managed enum is mapped by name, not by number, through ToApiEnableContactUs.
			builder.SetEnableContactUs(ToApiEnableContactUs(config.GetEnableContactUs()));
			builder.SetGotoConversationAfterContactUs(config.GetGotoConversationAfterContactUs());
			builder.SetRequireEmail(config.GetRequireEmail());
			builder.SetHideNameAndEmail(config.GetHideNameAndEmail());
			builder.SetConversationPrefillText(config.GetConversationPrefillText());
			builder.SetEnableFullPrivacy(config.GetEnableFullPrivacy());
			builder.SetShowSearchOnNewConversation(config.GetShowSearchOnNewConversation());
			builder.SetShowConversationResolutionQuestion(config.GetShowConversationResolutionQuestion());
			builder.SetShowConversationInfoScreen(config.GetShowConversationInfoScreen());
			builder.SetEnableTypingIndicator(config.GetEnableTypingIndicator());
			builder.SetToolbarId(config.GetToolbarId());
			// JsonConvert writes a null dictionary as the JSON text null, so the platform always
			// receives a string.
			builder.SetCustomIssueFieldsJson(JsonConvert.SerializeObject(config.GetCustomIssueFields()));
			builder.SetExtrasJson(JsonConvert.SerializeObject(config.GetExtraConfig()));

			// Custom metadata is set only when present. The metadata map goes as JSON, and the
			// tags are passed as they are.
			TelmeriaSupportMetadata metadata = config.GetCustomMetaData();
			if (metadata != null)
			{
				builder.SetCustomMetadata(new Com.Telmeria.Xamarin.Support.TelmeriaSupportMetadata(
					JsonConvert.SerializeObject(metadata.GetMetadata()), metadata.GetTags()));
			}

			// A null flow list leaves the builder's default; an empty list is still set, as an
			// empty list.
			if (config.GetCustomContactUsFlows() != null)
			{
				var flows = new List<IFlow>();
				foreach (Flow flow in config.GetCustomContactUsFlows())
				{
					// A ConversationFlow converts its own config here, so nested flows rebuild
					// their configs recursively.
					flows.Add(flow.ToApiFlow());
				}
				builder.SetCustomContactUsFlows(flows);
			}

			return builder.Build();
		}

		static Com.Telmeria.Xamarin.Support.HsEnableContactUs ToApiEnableContactUs(HsEnableContactUs enableContactUs)
		{
			// The default arm covers Always and any value outside the enum. For example,
			// (HsEnableContactUs)7 maps to Always.
			switch (enableContactUs)
			{
				case HsEnableContactUs.AfterViewingFaqs:
					return Com.Telmeria.Xamarin.Support.HsEnableContactUs.AfterViewingFaqs;
				case HsEnableContactUs.AfterMarkingAnswerUnhelpful:
					return Com.Telmeria.Xamarin.Support.HsEnableContactUs.AfterMarkingAnswerUnhelpful;
				case HsEnableContactUs.Never:
					return Com.Telmeria.Xamarin.Support.HsEnableContactUs.Never;
				default:
					return Com.Telmeria.Xamarin.Support.HsEnableContactUs.Always;
			}
		}

		/// <summary>
		/// Platform-side delegate that hands each callback on to the managed delegate, turning
		/// platform numbers into this library's enums.
		/// </summary>
		class SupportDelegateBridge : Java.Lang.Object, Com.Telmeria.Xamarin.Support.ITelmeriaSupportDelegate
		{
			/// <summary>
			/// The managed delegate; every platform callback is forwarded to it.
			/// </summary>
			readonly ISupportDelegate target;

			public SupportDelegateBridge(ISupportDelegate target)
			{
				this.target = target;
			}

			public void SessionBegan() => target.SessionBegan();
			public void SessionEnded() => target.SessionEnded();
			public void NewConversationStarted(string p0) => target.NewConversationStarted(p0);
			public void UserRepliedToConversation(string p0) => target.UserRepliedToConversation(p0);
			public void UserCompletedCustomerSatisfactionSurvey(int p0, string p1) => target.UserCompletedCustomerSatisfactionSurvey(p0, p1);
			public bool HandleTapOnAttachmentFile(string p0) => target.HandleTapOnAttachmentFile(p0);
			public void DidReceiveNotification(int p0) => target.DidReceiveNotification(p0);
			public void ConversationEnded() => target.ConversationEnded();
			public void DidCheckIfConversationActive(bool p0) => target.DidCheckIfConversationActive(p0);
			public void DidReceiveUnreadMessagesCount(int p0) => target.DidReceiveUnreadMessagesCount(p0);
			/// <summary>
			/// The cast is unchecked, so an action number with no named member still arrives as
			/// that number.
			/// </summary>
			public void UserDidClickOnActionWithTypeAndData(int p0, string p1) => target.UserDidClickOnActionWithTypeAndData((TelmeriaActionType)p0, p1);

			public void AuthenticationFailed(Com.Telmeria.Xamarin.WrappedTelmeriaUser p0, int p1)
			{
				// A managed user is rebuilt from the four getters, each of which is a call into
				// Java. A null platform user stays null.
				TelmeriaUser user = p0 == null ? null : new TelmeriaUser.Builder(p0.Identifier, p0.Email)
					.SetName(p0.Name)
					.SetAuthToken(p0.AuthToken)
					.Build();
				// The reason code is cast as it comes and is not checked against the named
				// members.
				target.AuthenticationFailed(user, (AuthenticationFailureReason)p1);
			}
		}
	}
}
