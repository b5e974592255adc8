/*
 * Gives the plan information page a parameterless constructor that passes null to its skeleton
 * base, then loads its XAML layout.
 */
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton.Framework;
using PCLStorage;
using SolbeRia.PCL.SDK.Observable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan.PlanInformation
{
	public partial class PlanInformationPage : PageSkeleton, ITrackablePage
	{
	    public PlanInformationPage() : base(null)
		{
		    // The controls declared in the page's XAML only exist once this runs.
		    InitializeComponent();
	    }

    }
}
