/*
 * A modal popup edits the title and description of an InfoComplementaireViewModel in place and
 * reports whether the user validated or cancelled. It binds to itself, and each property setter
 * writes through to the view model and refreshes the bindings and the validate button. A caller
 * shows the popup and awaits WaitForResultAsync, which must be called before either command runs,
 * because the commands complete the task source created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Obvobex.Livraison
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoComplementaireEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Created by WaitForResultAsync and completed once by either command.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public List<SimpleEmphasizableItem> IntituleSuggestions { get; set; }

        public InfoComplementaireViewModel InfoComplementaireVM { get; set; }

        public string Intitule
        {
            get => InfoComplementaireVM.Intitule;
            set
            {
                InfoComplementaireVM.Intitule = value;

                // A null name tells bindings that every property changed, so IsIntituleEmpty is
                // re-read too.
                OnPropertyChanged(null);
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public string Description
        {
            get => InfoComplementaireVM.Description;
            set
            {
                InfoComplementaireVM.Description = value;

                OnPropertyChanged(null);
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public bool IsIntituleEmpty => string.IsNullOrWhiteSpace(Intitule);

        public Command ValidateCommand { get; set; }

        public Command CancelCommand { get; set; }

        public InfoComplementaireEditionPopup(InfoComplementaireViewModel infoComplementaireViewModel, IEnumerable<SimpleEmphasizableItem> intituleSuggestions = null)
        {
            // XAML bindings resolve against this popup's own properties.
            BindingContext = this;

            InfoComplementaireVM = infoComplementaireViewModel;
            // A null argument gives an empty list.
            IntituleSuggestions = new List<SimpleEmphasizableItem>(intituleSuggestions ?? Enumerable.Empty<SimpleEmphasizableItem>());

            // Validate is enabled only when Intitule has non-whitespace text, so "  " keeps it
            // disabled.
            ValidateCommand = new Command(() => SetResult(true), () => !IsIntituleEmpty);
            CancelCommand   = new Command(() => SetResult(false));

            InitializeComponent();
        }

        private void SetResult(bool result)
        {
            // TrySetResult ignores a second tap once the task has completed.
            _tcs.TrySetResult(result);
        }

        /// <summary>
        /// With the back button swallowed, the awaited task completes only through the two
        /// commands.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Permet d'empêcher la fermeture de la popup avec le bouton retour
            return true;
        }

        public async Task<bool> WaitForResultAsync()
        {
            // Each call replaces the source, so the commands no longer complete a task returned by
            // an earlier call.
            _tcs = new TaskCompletionSource<bool>();

            return await _tcs.Task;
        }
    }
}
