#pragma warning disable 1591

namespace DalnoLia.Droid {
	
	
	/// <summary>
	///  Applications should never make use of this class. 
	///  </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Drawable {
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			// aapt resource value: 0x7F080000
			public const int logo = 2131230720;
			
			// aapt resource value: 0x7F080001
			public const int logoanim = 2131230721;
			
			private Drawable() {
			}
		}
		
		public partial class Layout {
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			// aapt resource value: 0x7F0C0000
			public const int Tabbar = 2131492864;
			
			// aapt resource value: 0x7F0C0001
			public const int Toolbar = 2131492865;
			
			private Layout() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7F100000
			public const int MainTheme = 2131755008;
		}
	}
	
}
#pragma warning restore 1591
