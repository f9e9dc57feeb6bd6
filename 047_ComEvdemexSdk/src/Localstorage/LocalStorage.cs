using Android.Runtime;
using System;
using Java.Lang;
using Java.Util;

namespace Com.Evdemex.Sdk.Localstorage {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']"
	[Register ("com/evdemex/sdk/localstorage/LocalStorage", "", "Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker")]
	public interface ILocalStorage : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='addEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("addEvent", "(Ljava/lang/String;Ljava/lang/String;)J", "GetAddEvent_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		long AddEvent (string? p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='deleteNotificationsAuthenticated' and count(parameter)=0]"
		[Register ("deleteNotificationsAuthenticated", "()V", "GetDeleteNotificationsAuthenticatedHandler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void DeleteNotificationsAuthenticated ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='deleteUser' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("deleteUser", "(Ljava/lang/String;)V", "GetDeleteUser_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void DeleteUser (string? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getCacheItem' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("getCacheItem", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Object;", "GetGetCacheItem_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		global::Java.Lang.Object? GetCacheItem (string? p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getFirstNEvents' and count(parameter)=2 and parameter[1][@type='java.lang.Integer'] and parameter[2][@type='java.lang.String']]"
		[Register ("getFirstNEvents", "(Ljava/lang/Integer;Ljava/lang/String;)Ljava/util/LinkedHashMap;", "GetGetFirstNEvents_Ljava_lang_Integer_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		global::Java.Util.LinkedHashMap? GetFirstNEvents (global::Java.Lang.Integer? p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getNotificationsAuthenticated' and count(parameter)=0]"
		global::System.Collections.Generic.IList<global::Java.Lang.Integer>? NotificationsAuthenticated {
			// The Java side returns a raw java.util.List, surfaced here as IList of
			// Java.Lang.Integer. Elements are boxed Java integers, not C# int, so read each value
			// through the Integer wrapper. The list itself may be null. Its entries pair with the
			// int argument of SaveNotificationAuthenticated and
			// TruncateNotificationsAuthenticated. Changing the element type here changes only the
			// C# view, not what Java stores, and a mismatched cast fails only when an element is
			// read.
			[Register ("getNotificationsAuthenticated", "()Ljava/util/List;", "GetGetNotificationsAuthenticatedHandler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getOfflineCampaign' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("getOfflineCampaign", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		string? GetOfflineCampaign (string? p0, string? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getSecureCacheEntryForUser' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("getSecureCacheEntryForUser", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		string? GetSecureCacheEntryForUser (string? p0, string? p1, string? p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getUserByExternalUserId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getUserByExternalUserId", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;", "GetGetUserByExternalUserId_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		global::Com.Evdemex.Sdk.EvdemexUser? GetUserByExternalUserId (string? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='getUserByEvdemexUserId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getUserByEvdemexUserId", "(Ljava/lang/String;)Lcom/evdemex/sdk/EvdemexUser;", "GetGetUserByEvdemexUserId_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		global::Com.Evdemex.Sdk.EvdemexUser? GetUserByEvdemexUserId (string? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='removeEvents' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Collection']]"
		[Register ("removeEvents", "(Ljava/lang/String;Ljava/util/Collection;)V", "GetRemoveEvents_Ljava_lang_String_Ljava_util_Collection_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void RemoveEvents (string? p0, global::System.Collections.Generic.ICollection<global::Java.Lang.Long>? p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='saveNotificationAuthenticated' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='long']]"
		[Register ("saveNotificationAuthenticated", "(IJ)V", "GetSaveNotificationAuthenticated_IJHandler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void SaveNotificationAuthenticated (int p0, long p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='saveOfflineCampaign' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("saveOfflineCampaign", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSaveOfflineCampaign_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void SaveOfflineCampaign (string? p0, string? p1, string? p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='saveUser' and count(parameter)=1 and parameter[1][@type='com.evdemex.sdk.EvdemexUser']]"
		[Register ("saveUser", "(Lcom/evdemex/sdk/EvdemexUser;)V", "GetSaveUser_Lcom_belvitor_EvdemexUser_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void SaveUser (global::Com.Evdemex.Sdk.EvdemexUser? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='setCacheEntry' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("setCacheEntry", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSetCacheEntry_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void SetCacheEntry (string? p0, string? p1, string? p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='setSecureCacheEntryForUser' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
		[Register ("setSecureCacheEntryForUser", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSetSecureCacheEntryForUser_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void SetSecureCacheEntryForUser (string? p0, string? p1, string? p2, string? p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.localstorage']/interface[@name='LocalStorage']/method[@name='truncateNotificationsAuthenticated' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("truncateNotificationsAuthenticated", "(I)V", "GetTruncateNotificationsAuthenticated_IHandler:Com.Evdemex.Sdk.Localstorage.ILocalStorageInvoker, BelviTor")]
		void TruncateNotificationsAuthenticated (int p0);

	}
}
