/*
 * Backs the module selection page, built on PageSkeleton and reported to tracking under a fixed
 * friendly name. Tile width and height are stored in fields and announced through change
 * notifications, so anything bound to them picks up new sizes. Demo sessions get an extra contact
 * toolbar button, added before the XAML is loaded.
 */
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using Rg.Plugins.Popup.Extensions;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Modules
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class MultiModulesPage : PageSkeleton, ITrackablePage
    {
		public string FriendlyName => "Module selection";
        public bool TrackOnce => false;

        double _tileWidthRequest;
        double _tileHeightRequest;

        public double TileWidthRequest
        {
            get
            {
                return _tileWidthRequest;
            }
            set
            {
                _tileWidthRequest = value;
                // Raised after the field is set, so a listener reading the property sees the new
                // width.
                OnPropertyChanged();
            }
        }

        public double TileHeightRequest
        {
            get
            {
                return _tileHeightRequest;
            }
            set
            {
                _tileHeightRequest = value;
                OnPropertyChanged();
            }
        }

        public MultiModulesPage(IPageSkeletonViewModel vm)
			: base(vm, false, false)
        {
            if (ApplicationServices.Session.IsDemoSession)
            {
                // Index 0 places the contact button ahead of any existing primary toolbar items;
                // its command awaits the contact popup.
                ToolBarItemsPrimary.Insert(0,
                    new SkeletonToolBarItem("\uf059",
                                            Wording.Skeleton.contact,
                                            new Command(async () => await ApplicationServices.DisplayContactPopup()),
                                            FontAwesomeTypes.FontAwesomeRegular)
                );
            }

            InitializeComponent();
		}
	}
}
