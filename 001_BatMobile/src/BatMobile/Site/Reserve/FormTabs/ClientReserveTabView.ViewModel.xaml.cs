/*
 * Backs the client tab of a reserve editor: a view-model wraps a client reserve view-model and,
 * for OBVOBEX reserves only, a quitus signature editor, and a shared data template shows a bold
 * key above its value. The owner calls LoadVMAsync first. It disables the tab when the reserve
 * root has no recorded synchronization version; otherwise it loads the client data, then the
 * quitus editor, then refreshes the signature info. SignCommand drives the signing flow and
 * records in HasChanged whether any signature was confirmed. ValidateAsync and CancelAsync then
 * forward to the quitus editor, validation only when something changed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;


using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Reserve.FormTabs
{
    public partial class ClientReserveTabView : ContentView
    {
        #region Modèles.
        /// <summary>
        /// Modèle d'affichage d'une paire clé / valeur.
        /// </summary>
        public static DataTemplate KeyValueTemplate { get; } = new DataTemplate(() =>
        {
            // The key line is bold and bound to the Key property of each item's binding context;
            // the value line below it binds Value, with zero spacing between them.
            var keyLabel = new Label { FontAttributes = FontAttributes.Bold };
            keyLabel.SetBinding(Label.TextProperty, "Key");

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, "Value");

            return new StackLayout
            {
                Spacing = 0,
                Children = { keyLabel, valueLabel }
            };
        });
        #endregion.
    }

    public class ClientReserveTabViewModel : QuitusSignatureTabViewModelBase, ITabViewModel
    {
        #region Evènements.
        /// <summary>
        /// Raised with null event args after every signing attempt the user lets proceed, whether
        /// or not the signature ends up confirmed.
        /// </summary>
        public event EventHandler ValuesChanged;
        #endregion.


        #region Champs.
        IReserveAccessService _accessService;
        #endregion.


        #region Propriétés.
        public ReserveEditionViewModelBase ReserveEditionVM { get; set; }
        public ClientReserveViewModel ClientReserveViewModel { get; set; }

        public QuitusSignatureEditionViewModel QuitusEditionViewModel { get; set; }

        /// <summary>
        /// Once set to true by a confirmed signature, nothing in this class resets it;
        /// ValidateAsync depends on it.
        /// </summary>
        public bool HasChanged { get; private set; }
        #endregion.


        #region Propriété substituées.
        bool _isTabEnabled;
        public bool IsTabEnabled
        {
            get => _isTabEnabled;
            // PropertyChanged is raised on every assignment, even when the value does not change.
            set
            {
                _isTabEnabled = value;
                OnPropertyChanged(nameof(IsTabEnabled));
            }
        }

        public bool IsLoaded { get; set; }
        #endregion.


        #region Commandes.
        public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand SignCommand { get; set; }
        #endregion.


        #region Constructeurs.
        public ClientReserveTabViewModel(Site.Reserve.OPR.ReserveOprModel reserve, ReserveEditionViewModelBase resEVMB, IReserveAccessService accessService) : base(reserve)
        {
            _reserve = reserve;
            _accessService = accessService;
        
            ReserveEditionVM = resEVMB;
            ClientReserveViewModel = new ClientReserveViewModel(reserve);

            IsTabEnabled = true;

            SignCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand(LaunchSigningProcessAsync);

            var reserveOpr = _reserve as Site.Reserve.OPR.ReserveOprModel;

            // Only OBVOBEX reserves get a quitus editor; for the others it stays null and load,
            // validate and cancel skip it.
            if (reserveOpr != null && reserveOpr.IsObvobex)
            {
                QuitusEditionViewModel = new Site.Reserve.OBVOBEX.QuitusSignatureEditionViewModel(reserveOpr, _accessService, ClientReserveViewModel);
            }
        }
        #endregion.


        #region Fonctions.
        /// <summary>
        /// Lanceur de la procédure d'annulation de signature ou de signature.
        /// </summary>
        /// <returns>La tâche.</returns>
        async System.Threading.Tasks.Task LaunchSigningProcessAsync()
        {
            // With no quitus yet, signing starts at once; with an existing quitus, the user must
            // first agree to re-sign, so answering no leaves everything untouched.
            bool display = !ClientReserveViewModel.HasQuitus;

            if (!display)
                display = await AppViewModel.Instance.MessageAsync(string.Empty, Wording.Business.resignConfirmation, Wording.Skeleton.yes, Wording.Skeleton.no);

            if (display)
            {
                var confirmation = await QuitusEditionViewModel.LaunchConfirmationProcessAsync(OBVOBEX.QuitusSignatureMode.Client);

                // The OR-assignment keeps an earlier true, so a later confirmation that returns
                // false does not clear a pending change.
                HasChanged |= confirmation;

                ClientReserveViewModel.NotifyClientReserveChanged();

                ValuesChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Notifie le changement sur les informations de la réserve cliente.
        /// </summary>
        void NotifyClientReserveChanged()
        {
            ClientReserveViewModel.NotifyClientReserveChanged();

            RefreshSignatureInfos();
        }
        #endregion.


        #region Fonctions substituées.
        /// <summary>
        /// Gives the base class the client reserve as the object whose signature is tracked.
        /// </summary>
        protected override OBVOBEX.IReserveSignaturable GetSignatureReserve() => ClientReserveViewModel.ClientReserve;
        #endregion.


        #region Implémentation de ITabViewModel
        public async System.Threading.Tasks.Task LoadVMAsync()
        {
            var siteStatesHelper = await Skeleton.Synchronization.SerializedSiteStates.GetInstanceAsync();

            // Without a synchronization version for the reserve root, the tab is disabled and
            // neither view-model is loaded.
            if (siteStatesHelper.GetLastSynchroVersion(_reserve.IdRoot) == null)
            {
                IsTabEnabled = false;
                return;
            }

            await ClientReserveViewModel.LoadVMAsync();

            if (QuitusEditionViewModel != null)
            {
                await QuitusEditionViewModel.LoadVMAsync();
            }

            // Runs after both loads so the change notification and the signature refresh see
            // loaded data.
            NotifyClientReserveChanged();
        }

        public async System.Threading.Tasks.Task ValidateAsync()
        {
            // Validation is skipped unless at least one signing confirmation succeeded since
            // construction.
            if (QuitusEditionViewModel != null && HasChanged)
            {
                await QuitusEditionViewModel.ValidateAsync();
            }
        }

        public async System.Threading.Tasks.Task CancelAsync()
        {
            // Unlike validation, cancellation is forwarded whether or not HasChanged is set.
            if (QuitusEditionViewModel != null)
            {
                await QuitusEditionViewModel.CancelAsync();
            }
        }
        #endregion
    }
}
