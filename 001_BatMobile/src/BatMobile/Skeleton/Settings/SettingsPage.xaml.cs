/*
 * Defines a compiled-XAML page that hands its view model to the skeleton base, loads its markup,
 * and reports constant values for page tracking.
 */
namespace BatMobile.Skeleton.Settings {
    using global::Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BatMobile.Skeleton.Framework.PageSkeleton, BatMobile.SDK.Utils.Tracking.ITrackablePage {
        
        
        /// <summary>
        /// Every instance returns the same fixed label.
        /// </summary>
        public string FriendlyName {
            get => "Settings";
        }
        
        
        public bool TrackOnce {
            get => false;
        }

		
		public SettingsPage(BatMobile.Skeleton.Framework.IPageSkeletonViewModel vm) : base(vm, false, false)
		{
			// Runs only after the base constructor has taken the view model, so the markup loads
			// after base setup.
			InitializeComponent();
		}
    }
}
