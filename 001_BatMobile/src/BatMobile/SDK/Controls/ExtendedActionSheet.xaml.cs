/*
 * Shows a popup list of items and hands the chosen item's id back to an awaiting caller.
 * LaunchActionSheetAsync creates a TaskCompletionSource, shows the popup and awaits it. Selecting,
 * cancelling, the back button and background taps all complete that source with an id or null,
 * then close all popups. LaunchActionSheetAsync must run before any command fires, because only it
 * creates the source.
 */
using BatMobile.Services;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendedActionSheet : PopupPageBase
    {
        #region Fields

        /// <summary>
        /// Replaced on each launch. TrySetResult ignores a second completion, so a late tap after
        /// closing does not throw.
        /// </summary>
        private TaskCompletionSource<string> _actionSheetTCS;

        #endregion

        #region Properties
        public System.Collections.ObjectModel.ObservableCollection<ActionSheetItem> Items { get; set; }

        public MutexAsyncCommand<string> SelectItemCommand { get; set; }
        public MutexAsyncCommand CancelCommand { get; set; }

        #endregion

        #region Constructor

        public ExtendedActionSheet(IEnumerable<ActionSheetItem> items)
        {
            // Copies the given items, so later changes to the source sequence do not reach the
            // list.
            Items = new System.Collections.ObjectModel.ObservableCollection<ActionSheetItem>(items);

            SelectItemCommand = new MutexAsyncCommand<string>(SelectItemAsync);
            CancelCommand = new MutexAsyncCommand(CancelActionSheetAsync);

            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// An id missing from Items, such as null, is treated as a cancel, so the caller gets null.
        /// </summary>
        private async Task SelectItemAsync(string itemId)
        {
            //Si l'item est valide
            if (!string.IsNullOrWhiteSpace(itemId) && Items.Any(item => string.Equals(item.Id, itemId)))
                await ValidateActionSheetAsync(itemId); //On valide
            else
                await CancelActionSheetAsync(); //Sinon on annule
        }

        private async Task ValidateActionSheetAsync(string itemId)
        {
            //On valide
            _actionSheetTCS.TrySetResult(itemId);
            //On ferme
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        }

        private async Task CancelActionSheetAsync()
        {
            //On annule
            _actionSheetTCS.TrySetResult(null);
            //On ferme
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            // A tap outside the sheet follows the same path as the back button.
            return OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            //En appuyant sur le retour android, la validation de l'actionsheet est simulée avec l'id null
            var task = SelectItemAsync(null);
            // Returning true consumes the back press. The popup closes through SelectItemAsync,
            // which is not awaited here.
            return true;
        }

        public async Task<string> LaunchActionSheetAsync()
        {
            _actionSheetTCS = new TaskCompletionSource<string>();
            //On affiche la popup
            await DisplayPopupService.Instance.ShowPopupAsync(this);

            //On attend et on renvoit le résultat de l'actionSheet
            return await _actionSheetTCS.Task;
        }
    }
}
