#pragma warning disable 1591

namespace SolbeRia.XForms.PdfViewer.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{

		public partial class Styleable
		{
			private Styleable ()
			{
			}

		}

		public partial class Xml
		{
			
			// aapt resource value: 0x7f110000
			public static int image_share_filepaths = 2131820544;
			
			// aapt resource value: 0x7f110001
			public static int standalone_badge = 2131820545;
			
			// aapt resource value: 0x7f110002
			public static int standalone_badge_gravity_bottom_end = 2131820546;
			
			// aapt resource value: 0x7f110003
			public static int standalone_badge_gravity_bottom_start = 2131820547;
			
			// aapt resource value: 0x7f110004
			public static int standalone_badge_gravity_top_start = 2131820548;
			
			// aapt resource value: 0x7f110005
			public static int standalone_badge_offset = 2131820549;
			
			static Xml()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}
			
			private Xml ()
			{
			}
		}
	}
}
#pragma warning restore 1591
