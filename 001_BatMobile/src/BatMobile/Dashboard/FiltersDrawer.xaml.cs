/*
 * Opens a popup drawer for a picked dashboard filter, one at a time. A flag read by the command's
 * can-execute check is set on opening and cleared when the popup disappears, so bound controls
 * stay disabled in between. The popup type follows the filter view-model type, and an unloaded
 * filter starts loading after the push.
 */
using System;
using System.Threading.Tasks;

using BatMobile.SDK;
using BatMobile.SDK.Controls;
using BatMobile.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Dashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FiltersDrawer : Drawer
	{
		public Command<DashboardFilterViewModel> OpenFilterDrawerCommand { get; private set; }

		private WeakEventHandler<EventArgs> _filterDrawerDisappearingHandler;

		private bool _isFilterDrawerOpened;

		public FiltersDrawer(DashboardFiltersViewModel vm)
		{
			BindingContext = vm;

			// Created once so the same delegate can be subscribed to, and later unsubscribed from,
			// each popup.
			_filterDrawerDisappearingHandler = new WeakEventHandler<EventArgs>(Drawer_Disappearing);
			OpenFilterDrawerCommand = new Command<DashboardFilterViewModel>(async (DashboardFilterViewModel filter) => await OpenFilterDrawer(filter), (DashboardFilterViewModel filter) => !_isFilterDrawerOpened);

			InitializeComponent();
		}

		private async Task OpenFilterDrawer(DashboardFilterViewModel vm)
		{
			_isFilterDrawerOpened = true;
			OpenFilterDrawerCommand.ChangeCanExecute();

			FilterDrawer drawer = null;
			if (vm is DashboardStringFilterViewModel stringFilter)
			{
				drawer = new StringFilterDrawer(stringFilter);
			}
			else if (vm is DashboardDateFilterViewModel dateFilter)
			{
				drawer = new DateFilterDrawer(dateFilter);
			}

			drawer.Disappearing += _filterDrawerDisappearingHandler.Handler;
			await DisplayPopupService.Instance.PushPopupAsync(drawer);

			if (!vm.IsLoaded)
			{
				// Not awaited, so loading runs while the popup is already shown.
				vm.LoadVMAsync();
			}
		}

		private void Drawer_Disappearing(object sender, EventArgs e)
		{
			_isFilterDrawerOpened = false;
			OpenFilterDrawerCommand.ChangeCanExecute();

			var drawer = sender as FilterDrawer;
			if (drawer != null)
			{
				// Detaches from the closed popup; the next open subscribes on a new drawer
				// instance.
				drawer.Disappearing -= _filterDrawerDisappearingHandler.Handler;

				var vm = drawer.BindingContext as DashboardFilterViewModel;
				if (vm != null)
				{
					vm.HasChanged = false;
				}
			}
		}
	}
}
