#pragma warning disable 1591

namespace CyvaNex.Android {
	
	
	// Aapt generated file. Do not edit!
	//  Xamarin.Android.Build.Tasks, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null
	
	public partial class Resource {
		public partial class Styleable {
			// Aapt generated file. Do not edit!
			private Styleable() {
			}
		}
		public partial class Xml {
			
			// aapt resource value: 0x7f110000
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
			public static int hs__provider_paths = 2131820544;
			
			// aapt resource value: 0x7f110001
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
			public static int image_share_filepaths = 2131820545;
			
			// aapt resource value: 0x7f110002
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
			public static int xamarin_essentials_fileprovider_file_paths = 2131820546;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
