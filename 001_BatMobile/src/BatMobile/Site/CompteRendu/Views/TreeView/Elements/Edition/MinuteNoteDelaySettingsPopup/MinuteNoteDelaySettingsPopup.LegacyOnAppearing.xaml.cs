/*
 * Lets the popup's view model ask the page to size and lay itself out again, by setting the view
 * model's RefreshView callback each time the page appears. A second part loads the page's XAML at
 * runtime and stores the element named "this" in a field.
 */
using System.Runtime.CompilerServices;
using PCLStorage;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SolbeRia.XForms.SDK.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Popups;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Xaml.XamlFilePath("Site\\CompteRendu\\Views\\TreeView\\Elements\\Edition\\MinuteNoteDelaySettingsPopup\\MinuteNoteDelaySettingsPopup.xaml")]
    public partial class MinuteNoteDelaySettingsPopup : TemplatedPopupPage
    {
        /// <summary>
        /// This runs on every appearance, so it assigns RefreshView again each time and replaces
        /// any earlier delegate.
        /// </summary>
        protected override void OnAppearing()
        {
            var vm = BindingContext as VMMinuteNoteDelaySettingsPopup;
            // If BindingContext is null or of another type, no callback is set and RefreshView
            // keeps its previous value.
            if (vm != null)
            {
                vm.RefreshView = () =>
                {
                    // Marks the page's measured size as invalid, then forces a layout pass so the
                    // children are arranged again.
                    InvalidateMeasure();
                     this.ForceLayout();
                };
            }
        
            base.OnAppearing();
        }
    }
}

#pragma warning disable
namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.MinuteNoteDelaySettingsPopup {
    using System.Diagnostics.CodeAnalysis;
    using Xamarin.Forms.Xaml;
    
    
    public partial class MinuteNoteDelaySettingsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage {
        
        /// <summary>
        /// Holds the XAML element named "this" and is assigned only in __InitComponentRuntime.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage @this;
        
        /// <summary>
        /// Loads the XAML for this type into this instance, then resolves the element named "this"
        /// into the field.
        /// </summary>
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MinuteNoteDelaySettingsPopup));
            this.@this = this.FindByName<SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage>("this");
        }
    }
}
