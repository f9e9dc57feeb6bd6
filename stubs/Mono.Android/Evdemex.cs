// Stand-in for the Evdemex SDK's Java side (com.evdemex.sdk.BelviTor and BelviTorBase), which 047's binding calls through the Java runtime: it starts and stops, keeps the user it was started for, and its tracking calls go nowhere.
using System;
using Android.Runtime;

namespace Java.Interop.StandIns
{
	/// <summary>
	/// The SDK's one instance for the process, as its Java side keeps one. Only the members the
	/// analytics consumer (018's EvdemexConsumer) calls are stood for; every other member of the
	/// SDK's classes answers empty, as the device stand-in answers any Java class.
	/// </summary>
	public sealed class EvdemexSdk : IJavaClassStandIn
	{
		public static EvdemexSdk Instance { get; } = new EvdemexSdk ();

		// The id the SDK makes for its own user, for a start without one.
		readonly string ownUserId = Guid.NewGuid ().ToString ();
		bool isStarted;
		string userId;

		/// <summary>The tracking calls (event, sessionStart, sessionEnd, purchase, currencyGiven, userUpdate) taken while started; they go nowhere.</summary>
		public int TrackingCalls { get; private set; }

		/// <summary>The name of the last event taken while started.</summary>
		public string LastEventName { get; private set; }

		static unsafe string StringArgument (JniArgumentValue* parameters, int index) =>
			JNIEnv.GetString (parameters [index].ReferenceValue, JniHandleOwnership.DoNotTransfer);

		unsafe void IJavaClassStandIn.InvokeVoid (string encodedMember, JniArgumentValue* parameters)
		{
			switch (encodedMember) {
			case "start.(Landroid/app/Activity;)V":
				(isStarted, userId) = (true, ownUserId);
				break;
			case "start.(Landroid/app/Activity;Ljava/lang/String;)V":
				(isStarted, userId) = (true, StringArgument (parameters, 1));
				break;
			case "stopTracking.()V":
				isStarted = false;
				break;
			case "shutdown.()V":
				(isStarted, userId) = (false, null);
				break;
			case "event.(Ljava/lang/String;)V":
			case "event.(Ljava/lang/String;Ljava/util/Map;)V":
				if (Track ())
					LastEventName = StringArgument (parameters, 0);
				break;
			case "sessionStart.()V":
			case "sessionEnd.()V":
			case "purchase.(Ljava/lang/String;Ljava/lang/String;II)V":
			case "currencyGiven.(Ljava/lang/String;D)V":
			case "userUpdate.(Ljava/util/Map;)V":
			case "userUpdate.(Ljava/lang/String;Ljava/util/Date;)V":
				Track ();
				break;
			}
			// sendQueuedEvents has nothing to send: each tracking call went nowhere when it was made.
		}

		unsafe bool IJavaClassStandIn.InvokeBoolean (string encodedMember, JniArgumentValue* parameters) =>
			encodedMember == "isStarted.()Z" && isStarted;

		unsafe JniObjectReference IJavaClassStandIn.InvokeObject (string encodedMember, JniArgumentValue* parameters)
		{
			switch (encodedMember) {
			case "createInstance.(Landroid/app/Application;ILjava/lang/String;)Lcom/evdemex/sdk/IEvdemex;":
			case "createInstance.(Landroid/app/Application;ILjava/lang/String;Lcom/evdemex/sdk/config/EvdemexConfig;)Lcom/evdemex/sdk/IEvdemex;":
				// A new instance, not started until start; no Java object stands behind it for the
				// binding to wrap, so the reference handed back is null.
				(isStarted, userId) = (false, null);
				return default (JniObjectReference);
			case "getUserId.()Ljava/lang/String;":
				return new JniObjectReference (JNIEnv.NewString (userId));
			default:
				return default (JniObjectReference);
			}
		}

		bool Track ()
		{
			if (isStarted)
				TrackingCalls++;
			return isStarted;
		}
	}
}
