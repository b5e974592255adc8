/*
 * Edits an element's text fields through the wrapped view model and reports whether the user
 * confirmed. Each setter writes into the view model, refreshes the bindings and re-checks whether
 * Validate may run. WaitForResultAsync must be called before either command fires, because it
 * creates the completion source that Validate completes with true and Cancel with false.
 */
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementRemisEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        TaskCompletionSource<bool> _tcs;
        public List<BatMobile.SDK.Controls.SimpleEmphasizableItem> IntituleSuggestions { get; set; }
        public ElementRemisViewModel ElementRemisVM { get; set; }
        /// <summary>
        /// Passing null announces that every property changed, so IsIntituleEmpty refreshes too.
        /// ChangeCanExecute re-queries the Validate predicate.
        /// </summary>
        public string Intitule { get => ElementRemisVM.Intitule; set { ElementRemisVM.Intitule = value; OnPropertyChanged(null); ValidateCommand?.ChangeCanExecute(); } }
        public string Reference { get => ElementRemisVM.Reference; set { ElementRemisVM.Reference = value; OnPropertyChanged(null); ValidateCommand?.ChangeCanExecute(); } }
        public string Nombre { get => ElementRemisVM.Nombre; set { ElementRemisVM.Nombre = value; OnPropertyChanged(null); ValidateCommand?.ChangeCanExecute(); } }
        public string Commentaire { get => ElementRemisVM.Commentaire; set { ElementRemisVM.Commentaire = value; OnPropertyChanged(null); ValidateCommand?.ChangeCanExecute(); } }

        public bool IsIntituleEmpty { get => string.IsNullOrWhiteSpace(Intitule); }

        public Command ValidateCommand { get; set; }
        public Command CancelCommand { get; set; }

        public ElementRemisEditionPopup(ElementRemisViewModel elementRemisViewModel, IEnumerable<SimpleEmphasizableItem> intituleSuggestions = null)
        {
            BindingContext = this;
            ElementRemisVM = elementRemisViewModel;
            // Copies the suggestions into a new list, and a null argument gives an empty list.
            IntituleSuggestions = new List<SimpleEmphasizableItem>(intituleSuggestions ?? Enumerable.Empty<SimpleEmphasizableItem>());

            // Enabled only when Intitule has non-whitespace text, so "  " keeps it disabled.
            ValidateCommand = new Command(() => SetResult(true), () => !IsIntituleEmpty);
            CancelCommand = new Command(() => SetResult(false));

            InitializeComponent();
        }

        private void SetResult(bool result)
        {
            // TrySetResult ignores any completion after the first, so a repeated tap does not
            // throw.
            _tcs.TrySetResult(result);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so a result comes only from the two
            // commands.
            return true;
        }

        public async Task<bool> WaitForResultAsync()
        {
            _tcs = new TaskCompletionSource<bool>();
            return await _tcs.Task;
        }
    }
}
