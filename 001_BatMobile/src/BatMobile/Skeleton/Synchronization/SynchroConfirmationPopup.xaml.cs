/*
 * Shows a popup with counts of created, modified and deleted items for a synchronization, each
 * with an icon glyph, bound to a view model that holds those counts and the cancel and ok
 * commands.
 */
using System;
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Synchronization
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SynchroConfirmationPopup : PopupPageBase
	{
		public SynchroConfirmationViewModel ViewModel { get; set; }

		public SynchroConfirmationPopup(int created, int modified, int deleted, Command cancel, Command ok)
		{
			InitializeComponent();
			createdIcon.Text = Char.ConvertFromUtf32(0xf067);   // f067 plus
			modifiedIcon.Text = Char.ConvertFromUtf32(0xf040);  // f040 pencil-alt
			deletedIcon.Text = Char.ConvertFromUtf32(0xf00d);   // f00d times

			// The view model is built after the icons are set, and becomes the binding source for
			// the popup's bindings.
			ViewModel = new SynchroConfirmationViewModel(created, modified, deleted, cancel, ok);
			BindingContext = ViewModel;
		}
		
		protected override bool OnBackgroundClicked()
		{
			// With a cancel command, a background tap runs it and returns false instead of the
			// base handling; without one, the base class decides.
			if (ViewModel.CancelCommand != null)
			{
				ViewModel.CancelCommand.Execute(null);
				return false;
			}

			return base.OnBackgroundClicked();
		}
	}
}
