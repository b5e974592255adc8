#pragma warning disable 1591

namespace BatMobile.Droid {
	public partial class Resource {
		public partial class Styleable
		{
			
			private Styleable () {}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f120000
			public const int file_paths = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int image_share_filepaths = 2131886081;
			
			// aapt resource value: 0x7f120002
			public const int standalone_badge = 2131886082;
			
			// aapt resource value: 0x7f120003
			public const int standalone_badge_gravity_bottom_end = 2131886083;
			
			// aapt resource value: 0x7f120004
			public const int standalone_badge_gravity_bottom_start = 2131886084;
			
			// aapt resource value: 0x7f120005
			public const int standalone_badge_gravity_top_start = 2131886085;
			
			// aapt resource value: 0x7f120006
			public const int standalone_badge_offset = 2131886086;
			
			// aapt resource value: 0x7f120007
			public const int xamarin_essentials_fileprovider_file_paths = 2131886087;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {}
		}
	}
}
#pragma warning restore 1591
