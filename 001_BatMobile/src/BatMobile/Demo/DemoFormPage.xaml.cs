/*
 * Code-behind for a disposable XAML view that hosts the demo form fields and re-raises swipes from
 * an interactive scroll view through its own SwipeChanged event. The constructor builds the visual
 * tree, and Dispose detaches the template and content.
 */
#region API
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls;
using System.Diagnostics.CodeAnalysis;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Synchronization.Services;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Skeleton;
using BatMobile.SDK.Loc;
using Xamarin.Essentials;
#endregion

namespace BatMobile.Demo
{
	/// <summary>
	/// Demo form.
	/// </summary>
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
 	public partial class DemoFormPage : DisposableView
	{
        public DemoFormPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The original sender is passed on, so subscribers see the inner scroll view rather than
        /// this page as the source; with no subscribers the null-conditional invoke does nothing.
        /// </summary>
        private void InteractiveScrollView_SwipeChanged(object sender, SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs e)
        {
            SwipeChanged?.Invoke(sender, e);
        }

        public event System.EventHandler<SolbeRia.XForms.SDK.Controls.Interactive.SwipeEventArgs> SwipeChanged;

        public override void Dispose()
        {
            // Clearing the template and content drops this view's references to its child views
            // once it is disposed.
            ControlTemplate = null;
            Content = null;
        }

        /// <summary>
        /// Initializes the component runtime.
        /// </summary>
		private void __InitComponentRuntime() {
		    // The markup must be loaded before the lookups below, because FindByName only finds
		    // names declared in it; a missing name returns null, and the cast leaves that field
		    // null.
		    Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(DemoFormPage));
		    thisView = (global::SolbeRia.XForms.SDK.Utils.DisposableView)this.FindByName ("thisView");
		    NameEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("NameEntry");
		    FirstNameEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("FirstNameEntry");
		    CompanyEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("CompanyEntry");
		    EmailEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("EmailEntry");
		    CountryCodeEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("CountryCodeEntry");
		    TelephoneEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("TelephoneEntry");
		    CountryEntry = (global::BatMobile.SDK.Controls.ExtendedEntry)this.FindByName ("CountryEntry");
		}
	}
}
