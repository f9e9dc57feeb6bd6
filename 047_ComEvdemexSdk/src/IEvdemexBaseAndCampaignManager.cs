/*
 * Declares two C# interfaces through which managed code calls into a Java SDK via the Android
 * binding runtime. IEvdemexBase covers session lifecycle, event and purchase tracking, user
 * identity, deep links, resources and message-center campaigns, while IEvdemexCampaignManager
 * exposes a smaller set of campaign and asset queries. Each getter and method carries a Register
 * attribute giving the Java member name, its JNI signature and a connector naming a handler in the
 * matching invoker class, and the runtime routes calls to Java with these strings. Both derive
 * from IJavaObject and IJavaPeerable, so an instance wraps a Java object reference. Several
 * operations return nothing and report results later through listener arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using Java.IO;
using Org.Json;
using Com.Evdemex.Sdk.Config;
using Com.Evdemex.Sdk.Messaging;

namespace Com.Evdemex.Sdk 
{
    /// <summary>
    /// Binds the Java interface through the Java.Interop runtime. The first argument is the Java
    /// type name, and the third names the invoker class that wraps Java objects implementing it.
    /// Renaming that invoker, or the "BelviTor" assembly named in every connector string below,
    /// breaks the lookup.
    /// </summary>
    [Register("com/evdemex/sdk/IEvdemexBase", "", "Com.Evdemex.Sdk.IEvdemexBaseInvoker")]
    [JavaTypeParameters(new string[] { "T", "C extends com.evdemex.sdk.config.EvdemexConfigBase" })]
    public interface IEvdemexBase : IJavaObject, IDisposable, IJavaPeerable
    {
        // Read-only in C# because only a Java getter is bound; the binding turns getApiKey into
        // this property, so there is no setter.
        string ApiKey
        {
            // The JNI signature ()Ljava/lang/String; means no arguments and a java.lang.String
            // result, which the runtime converts to a C# string.
            [Register("getApiKey", "()Ljava/lang/String;", "GetGetApiKeyHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // File resolves to Java.IO.File through the using directive, not System.IO.File; importing
        // System.IO here as well would make the name ambiguous and stop compilation. Read a path
        // through its Java members such as AbsolutePath.
        File CacheDir
        {
            [Register("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // Typed as Java.Lang.Object because the Java interface returns its config through the type
        // parameter C, which the binding erases; JavaTypeParameters records that C extends
        // EvdemexConfigBase, so callers convert the result to that type, for example with
        // JavaCast, before using config members.
        Java.Lang.Object Config
        {
            // The JNI signature names the erased bound EvdemexConfigBase as the return type, which
            // is what the Java method lookup matches even though the C# type is broader.
            [Register("getConfig", "()Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetGetConfigHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // The result is an org.json JSONObject wrapper, so fields are read through its Java
        // accessors such as GetString rather than a .NET JSON API.
        JSONObject DeviceInfo
        {
            [Register("getDeviceInfo", "()Lorg/json/JSONObject;", "GetGetDeviceInfoHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        string ExternalUserId
        {
            [Register("getExternalUserId", "()Ljava/lang/String;", "GetGetExternalUserIdHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // A Java.Util.Date, not a DateTime; its Time property gives milliseconds since the Unix
        // epoch for conversion.
        Java.Util.Date InitialisedTime
        {
            [Register("getInitialisedTime", "()Ljava/util/Date;", "GetGetInitialisedTimeHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // ()Z is JNI for a boolean result; the Java name isStarted has no get prefix, so the
        // property keeps the Is form.
        bool IsStarted
        {
            [Register("isStarted", "()Z", "GetIsStartedHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // The getter returns a String while SetLanguage takes a java.util.Locale, so the value
        // read cannot be passed straight back without building a Locale from it.
        string Language
        {
            [Register("getLanguage", "()Ljava/lang/String;", "GetGetLanguageHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // Shares the Java name getMessageCenterCampaigns with the three GetMessageCenterCampaigns
        // overloads below; the runtime tells them apart only by JNI signature, and this is the
        // overload with no arguments. The java.util.List result is surfaced as
        // IList<EvdemexBaseCampaign>.
        IList<EvdemexBaseCampaign> MessageCenterCampaigns
        {
            [Register("getMessageCenterCampaigns", "()Ljava/util/List;", "GetGetMessageCenterCampaignsHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        EvdemexResourceManager ResourceManager
        {
            [Register("getResourceManager", "()Lcom/evdemex/sdk/EvdemexResourceManager;", "GetGetResourceManagerHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        string UserId
        {
            [Register("getUserId", "()Ljava/lang/String;", "GetGetUserIdHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
            get;
        }

        // The same Java call is also declared on IEvdemexCampaignManager, where it registers
        // against that interface's invoker instead.
        [Register("buttonWasPressedByUser", "(Lcom/evdemex/sdk/messaging/EvdemexButton;)V", "GetButtonWasPressedByUser_Lcom_belvitor_messaging_EvdemexButton_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void ButtonWasPressedByUser(EvdemexButton button);

        // The signature (Ljava/lang/String;D)V takes a string and a Java double and returns void,
        // so CurrencyGiven("gold", 25.5) passes 25.5 without rounding to an integer.
        [Register("currencyGiven", "(Ljava/lang/String;D)V", "GetCurrencyGiven_Ljava_lang_String_DHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void CurrencyGiven(string currency, double amount);

        [Register("embeddedMessageButtonWasPressed", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/lang/String;)V", "GetEmbeddedMessageButtonWasPressed_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void EmbeddedMessageButtonWasPressed(EvdemexEmbeddedMessage message, string buttonName);

        [Register("embeddedMessageWasShownToUser", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;)V", "GetEmbeddedMessageWasShownToUser_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void EmbeddedMessageWasShownToUser(EvdemexEmbeddedMessage message);

        // Overloads on the one Java name event; this signature takes only the name, and the next
        // adds a payload.
        [Register("event", "(Ljava/lang/String;)V", "GetEvent_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Event(string name);

        // The IDictionary<string, string> payload is marshalled to a java.util.Map of string keys
        // and values.
        [Register("event", "(Ljava/lang/String;Ljava/util/Map;)V", "GetEvent_Ljava_lang_String_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Event(string name, IDictionary<string, string> payload);

        [Register("flushToDisk", "()V", "GetFlushToDiskHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void FlushToDisk();

        // The (I) in the signature is a 32-bit Java int, matching the C# int appId.
        [Register("getAppStoreURLForApp", "(I)Ljava/lang/String;", "GetGetAppStoreURLForApp_IHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        string GetAppStoreURLForApp(int appId);

        // Filters by orientation; with the next two overloads it completes the four
        // getMessageCenterCampaigns signatures, distinguished by argument types alone.
        [Register("getMessageCenterCampaigns", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;)Ljava/util/List;", "GetGetMessageCenterCampaigns_Lcom_belvitor_messaging_EvdemexOrientation_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        IList<EvdemexBaseCampaign> GetMessageCenterCampaigns(EvdemexOrientation orientation);

        // Takes both the orientation and a string map, in that order as the JNI signature lists
        // them.
        [Register("getMessageCenterCampaigns", "(Lcom/evdemex/sdk/messaging/EvdemexOrientation;Ljava/util/Map;)Ljava/util/List;", "GetGetMessageCenterCampaigns_Lcom_belvitor_messaging_EvdemexOrientation_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        IList<EvdemexBaseCampaign> GetMessageCenterCampaigns(EvdemexOrientation orientation, IDictionary<string, string> properties);

        [Register("getMessageCenterCampaigns", "(Ljava/util/Map;)Ljava/util/List;", "GetGetMessageCenterCampaigns_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        IList<EvdemexBaseCampaign> GetMessageCenterCampaigns(IDictionary<string, string> properties);

        // Returns a java.lang.String built from the message and the supplied property map.
        [Register("getPersonalizedEmbeddedMessageData", "(Lcom/evdemex/sdk/messaging/EvdemexEmbeddedMessage;Ljava/util/Map;)Ljava/lang/String;", "GetGetPersonalizedEmbeddedMessageData_Lcom_belvitor_messaging_EvdemexEmbeddedMessage_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        string GetPersonalizedEmbeddedMessageData(EvdemexEmbeddedMessage message, IDictionary<string, string> properties);

        // Same input shape as GetPersonalizedEmbeddedMessageData but starts from raw text instead
        // of an embedded message.
        [Register("getPersonalizedText", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/String;", "GetGetPersonalizedText_Ljava_lang_String_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        string GetPersonalizedText(string text, IDictionary<string, string> properties);

        // Returns void: the result arrives later through the listener, so callers read it in the
        // listener callbacks rather than from this call.
        [Register("getRealTimeUserProperties", "(Lcom/evdemex/sdk/EvdemexRealTimeUserPropertiesListener;)V", "GetGetRealTimeUserProperties_Lcom_belvitor_EvdemexRealTimeUserPropertiesListener_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void GetRealTimeUserProperties(IEvdemexRealTimeUserPropertiesListener listener);

        // Like GetRealTimeUserProperties, results come back only through the listener argument.
        [Register("getUserResources", "(Lcom/evdemex/sdk/EvdemexUserResourcesListener;)V", "GetGetUserResources_Lcom_belvitor_EvdemexUserResourcesListener_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void GetUserResources(IEvdemexUserResourcesListener listener);

        // A separate Java method and listener type from GetUserResources, so each listener must
        // implement its own interface.
        [Register("getUserResourcesDiff", "(Lcom/evdemex/sdk/EvdemexUserResourcesDiffListener;)V", "GetGetUserResourcesDiff_Lcom_belvitor_EvdemexUserResourcesDiffListener_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void GetUserResourcesDiff(IEvdemexUserResourcesDiffListener listener);

        // Takes an Android Bundle, passed across as android.os.Bundle with no conversion.
        [Register("handleDeeplink", "(Landroid/os/Bundle;)V", "GetHandleDeeplink_Landroid_os_Bundle_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void HandleDeeplink(Bundle bundle);

        [Register("handleDeferredDeeplink", "(Landroid/os/Bundle;)V", "GetHandleDeferredDeeplink_Landroid_os_Bundle_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void HandleDeferredDeeplink(Bundle bundle);

        // The signature (ILjava/lang/String;DLjava/lang/String;)V decodes as int quantity, String
        // productId, double productPrice, String currency; values are passed positionally, so the
        // C# parameter order must match it.
        [Register("iap", "(ILjava/lang/String;DLjava/lang/String;)V", "GetIap_ILjava_lang_String_DLjava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Iap(int quantity, string productId, double productPrice, string currency);

        // Same Java name iap with a fifth argument for rewards; the runtime picks this overload by
        // its longer signature.
        [Register("iap", "(ILjava/lang/String;DLjava/lang/String;Lcom/evdemex/sdk/EvdemexIAPRewards;)V", "GetIap_ILjava_lang_String_DLjava_lang_String_Lcom_belvitor_EvdemexIAPRewards_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Iap(int quantity, string productId, double productPrice, string currency, EvdemexIAPRewards rewards);

        // Returns void; the outcome is delivered to identityResponse.
        [Register("identify", "(Ljava/lang/String;Lcom/evdemex/sdk/EvdemexIdentityResponse;)V", "GetIdentify_Ljava_lang_String_Lcom_belvitor_EvdemexIdentityResponse_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Identify(string externalUserId, IEvdemexIdentityResponse identityResponse);

        [Register("markMessageCenterCampaignAsSeen", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V", "GetMarkMessageCenterCampaignAsSeen_Lcom_belvitor_messaging_EvdemexBaseCampaign_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void MarkMessageCenterCampaignAsSeen(EvdemexBaseCampaign campaign);

        [Register("messageWasShownToUser", "(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V", "GetMessageWasShownToUser_Lcom_belvitor_messaging_EvdemexMessageFormat_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void MessageWasShownToUser(EvdemexMessageFormat messageFormat);

        // The II ending makes both cost and quantity Java ints, unlike Iap, whose price is a
        // double.
        [Register("purchase", "(Ljava/lang/String;Ljava/lang/String;II)V", "GetPurchase_Ljava_lang_String_Ljava_lang_String_IIHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Purchase(string item, string currency, int cost, int quantity);

        [Register("refreshCampaignsAndResources", "()V", "GetRefreshCampaignsAndResourcesHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void RefreshCampaignsAndResources();

        [Register("removeMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)V", "GetRemoveMessageCenterCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void RemoveMessageCenterCampaign(EvdemexBaseCampaign campaign);

        [Register("sendQueuedEvents", "()V", "GetSendQueuedEventsHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SendQueuedEvents();

        [Register("sessionEnd", "()V", "GetSessionEndHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SessionEnd();

        [Register("sessionStart", "()V", "GetSessionStartHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SessionStart();

        // Unlike the other map arguments, this takes the non-generic IDictionary, so its keys and
        // values are not limited to strings.
        [Register("setCustomPayloadForConversationInput", "(Ljava/util/Map;)V", "GetSetCustomPayloadForConversationInput_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SetCustomPayloadForConversationInput(IDictionary payload);

        // Takes a java.util.Locale, not a .NET CultureInfo.
        [Register("setLanguage", "(Ljava/util/Locale;)V", "GetSetLanguage_Ljava_util_Locale_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SetLanguage(Java.Util.Locale language);

        // Registers a Java-side callback; the listener must be a Java-bindable implementation of
        // IEvdemexMessageListener.
        [Register("setMessageListener", "(Lcom/evdemex/sdk/messaging/EvdemexMessageListener;)V", "GetSetMessageListener_Lcom_belvitor_messaging_EvdemexMessageListener_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SetMessageListener(IEvdemexMessageListener listener);

        [Register("setResourcesListener", "(Lcom/evdemex/sdk/EvdemexResourcesListener;)V", "GetSetResourcesListener_Lcom_belvitor_EvdemexResourcesListener_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void SetResourcesListener(IEvdemexResourcesListener listener);

        // ()Z-style boolean result: the Java method reports whether it showed the campaign.
        [Register("showMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;)Z", "GetShowMessageCenterCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        bool ShowMessageCenterCampaign(EvdemexBaseCampaign campaign);

        // The same result as the one-argument overload, with a string map passed as well.
        [Register("showMessageCenterCampaign", "(Lcom/evdemex/sdk/messaging/EvdemexBaseCampaign;Ljava/util/Map;)Z", "GetShowMessageCenterCampaign_Lcom_belvitor_messaging_EvdemexBaseCampaign_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        bool ShowMessageCenterCampaign(EvdemexBaseCampaign campaign, IDictionary<string, string> properties);

        [Register("shutdown", "()V", "GetShutdownHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Shutdown();

        // Takes an Android Activity; the next overload adds a userId string under the same Java
        // name start.
        [Register("start", "(Landroid/app/Activity;)V", "GetStart_Landroid_app_Activity_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Start(Activity activity);

        [Register("start", "(Landroid/app/Activity;Ljava/lang/String;)V", "GetStart_Landroid_app_Activity_Ljava_lang_String_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void Start(Activity activity, string userId);

        [Register("stopTracking", "()V", "GetStopTrackingHandler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void StopTracking();

        // Two Java userUpdate overloads: this one sends one named Java date, the next a string map
        // of attributes.
        [Register("userUpdate", "(Ljava/lang/String;Ljava/util/Date;)V", "GetUserUpdate_Ljava_lang_String_Ljava_util_Date_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void UserUpdate(string name, Java.Util.Date date);

        [Register("userUpdate", "(Ljava/util/Map;)V", "GetUserUpdate_Ljava_util_Map_Handler:Com.Evdemex.Sdk.IEvdemexBaseInvoker, BelviTor")]
        void UserUpdate(IDictionary<string, string> attributes);
    }

    /// <summary>
    /// This is a separate Java interface with its own invoker. Its members with the same names as
    /// IEvdemexBase members still register against this invoker, so the connector strings must
    /// stay distinct.
    /// </summary>
    [Register("com/evdemex/sdk/IEvdemexCampaignManager", "", "Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker")]
    public interface IEvdemexCampaignManager : IJavaObject, IDisposable, IJavaPeerable
    {
        /// <summary>
        /// A java.util.Set of strings exposed as ICollection&lt;string&gt;, so it has no index and
        /// no defined order.
        /// </summary>
        ICollection<string> AssetsOnDisk
        {
            [Register("getAssetsOnDisk", "()Ljava/util/Set;", "GetGetAssetsOnDiskHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
            get;
        }

        /// <summary>
        /// Same Java name as IEvdemexBase.CacheDir, but bound through this interface's invoker
        /// handler.
        /// </summary>
        File CacheDir
        {
            [Register("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
            get;
        }

        /// <summary>
        /// Here the Java interface has no type parameter, so the binding returns EvdemexConfigBase
        /// directly with no cast needed.
        /// </summary>
        EvdemexConfigBase Config
        {
            [Register("getConfig", "()Lcom/evdemex/sdk/config/EvdemexConfigBase;", "GetGetConfigHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
            get;
        }

        Java.Util.Date InitialisedTime
        {
            [Register("getInitialisedTime", "()Ljava/util/Date;", "GetGetInitialisedTimeHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
            get;
        }

        /// <summary>
        /// A Java.Util.Date like InitialisedTime; compare the two through their Time values in
        /// milliseconds.
        /// </summary>
        Java.Util.Date Now
        {
            [Register("getNow", "()Ljava/util/Date;", "GetGetNowHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
            get;
        }

        [Register("buttonWasPressedByUser", "(Lcom/evdemex/sdk/messaging/EvdemexButton;)V", "GetButtonWasPressedByUser_Lcom_belvitor_messaging_EvdemexButton_Handler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
        void ButtonWasPressedByUser(EvdemexButton button);

        /// <summary>
        /// Same int argument and string result as the IEvdemexBase declaration, registered to this
        /// invoker.
        /// </summary>
        [Register("getAppStoreURLForApp", "(I)Ljava/lang/String;", "GetGetAppStoreURLForApp_IHandler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
        string GetAppStoreURLForApp(int appId);

        /// <summary>
        /// Takes an EvdemexMessageFormat from the Messaging namespace and returns void.
        /// </summary>
        [Register("messageWasShownToUser", "(Lcom/evdemex/sdk/messaging/EvdemexMessageFormat;)V", "GetMessageWasShownToUser_Lcom_belvitor_messaging_EvdemexMessageFormat_Handler:Com.Evdemex.Sdk.IEvdemexCampaignManagerInvoker, BelviTor")]
        void MessageWasShownToUser(EvdemexMessageFormat messageFormat);
    }
}
