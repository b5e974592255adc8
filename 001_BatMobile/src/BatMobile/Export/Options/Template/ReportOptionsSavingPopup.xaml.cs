/*
 * Shows a compiled-XAML popup page whose controls bind to the export options templates context
 * supplied by the caller.
 */
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Popups;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Export.Options.Template
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class ReportOptionsSavingPopup : TemplatedPopupPage
   {
      public ReportOptionsSavingPopup(IExportOptionsTemplatesContext vm)
      {
         // Set before InitializeComponent, so the XAML-created children inherit this context as
         // soon as they are added.
         BindingContext = vm;
         InitializeComponent();
      }

   }
}
