/*
 * Shows the subcontractor defect form as a tabbed page that returns to the first tab whenever the
 * view model reports a new edited reserve, and logs a page view, named after the current tab, on
 * each tab change.
 */
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Site.Reserve.FormTabs;
using BatMobile.Skeleton.Framework;
using BatMobile.Utils;
using MoreLinq;
using System;
using System.Linq;
using SolbeRia.XForms.SDK;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReserveFormPageSubcontractor : PageSkeleton, ITrackablePage
	{
		public string FriendlyName => "Subcontractor defect form (" + tabs.CurrentTab.TrackingName + ")";
		/// <summary>
		/// False lets analytics record this page again on every tab change rather than only once.
		/// </summary>
		public bool TrackOnce => false;

		public ReserveFormPageSubcontractor(SubcontractorReserveFormViewModel vm) : base(vm, false, false)
		{
			// The wrapper is stored on the view model before its Handler is subscribed.
			vm.EditedReserveHandler = new SolbeRia.XForms.SDK.Utils.WeakEventHandler<EventArgs>(EditedReserveChanged);
			vm.EditedReserveChanged += vm.EditedReserveHandler.Handler;


			InitializeComponent();
		}


		private async void EditedReserveChanged(object sender, EventArgs e)
		{
			// Always returns to the first tab, so a newly edited reserve opens from its start.
			await tabs.ChangeTab(tabs.TabbedPageItems.First());
		}

		private void TabChanged(object sender, EventArgs e)
		{
			SegmentAnalyticsService.TrackPage(this);
		}
	}
}
