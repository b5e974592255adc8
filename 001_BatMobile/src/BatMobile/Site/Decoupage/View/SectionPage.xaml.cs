/*
 * Builds a section page on the shared page skeleton that identifies itself to tracking as
 * "Section", and in demo sessions adds a contact toolbar button.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Decoupage.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionPage : PageSkeleton, ITrackablePage
    {
	    public string FriendlyName { get { return "Section"; } }
	    public bool TrackOnce { get { return true; } }

	    public SectionPage(IPageSkeletonViewModel vm) : base (vm, false, true)
	    {
		    if (Session.IsDemoSession)
		    {
			    // Inserting at index 0 places the contact button ahead of any primary toolbar
			    // items already present.
			    ToolBarItemsPrimary.Insert(0,
				    new SkeletonToolBarItem('\uF059'.ToString(), Wording.Skeleton.contact, new Command(async () => await DisplayContactPopup()),
					    SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Solid));
		    }
		    
			InitializeComponent();
	    }
    }
}
