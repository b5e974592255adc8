/*
 * A modal popup for editing a client's contact details, bound to a client view model. The name and
 * email properties write through to ClientVM, raise change notifications for the derived
 * empty/valid flags, and re-query ValidateCommand's CanExecute. Callers await WaitForResultAsync,
 * which creates the completion source that the Validate and Cancel commands complete with true or
 * false. Completing an entry moves focus to the next entry in a fixed order, skipping fields
 * disabled by the client's type or status.
 */
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Controls;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage;
using SolbeRia.XForms.SDK.Utils;
using TemplatedPopupPage = SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage;

namespace BatMobile.Site.Clients
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientEditionPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Assigned only by WaitForResultAsync, and SetResult dereferences it, so that method must
        /// run before either command fires.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public List<SimpleEmphasizableItem> CiviliteSuggestions { get; set; }

        /// <summary>
        /// Fixed focus order used by ExtendedEntry_Completed; it is built after InitializeComponent
        /// because the named controls exist only then.
        /// </summary>
        private List<View> _entries;

        public ClientViewModelBase ClientVM { get; set; }

        public string Nom
        {
            get { return ClientVM.Nom; }
            set
            {
                ClientVM.Nom = value;
                // A null property name tells bindings that every property may have changed; the
                // specific notifications follow.
                OnPropertyChanged(null);
                OnPropertyChanged(nameof(IsNomEmpty));
                OnPropertyChanged(nameof(IsNomValid));
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public string Prenom
        {
            get { return ClientVM.Prenom; }
            set
            {
                ClientVM.Prenom = value;
                OnPropertyChanged(null);
                OnPropertyChanged(nameof(IsPrenomEmpty));
                OnPropertyChanged(nameof(IsPrenomValid));
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public bool IsNomEmpty => string.IsNullOrWhiteSpace(Nom);

        public bool IsPrenomEmpty => string.IsNullOrWhiteSpace(Prenom);

        public bool IsNomValid => StringTools.IsStringNameValid(Nom);

        public bool IsPrenomValid => StringTools.IsStringNameValid(Prenom);

        public string Email
        {
            get { return ClientVM.Email; }
            set
            {
                if (!string.Equals(ClientVM.Email, value))
                {
                    value = value?.ToLower();
                    ClientVM.Email = value;
                    OnPropertyChanged(null);
                    OnPropertyChanged(nameof(IsEmailValid));
                    ValidateCommand?.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// An empty email is allowed; only a non-empty one must pass CheckEmailAddress.
        /// </summary>
        public bool IsEmailValid => string.IsNullOrEmpty(Email) || Tools.CheckEmailAddress(Email);

        public bool IsSocieteEnabled => ClientVM is ProfessionalClientViewModelBase;

        public bool IsDatesEnabled =>
            ClientVM.Status == ContactStatus.Locataire;

        /// <summary>
        /// Tenants (Locataire) get dates but no address, the reverse of every other status.
        /// </summary>
        public bool IsAddressEnabled => ClientVM.Status != ContactStatus.Locataire;

        public bool IsObservationsEnabled =>
            ClientVM.Status != ContactStatus.PropertyManagementCompany &&
            ClientVM.Status != ContactStatus.ProjectManager;

        public Command ValidateCommand { get; set; }
        public Command CancelCommand { get; set; }

        public ClientEditionPopup(ClientViewModelBase clientViewModel, TypeResidence typeResidence = TypeResidence.ResidencePrincipale)
        {
            BindingContext = clientViewModel;
            ClientVM = clientViewModel;
            CiviliteSuggestions = new List<SimpleEmphasizableItem>(ClientViewModelBase.AvailableCivilite.Select(ac => new SimpleEmphasizableItem(ac, false, null)));
            PopupTitle = ClientVM.Status.StatusToString(typeResidence);
            // Enabled only when both names are non-blank and valid and the email is valid; the
            // Nom, Prenom and Email setters re-query this.
            ValidateCommand = new Command(() => SetResult(true),
                () => !IsPrenomEmpty && !IsNomEmpty && IsEmailValid && IsPrenomValid && IsNomValid);
            CancelCommand = new Command(() => SetResult(false));
            // The commands, title and suggestions are assigned before this call, so they already
            // exist when the XAML is loaded.
            InitializeComponent();
            _entries = new List<View>
            {
                societeEntry,
                civiliteEntry,
                nomEntry,
                prenomEntry,
                telephoneEntry,
                adresseEntry,
                emailEntry,
                observationsEntry,
            };
        }

        private void SetResult(bool result)
        {
            _tcs.TrySetResult(result);
        }

        private void ExtendedEntry_Completed(object sender, System.EventArgs e)
        {
            if (sender is View senderView)
            {
                View curView = _entries.FirstOrDefault(v => v == senderView);

                // If the sender is not in the list, IndexOf gets null and returns -1, so the
                // search starts at index 0.
                int curIndex = _entries.IndexOf(curView);

                View nextView = null;
                var i = curIndex + 1;
                // Example: for a Locataire, completing telephoneEntry (index 4) skips adresseEntry
                // (5) and focuses emailEntry (6). Completing the last entry leaves nextView null,
                // so no control gets focus.
                while (nextView == null && _entries.Count > i)
                {
                    var curtestedView = _entries[i];
                    if (!(curtestedView == societeEntry && !IsSocieteEnabled) &&
                        !(curtestedView == adresseEntry && !IsAddressEnabled) &&
                        !(curtestedView == observationsEntry && !IsObservationsEnabled))
                    {
                        nextView = curtestedView;
                    }
                    else
                    {
                        i += 1;
                    }
                }

                // A combo box is focused through its inner entry rather than through Focus.
                if (nextView is FilterableComboBox fcb)
                {
                    fcb.FocusEntry();
                }
                else
                {
                    nextView?.Focus();
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the popup closes only through
            // Validate or Cancel.
            return true;
        }

        public async Task<bool> WaitForResultAsync()
        {
            // A fresh source per call; the await suspends until Validate or Cancel calls
            // SetResult.
            _tcs = new TaskCompletionSource<bool>();
            return await _tcs.Task;
        }
    }
}
