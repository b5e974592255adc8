/*
 * Shows a popup menu at a given screen point and closes it through the shared popup service when
 * its content is tapped.
 */
using BatMobile.SDK.Controls;
using BatMobile.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Referentiel.Contact
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhoneNumberSelector : MenuPopupBase
	{
		/// <summary>
		/// The orientation is read once from the main display here, so rotating the device later
		/// does not change what the base receives.
		/// </summary>
		public PhoneNumberSelector(object bindingContext, Point position) : base(bindingContext, position, DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? Skeleton.Framework.PageOrientation.Portrait : Skeleton.Framework.PageOrientation.Landscape)
		{
			this.InitializeComponent();
		}

		async void ContentButton_Tapped(object sender, EventArgs e)
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
		}

		protected override VisualElement GetMainView()
		{
			return this.menuFrame;
		}
	}
}
