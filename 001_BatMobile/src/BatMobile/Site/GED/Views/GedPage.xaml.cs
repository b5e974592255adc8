/*
 * Defines a XAML page built on a skeleton view model that reports itself for tracking under a
 * fixed name, once, and adds a contact toolbar button in demo sessions before loading its compiled
 * markup.
 */
using System;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GED.Views
{
	/// <summary>GED Page.</summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GedPage : ITrackablePage
    {
		public string FriendlyName => "GED";

		/// <summary>
		/// Returning true asks the tracking side to record this page a single time rather than on
		/// every visit.
		/// </summary>
		public bool TrackOnce => true;

		public GedPage(IPageSkeletonViewModel vm) : base(vm)
		{
			if (Session.IsDemoSession)
			{
				// Inserting at index 0 puts the contact button ahead of any existing primary
				// toolbar items.
				ToolBarItemsPrimary.Insert(0, new SkeletonToolBarItem('\uF059'.ToString(), Wording.Skeleton.contact, new Command(async () => await Skeleton.ApplicationServices.DisplayContactPopup()), FontAwesomeTypes.Solid));
			}

			InitializeComponent();
		}
	}
}
