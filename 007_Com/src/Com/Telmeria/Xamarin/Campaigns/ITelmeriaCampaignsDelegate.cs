/*
 * Declares three Java callback interfaces through which Java code reports campaign sessions,
 * unread counts and inbox events to managed code. Each interface extends IJavaObject and
 * IJavaPeerable, so an implementation is a Java peer object that Java can hold and call. Each
 * method's Register attribute carries three values: the Java method name, its JNI signature, and a
 * connector naming a static handler getter on an invoker type in the SeldaNo assembly. The Android
 * runtime uses these to route Java calls into the managed method.
 */
using System;
using Com.Telmeria.Xamarin.Campaigns;
using Com.Telmeria.Xamarin.Campaigns.Models;
using Android.Runtime;

namespace Com.Telmeria.Xamarin.Campaigns
{
    /// <summary>
    /// Maps this interface to the Java type
    /// com/telmeria/xamarin/campaigns/TelmeriaCampaignsDelegate; the third argument names the
    /// invoker type used to wrap Java instances of it.
    /// </summary>
    [Register("com/telmeria/xamarin/campaigns/TelmeriaCampaignsDelegate", "", "Com.Telmeria.Xamarin.Campaigns.ITelmeriaCampaignsDelegateInvoker")]
    public interface ITelmeriaCampaignsDelegate : IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {
        [Register("sessionBegan", "()V", "GetSessionBeganHandler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaCampaignsDelegateInvoker, SeldaNo")]
        void SessionBegan();

        [Register("sessionEnded", "()V", "GetSessionEndedHandler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaCampaignsDelegateInvoker, SeldaNo")]
        void SessionEnded();
        
        /// <summary>
        /// Signature (I)V means one Java int argument and a void return, so p0 arrives as a 32-bit
        /// int.
        /// </summary>
        [Register("didReceiveUnreadMessagesCount", "(I)V", "GetDidReceiveUnreadMessagesCount_IHandler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaCampaignsDelegateInvoker, SeldaNo")]
        void DidReceiveUnreadMessagesCount(int p0);
    }
}

namespace Com.Telmeria.Xamarin.Campaigns
{
    [Register("com/telmeria/xamarin/campaigns/TelmeriaInboxMessageDelegate", "", "Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker")]
    public interface ITelmeriaInboxMessageDelegate : IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {

        /// <summary>
        /// The L...; signature means the Java method takes a TelmeriaInboxMessage object reference,
        /// which reaches this method as an ITelmeriaInboxMessage.
        /// </summary>
        [Register("inboxMessageAdded", "(Lcom/telmeria/xamarin/campaigns/models/TelmeriaInboxMessage;)V", "GetInboxMessageAdded_Lcom_telmeria_xamarin_campaigns_models_TelmeriaInboxMessage_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void InboxMessageAdded(ITelmeriaInboxMessage p0);

        /// <summary>
        /// This and the following string callbacks share the signature (Ljava/lang/String;)V: one
        /// java.lang.String argument and no return value.
        /// </summary>
        [Register("inboxMessageDeleted", "(Ljava/lang/String;)V", "GetInboxMessageDeleted_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void InboxMessageDeleted(string p0);

        [Register("inboxMessageMarkedAsRead", "(Ljava/lang/String;)V", "GetInboxMessageMarkedAsRead_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void InboxMessageMarkedAsRead(string p0);

        [Register("inboxMessageMarkedAsSeen", "(Ljava/lang/String;)V", "GetInboxMessageMarkedAsSeen_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void InboxMessageMarkedAsSeen(string p0);

        [Register("coverImageDownloaded", "(Ljava/lang/String;)V", "GetCoverImageDownloaded_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void CoverImageDownloaded(string p0);

        [Register("iconImageDownloaded", "(Ljava/lang/String;)V", "GetIconImageDownloaded_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxMessageDelegateInvoker, SeldaNo")]
        void IconImageDownloaded(string p0);
    }
}

namespace Com.Telmeria.Xamarin.Campaigns
{
    [Register("com/telmeria/xamarin/campaigns/TelmeriaInboxNotificationDelegate", "", "Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxNotificationDelegateInvoker")]
    public interface ITelmeriaInboxNotificationDelegate : IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {

        [Register("onInboxMessagePushNotificationClicked", "(Ljava/lang/String;)V", "GetOnInboxMessagePushNotificationClicked_Ljava_lang_String_Handler:Com.Telmeria.Xamarin.Campaigns.ITelmeriaInboxNotificationDelegateInvoker, SeldaNo")]
        void OnInboxMessagePushNotificationClicked(string p0);
    }
}
