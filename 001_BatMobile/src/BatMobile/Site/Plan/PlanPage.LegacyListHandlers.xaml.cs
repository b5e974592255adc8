/*
 * Handles events for the plan and reserve lists on the plan page and sets, each time the page
 * appears, which of them is shown. The shared MyApp flags IsMass and IsReserve decide this:
 * reserve taps open a picking popup, and plan taps push an item details page. Scroll handlers take
 * focus off the search editor, pull-to-refresh and incoming messages call Refresh, and each
 * appearing row calls LoadWatermark.
 */
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Reserve.Item;
using BatMobile.Skeleton.Framework;
using Humanizer;
using MobileSDK.Framework.Utils;
using Newtonsoft.Json;
using Plugin.LocalNotification;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan
{
	public partial class PlanPage : PageSkeleton, ITrackablePage
	{
		public PlanPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			Title = Localize("Plan");
			// Mass controls start hidden; OnAppearing decides their visibility.
			frmMass.IsVisible = false;
			lstmMass.IsVisible = false;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Mass controls and the search editor are active only when mass mode is on and reserve
			// mode is off; in every other case the plain plan list is shown instead.
			if (MyApp.IsMass && !MyApp.IsReserve)
			{
				frmMass.IsVisible = true;
				lstmMass.IsVisible = true;
				word_search_editor.IsEnabled = true;
				expand.IsVisible = true;
				PlanListMass.IsVisible = false;
			}
			else
			{
				frmMass.IsVisible = false;
				lstmMass.IsVisible = false;
				word_search_editor.IsEnabled = false;
				expand.IsVisible = false;
				PlanListMass.IsVisible = true;
			}

			// The view is refreshed on every appearance, after visibility has been set.
			await RefreshView();
		}

		#region Templates
		/// <summary>
		/// Builds black-text TextCells bound to LabelToDisplay; the next template does the same
		/// with NomToDisplay.
		/// </summary>
		private static DataTemplate CreateLabelCellTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new TextCell();
				cell.SetBinding(TextCell.TextProperty, new Binding("LabelToDisplay"));
				cell.TextColor = Color.Black;
				return cell;
			});
		}

		private static DataTemplate CreateNomCellTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new TextCell();
				cell.SetBinding(TextCell.TextProperty, new Binding("NomToDisplay"));
				cell.TextColor = Color.Black;
				return cell;
			});
		}
		#endregion

		#region Reserve
		private async void ReserveList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Taps are ignored outside reserve mode.
			if (MyApp.IsReserve)
			{
				// don't do anything if we just de-selected the row
				if (e.Item == null) return;
				var item = e.Item as ReserveItemViewModel;
				if (item == null) return;

				// Mass inventory and counting flags are cleared before a single reserve pick
				// starts.
				MyApp.IsMassInventory = false;
				MyApp.CountActived = false;

				string requestedSite = MyApp.Site.ToString();

				ScanLocationTemp item2send = new ScanLocationTemp(requestedSite, item.Loc, item.ItemNo);
				if (item.TotalQty > 0)
				{
					// Section depends on the combined length of Loc and ItemNo: "A01" plus
					// "12345678" is 11 characters, giving "Pallet"; 12 or more gives "Package".
					var section = (item2send.Loc + item2send.ItemNo).Length <= 11 ? "Pallet" : "Package";
					await NavigationService.PushPopupAsync(
							new PopupPickingReserve(item2send, section, item.ReserveQty, item.TotalQty, item.Production, item)
							);
				}
				else
				{
					// Items with no total quantity open the popup with an empty section, zero
					// quantities and the trailing flag set to true.
					await NavigationService.PushPopupAsync(
							new PopupPickingReserve(item2send, "", 0, 0, "", item, true)
							);
				}
			}
		}

		private void ReserveList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			LoadWatermark();
		}

		private void ReserveList_Refreshing(object sender, EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Clears the selection right away so rows never stay selected.
		/// </summary>
		private void ReserveList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
		}

		private void ReserveList_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (word_search_editor != null && word_search_editor.IsFocused)
				word_search_editor?.Unfocus();
		}
		#endregion

		private async void NWReserveList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (MyApp.IsReserve)
			{
				// don't do anything if we just de-selected the row
				if (e.Item == null) return;
				var item = e.Item as ReserveItemViewModel;
				if (item == null) return;

				MyApp.IsMassInventory = false;
				MyApp.CountActived = false;

				// Reserve mass data reloads only for items flagged Refresh, but the "ok" sound
				// plays for every handled tap.
				if (item.Refresh)
				{
					RefreshReserveMass();

				}

				PlaySoundManager.Current.PlaySound("ok");
			}
		}

		/// <summary>
		/// Any received message forces a refresh by passing true.
		/// </summary>
		private void NWReserveList_MessageRecibed(ISendBase sender, MessageContainer message)
		{
			Refresh(true);
		}

		private void ReserveMassList_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (word_search_editor != null && word_search_editor.IsFocused)
				word_search_editor?.Unfocus();
		}
		#region Plan
		private async void PlanList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// don't do anything if we just de-selected the row
			if (e.Item == null) return;

			// The item is cast with as, so a non-PlanItemViewModel item reaches the details page
			// as null.
			await NavigationService.PushAsync<ItemDetailsPage>(new ItemDetailsPage(e.Item as PlanItemViewModel));
		}

		private void PlanList_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (word_search_editor != null && word_search_editor.IsFocused)
				word_search_editor?.Unfocus();
		}

		private void PlanList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			LoadWatermark();
		}

		private void PlanList_Refreshing(object sender, EventArgs e)
		{
			Refresh();
		}

		private void PlanList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
		}
		#endregion

	}
}
