/*
 * A Xamarin.Forms page that shows a checklist grid and, when needed, a plan drawing view, a
 * creation wizard and a PTC selector overlay. The bindable properties PositionMode,
 * PtcSelectorOpened and CreationWizardOpened drive static change handlers that build each child
 * view the first time it is needed and add it to the layout, so later toggles reuse that same
 * instance. When the view model is a BienViewModel, the constructor and orientation changes decide
 * whether plans appear in full view. Each PositionMode change reports the page to analytics under
 * a name that reflects the mode.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GrilleMultiPage : PageSkeleton, ITrackablePage
	{
		/// <summary>
		/// Stays null unless the view model is a BienViewModel.
		/// </summary>
		private GrilleSettingsDrawer _settingsDrawer;
		private WizardPtcSelectorChecklist _wizardPtcSelector;
		private WizardCreationChecklist _wizardCreation;
		private PlanGDCPage _planGdcPage;

		/// <summary>
		/// Any mode other than CheckList reads as drawing, so Plans gives "Checklist (drawing)".
		/// </summary>
		public string FriendlyName => "Checklist (" + (PositionMode == GrilleMultiPageMode.CheckList ? "checklist" : "drawing") + ")";
		/// <summary>
		/// False lets every mode change be tracked again, not just the first visit.
		/// </summary>
		public bool TrackOnce => false;

		public MutexAsyncCommand OpenSettingsDrawerCommand { get; private set; }


		public GrilleMultiPage(IPageSkeletonViewModel vm)
			: base(vm, false, true)
		{
			OpenSettingsDrawerCommand = new MutexAsyncCommand(OpenDrawer);

			// Demo sessions get a contact button at the front of the primary toolbar.
			if (ApplicationServices.Session.IsDemoSession)
			{
				ToolBarItemsPrimary.Insert(0, new SkeletonToolBarItem(char.ConvertFromUtf32(0xf059), Wording.Skeleton.contact, new Command(async () => await ApplicationServices.DisplayContactPopup()),
					SolbeRia.XForms.SDK.Controls.FontAwesome.FontAwesomeTypes.Regular));
			}

			InitializeComponent();

			// Runs after InitializeComponent because InitPlans needs viewGrid to exist.
			if (ViewModel is BienViewModel bienVM)
			{
				_settingsDrawer = new GrilleSettingsDrawer(bienVM);
				if (bienVM.ShouldBeFullView)
					InitPlans();
			}
		}

		#region Properties
		public GrilleMultiPageMode PositionMode
		{
			get { return (GrilleMultiPageMode)GetValue(PositionModeProperty); }
			set { SetValue(PositionModeProperty, value); }
		}

		public bool PtcSelectorOpened
		{
			get { return (bool)GetValue(PtcSelectorOpenedProperty); }
			set { SetValue(PtcSelectorOpenedProperty, value); }
		}

		public bool CreationWizardOpened
		{
			get { return (bool)GetValue(CreationWizardOpenedProperty); }
			set { SetValue(CreationWizardOpenedProperty, value); }
		}
		#endregion

		private static void PositionModeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var me = bindable as GrilleMultiPage;
			if (me == null)
				return;

			if ((GrilleMultiPageMode)newValue == GrilleMultiPageMode.Plans)
				me.InitPlans();

			SegmentAnalyticsService.TrackPage(me);
		}

		private static void OnCreationWizardOpenedChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var me = bindable as GrilleMultiPage;
			if (me == null)
				return;

			// Builds the wizard only when it opens and only once; closing it leaves the view in
			// the grid.
			if ((bool)newValue && me._wizardCreation == null)
			{
				me._wizardCreation = new WizardCreationChecklist(me.BindingContext);
				// Spans columns 0 to 2 and rows 0 to 2, so the wizard covers the page content.
				me.mainGrid.Children.Add(me._wizardCreation, 0, 2, 0, 2);
			}
		}

		private static void OnPtcSelectorOpenedChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var me = bindable as GrilleMultiPage;
			if (me == null)
				return;

			if ((bool)newValue && me._wizardPtcSelector == null)
			{
				me._wizardPtcSelector = new WizardPtcSelectorChecklist();
				me.mainGrid.Children.Add(me._wizardPtcSelector, 0, 2, 0, 2);
				// Opens the wizard right away, since the first opening happens here.
				me._wizardPtcSelector.WizardOpened = true;
			}
		}

		private async Task OpenDrawer()
		{
			await DisplayPopupService.Instance.ShowPopupAsync(_settingsDrawer);
		}

		private void InitPlans()
		{
			if (_planGdcPage == null)
			{
				_planGdcPage = new PlanGDCPage();
				// Index 1 places the plan view right after the first child of viewGrid.
				viewGrid.Children.Insert(1, _planGdcPage);
			}
		}

		protected override async void OnOrientationChanged(PageOrientationEventArgs pageOrientationEventArgs)
		{
			base.OnOrientationChanged(pageOrientationEventArgs);

			if (ViewModel is BienViewModel bienVM)
			{
				// Display settings are refreshed first so that ShouldBeFullView reflects the new
				// orientation.
				bienVM.UpdateDisplaySettings();
				if (bienVM.ShouldBeFullView)
				{
					InitPlans();
					await bienVM.UpdatePlansMode();
				}

				// Pending arrows are loaded for any selected plan, whether or not the view is
				// full.
				if (bienVM.SelectedPlan != null)
					await bienVM.SelectedPlan.LoadPendingArrows();
			}
		}

	}
}
