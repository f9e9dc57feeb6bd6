using Android.Runtime;
using System;

namespace Com.Telmeria.Xamarin.Campaigns.Models {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.telmeria.xamarin.campaigns.models']/interface[@name='TelmeriaInboxMessage']"
	[Register ("com/telmeria/xamarin/campaigns/models/TelmeriaInboxMessage", "", "Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker")]
	public partial interface ITelmeriaInboxMessage : IJavaObject, IDisposable, Java.Interop.IJavaPeerable {

		/// <summary>
		/// Colours and image references come back as plain Java strings, with no conversion to a
		/// colour or image type here.
		/// </summary>
		string BackgroundColor {
			[Register ("getBackgroundColor", "()Ljava/lang/String;", "GetGetBackgroundColorHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string Body {
			[Register ("getBody", "()Ljava/lang/String;", "GetGetBodyHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string BodyColor {
			[Register ("getBodyColor", "()Ljava/lang/String;", "GetGetBodyColorHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// Java int getter, ()I, read as a 32-bit value.
		/// </summary>
		int CountOfActions {
			[Register ("getCountOfActions", "()I", "GetGetCountOfActionsHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string CoverImage {
			[Register ("getCoverImage", "()Ljava/lang/String;", "GetGetCoverImageHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// Java long getter, ()J, so the value is 64-bit and can exceed the int range.
		/// </summary>
		long CreatedAt {
			[Register ("getCreatedAt", "()J", "GetGetCreatedAtHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// A primitive long cannot be null. Presence is exposed through the separate
		/// hasExpiryTimeStamp getter instead.
		/// </summary>
		long ExpiryTimeStamp {
			[Register ("getExpiryTimeStamp", "()J", "GetGetExpiryTimeStampHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// The Java method name starts with has rather than get, yet it still binds as a property
		/// getter.
		/// </summary>
		bool HasExpiryTimeStamp {
			[Register ("hasExpiryTimeStamp", "()Z", "GetHasExpiryTimeStampHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string IconImage {
			[Register ("getIconImage", "()Ljava/lang/String;", "GetGetIconImageHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string Identifier {
			[Register ("getIdentifier", "()Ljava/lang/String;", "GetGetIdentifierHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// Both status getters return primitive Java booleans, ()Z, so they never yield null.
		/// </summary>
		bool ReadStatus {
			[Register ("getReadStatus", "()Z", "GetGetReadStatusHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		bool SeenStatus {
			[Register ("getSeenStatus", "()Z", "GetGetSeenStatusHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string Title {
			[Register ("getTitle", "()Ljava/lang/String;", "GetGetTitleHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		string TitleColor {
			[Register ("getTitleColor", "()Ljava/lang/String;", "GetGetTitleColorHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")] get;
		}

		/// <summary>
		/// The only member with no return value. Per (ILandroid/app/Activity;)V, it takes a Java
		/// int and an android.app.Activity.
		/// </summary>
		[Register ("executeAction", "(ILandroid/app/Activity;)V", "GetExecuteAction_ILandroid_app_Activity_Handler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		void ExecuteAction (int p0, global::Android.App.Activity p1);

		/// <summary>
		/// This method and the three after it each take one Java int, (I), and return per their
		/// signatures: String, String, int and boolean.
		/// </summary>
		[Register ("getActionData", "(I)Ljava/lang/String;", "GetGetActionData_IHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		string GetActionData (int p0);

		[Register ("getActionTitle", "(I)Ljava/lang/String;", "GetGetActionTitle_IHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		string GetActionTitle (int p0);

		[Register ("getActionTitleColor", "(I)Ljava/lang/String;", "GetGetActionTitleColor_IHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		string GetActionTitleColor (int p0);

		/// <summary>
		/// Returns a plain int, (I)I, not an enum wrapper.
		/// </summary>
		[Register ("getActionType", "(I)I", "GetGetActionType_IHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		int GetActionType (int p0);

		[Register ("isActionGoalCompletion", "(I)Z", "GetIsActionGoalCompletion_IHandler:Com.Telmeria.Xamarin.Campaigns.Models.ITelmeriaInboxMessageInvoker, SeldaNo")]
		bool IsActionGoalCompletion (int p0);
	}
}
