/*
 * Popup page bound to its view model: when shown, it focuses the name entry with the cursor after
 * any text, and completing that entry runs the view model's validate command.
 */
using BatMobile.SDK.Loc;
using JetBrains.Annotations;
using SolbeRia.Annotations;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.General
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MinuteGeneralSectionEditionPopup : TemplatedPopupPage
  {
    public MinuteGeneralSectionEditionPopup([NotNull] MinuteGeneralSectionEditionPopupViewModel vm)
    {
      BindingContext = vm;

      InitializeComponent();
    }

    private void OnPopupAppearing(object sender, System.EventArgs e)
    {
      nameEntry.Focus();
      // Null text puts the cursor at 0; text "Salle" puts it at 5.
      nameEntry.CursorPosition = nameEntry.Text?.Length ?? 0;
    }

    private async void OnEntryCompleted(object sender, System.EventArgs e)
    {
      if (BindingContext is MinuteGeneralSectionEditionPopupViewModel vm)
      {
        // ValidateCommand must be a MutexAsyncCommand or the cast throws; the page itself is
        // passed as the command parameter.
        await ((MutexAsyncCommand)vm.ValidateCommand).ExecuteAsync(this);
      }
    }
  }
}
