#pragma warning disable 1591

namespace Math_Keyboard.Droid {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0b0000
			public const int keyboard = 2131427328;
			
			private Layout() {
			}
		}
		
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f120000
			public const int com_android_billingclient_phenotype = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int image_share_filepaths = 2131886081;
			
			// aapt resource value: 0x7f120002
			public const int keys_layout_1 = 2131886082;
			
			// aapt resource value: 0x7f120003
			public const int keys_layout_14 = 2131886083;
			
			// aapt resource value: 0x7f120004
			public const int keys_layout_2 = 2131886084;
			
			// aapt resource value: 0x7f120005
			public const int keys_layout_25 = 2131886085;
			
			// aapt resource value: 0x7f120006
			public const int keys_layout_26 = 2131886086;
			
			// aapt resource value: 0x7f120007
			public const int keys_layout_3 = 2131886087;
			
			// aapt resource value: 0x7f120008
			public const int keys_layout_6 = 2131886088;
			
			// aapt resource value: 0x7f120009
			public const int method = 2131886089;
			
			// aapt resource value: 0x7f12000a
			public const int standalone_badge = 2131886090;
			
			// aapt resource value: 0x7f12000b
			public const int standalone_badge_gravity_bottom_end = 2131886091;
			
			// aapt resource value: 0x7f12000c
			public const int standalone_badge_gravity_bottom_start = 2131886092;
			
			// aapt resource value: 0x7f12000d
			public const int standalone_badge_gravity_top_start = 2131886093;
			
			// aapt resource value: 0x7f12000e
			public const int standalone_badge_offset = 2131886094;
			
			// aapt resource value: 0x7f12000f
			public const int xamarin_essentials_fileprovider_file_paths = 2131886095;
			
			// aapt resource value: 0x7f120010
			public const int keys_layout_greek = 2131886096;
			
			// aapt resource value: 0x7f120011
			public const int keys_layout_more1 = 2131886097;
			
			// aapt resource value: 0x7f120012
			public const int keys_layout_more2 = 2131886098;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
    }
}
#pragma warning restore 1591
