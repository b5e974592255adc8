/*
 * Builds the sites-list page on the skeleton base page and reports it to page tracking under a
 * fixed name, not limited to one report. In demo sessions it adds a toolbar button that opens the
 * contact popup.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.SDK;
using BatMobile.SDK.Controls.FontControls;
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Tracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FontAwesomeTypes = SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Main
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : PageSkeleton, ITrackablePage
	{
		#region Implementation of ITrackablePage

		public string FriendlyName
		{
			get { return "Sites list"; }
		}

		public bool TrackOnce
		{
			get { return false; }
		}
		#endregion Implementation of ITrackablePage

		protected bool _isInit;


		public MainPage(IPageSkeletonViewModel vm)
			: base(vm, false, false, true)
		{
			if (Skeleton.ApplicationServices.Session.IsDemoSession)
			{
				// Index 0 puts the contact item ahead of every existing primary toolbar item.
				this.ToolBarItemsPrimary.Insert(0, new SkeletonToolBarItem('\uF059'.ToString(),
					Wording.Skeleton.contact,
					new MutexAsyncCommand(DisplayContactPopup),
					FontAwesomeTypes.Light));
			}
			InitializeComponent();
		}

		private async Task DisplayContactPopup()
		{
			// Comparing with false also skips the popup when ViewModel is null, because the
			// null-conditional result is then null rather than false.
			if (ViewModel?.IsLoading == false)
			{
				await BatMobile.Skeleton.ApplicationServices.DisplayContactPopup();
			}
		}
	}
}
