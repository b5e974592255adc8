/*
 * Shows a tooltip about a client's Obvobex access when the command runs on a view bound to a
 * client view model.
 */
using System;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Tooltip;
using BatMobile.Site.Clients;
using Humanizer;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site;
using SolbeRia;

namespace BatMobile.Site.Obvobex.Contacts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactsTabView : ContentView
	{
		public MutexAsyncCommand<View> OpenObvobexAccessTooltipCommand { get; set; }

		public ContactsTabView()
		{
			// The command is assigned before InitializeComponent, so it already exists when the
			// XAML loads.
			OpenObvobexAccessTooltipCommand = new MutexAsyncCommand<View>(OpenObvobexAccessTooltipAsync);

			InitializeComponent();
			Init();
		}

		private async Task OpenObvobexAccessTooltipAsync(View visualContext)
		{
			var c = visualContext.BindingContext;

			// Any other binding context, including null, opens no tooltip.
			if (c is ClientAffectationsViewModel clientAVM)
			{
				// The no-email note is appended only on the no-access branch, so a client with
				// access sees the access wording alone.
				var tooltipText = clientAVM.HasObvobexClientAccess ? Wording.Business.obvobexClientsAccess : Wording.Business.obvobexClientsNoAccess + (clientAVM.CanToggleObvobexClientAccessWithEmail() ? string.Empty : "\n\n" + Wording.Business.obvobexClientsActivationNoEmail);

				await TooltipService.OpenTooltipAsync(tooltipText, visualContext, 250d);
			}
		}
	}
}
