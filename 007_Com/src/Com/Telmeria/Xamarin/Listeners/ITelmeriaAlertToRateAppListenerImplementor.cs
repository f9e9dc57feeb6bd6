/*
 * Adapts a managed EventHandler to the Java listener interface. This Java object's OnAction raises
 * Handler with the sender given at construction, wrapping the int argument in
 * TelmeriaAlertToRateAppEventArgs.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Telmeria.Xamarin.Listeners {
	public class TelmeriaAlertToRateAppEventArgs : global::System.EventArgs {
		public TelmeriaAlertToRateAppEventArgs (int p0)
		{
			this.p0 = p0;
		}
		int p0;
		public int P0 {
			get { return p0; }
		}
	}


	[Register ("mono/com/telmeria/xamarin/listeners/TelmeriaAlertToRateAppListenerImplementor")]
	internal sealed class ITelmeriaAlertToRateAppListenerImplementor : global::Java.Lang.Object, global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListener {

		/// <summary>
		/// Passed unchanged as the first argument of each raised event.
		/// </summary>
		object sender;

		public ITelmeriaAlertToRateAppListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/telmeria/xamarin/listeners/TelmeriaAlertToRateAppListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		public global::System.EventHandler<global::Com.Telmeria.Xamarin.Listeners.TelmeriaAlertToRateAppEventArgs> Handler;
		public void OnAction (int p0)
		{
			// Copying Handler to a local first means a handler removed between the check and the
			// call cannot cause a NullReferenceException.
			var __h = Handler;
			if (__h != null)
				__h (sender, new global::Com.Telmeria.Xamarin.Listeners.TelmeriaAlertToRateAppEventArgs (
					p0));
		}

		/// <summary>
		/// True when no handler is attached to this implementor.
		/// </summary>
		internal static bool __IsEmpty (global::Com.Telmeria.Xamarin.Listeners.ITelmeriaAlertToRateAppListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}
