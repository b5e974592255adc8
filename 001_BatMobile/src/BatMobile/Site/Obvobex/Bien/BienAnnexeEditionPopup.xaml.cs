/*
 * Lets the user edit the intitule and numero of a NumeroViewModel in a popup that binds to itself,
 * and reports whether they confirmed. Both setters write through to the view model, refresh every
 * binding and re-check whether validation is allowed. The caller awaits WaitForResultAsync, which
 * must run before either command fires, since the commands complete the task it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Obvobex.Bien {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BienAnnexeEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage {

        /// <summary>
        /// Replaced on each WaitForResultAsync call, and TrySetResult keeps only the first of
        /// Validate or Cancel.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public List<SimpleEmphasizableItem> IntituleSuggestions { get; set; }

        public NumeroViewModel NumeroVM { get; set; }

        public string Intitule {
            get => NumeroVM.Intitule;
            set {
                NumeroVM.Intitule = value;
                // A null property name signals that all properties changed, so the derived
                // IsIntituleEmpty and IsNumeroEmpty bindings refresh too.
                OnPropertyChanged(null);

                ValidateCommand?.ChangeCanExecute();
            }
        }

        public string Numero {
            get => NumeroVM.Numero;
            set {
                NumeroVM.Numero = value;
                OnPropertyChanged(null);

                ValidateCommand?.ChangeCanExecute();
            }
        }

        public bool IsIntituleEmpty => string.IsNullOrWhiteSpace(Intitule);

        public bool IsNumeroEmpty => string.IsNullOrWhiteSpace(Numero);

        public Command ValidateCommand { get; set; }

        public Command CancelCommand { get; set; }

        public BienAnnexeEditionPopup(NumeroViewModel numeroViewModel, IEnumerable<SimpleEmphasizableItem> intituleSuggestions = null) {
            BindingContext = this;

            NumeroVM = numeroViewModel;

            // The suggestions are copied into a new list, and null becomes an empty list.
            IntituleSuggestions = new List<SimpleEmphasizableItem>(intituleSuggestions ?? Enumerable.Empty<SimpleEmphasizableItem>());

            // Validation is enabled only when both fields are non-blank, so a Numero of "  " keeps
            // it disabled.
            ValidateCommand = new Command(() => SetResult(true), () => !IsIntituleEmpty && !IsNumeroEmpty);
            CancelCommand = new Command(() => SetResult(false));

            InitializeComponent();
        }

        private void SetResult(bool result) {
            _tcs.TrySetResult(result);
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the popup ends only through its
        /// commands.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return true;
        }

        public async Task<bool> WaitForResultAsync() {
            _tcs = new TaskCompletionSource<bool>();

            // Completes with true after Validate or false after Cancel.
            var result = await _tcs.Task;

            return result;
        }
    }
}
