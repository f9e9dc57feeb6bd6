using Android.Runtime;
using System;

namespace Com.Evdemex.Sdk.Device {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.evdemex.sdk.device']/interface[@name='ITelephonyManager']"
	[Register ("com/evdemex/sdk/device/ITelephonyManager", "", "Com.Evdemex.Sdk.Device.ITelephonyManagerInvoker")]
	public interface ITelephonyManager : global::Android.Runtime.IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/interface[@name='ITelephonyManager']/method[@name='getSimCountryIso' and count(parameter)=0]"
		string? SimCountryIso {
			// The JNI name and signature here must match the Java getter exactly, and the handler
			// named after the colon must exist on the invoker in the BelviTor assembly, or the
			// lookup fails at runtime. The value is nullable because the Java method may return
			// null.
			[Register ("getSimCountryIso", "()Ljava/lang/String;", "GetGetSimCountryIsoHandler:Com.Evdemex.Sdk.Device.ITelephonyManagerInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/interface[@name='ITelephonyManager']/method[@name='getSimOperator' and count(parameter)=0]"
		string? SimOperator {
			// This getter is bound by its name and "()Ljava/lang/String;" signature. Renaming the
			// C# property is harmless, but changing either string breaks the Java binding.
			[Register ("getSimOperator", "()Ljava/lang/String;", "GetGetSimOperatorHandler:Com.Evdemex.Sdk.Device.ITelephonyManagerInvoker, BelviTor")]
			get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.evdemex.sdk.device']/interface[@name='ITelephonyManager']/method[@name='getSimOperatorName' and count(parameter)=0]"
		string? SimOperatorName {
			// Like the other SIM getters, this may yield null, so callers should check it before
			// use.
			[Register ("getSimOperatorName", "()Ljava/lang/String;", "GetGetSimOperatorNameHandler:Com.Evdemex.Sdk.Device.ITelephonyManagerInvoker, BelviTor")]
			get;
		}


	}
}
