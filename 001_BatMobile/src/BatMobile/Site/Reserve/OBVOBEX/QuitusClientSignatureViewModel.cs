/*
 * Drives the client side of a quitus signature in two steps. On the Info step the user picks a
 * contact from the plan's managers, owners and tenants and may add observations. The Signature
 * step is then handled by the base view model. LoadVMAsync fills AvailableContacts and the company
 * name from the plan linked to the client reserve, and QuitusText combines them into the wording
 * shown once a contact is chosen. ConfirmAsync, CanConfirm and ConfirmLabel each switch behaviour
 * on CurrentStep.
 */
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public class QuitusClientSignatureViewModel: QuitusSignatureViewModel
    {
        #region Fields
        IReserveAccessService _accessService;
        /// <summary>
        /// Client-side record of the reserve; its IdPlan drives LoadVMAsync, and a non-blank
        /// Intitule takes precedence over the reserve's own in QuitusText.
        /// </summary>
        ClientReserve _clientReserve;
        string _quitusObservations;
        ClientViewModel _selectedContact;
        /// <summary>
        /// Company name read in LoadVMAsync; it stays null when the client reserve has no plan id
        /// or the company is not found, and QuitusText then shows "-".
        /// </summary>
        string _entrepriseName;
        #endregion

        #region Properties

        #region domain related

        public string QuitusObservations
        {
            get => _quitusObservations;
            set
            {
                _quitusObservations = value;
                OnPropertyChanged(nameof(QuitusObservations));
            }
        }

        public bool QuitusTextVisible => SelectedContact != null;

        /// <summary>
        /// Fills Wording.Business.quitusText with the contact identity, company name, reserve
        /// number and a label; a blank client-reserve Intitule such as "  " falls back to the
        /// reserve's Intitule, and a missing identity or company becomes "-".
        /// </summary>
        public string QuitusText => string.Format(
                Wording.Business.quitusText, 
                SelectedContact?.Model?.Identite ?? "-", 
                _entrepriseName ?? "-", 
                _reserve.Number, 
                !string.IsNullOrWhiteSpace(_clientReserve.Intitule) ? _clientReserve.Intitule : _reserve.Intitule);

        public ObservableCollectionExtended<ClientViewModelBase> AvailableContacts { get; set; }
        public ClientViewModel SelectedContact
        {
            get => _selectedContact;
            // Besides its own notification, refreshes ConfirmCommand so CanConfirm is
            // re-evaluated, and notifies the two quitus text properties that depend on the
            // selection.
            set
            {
                _selectedContact = value;
                OnPropertyChanged(nameof(SelectedContact));
                ConfirmCommand?.ChangeCanExecute();
                OnPropertyChanged(nameof(QuitusTextVisible));
                OnPropertyChanged(nameof(QuitusText));
            }
        }
        #endregion

        #region technical
        /// <summary>
        /// Shows "next" on the Info step because confirming there only advances to the Signature
        /// step.
        /// </summary>
        public override string ConfirmLabel => CurrentStep == ClientSignatureStep.Info ? Wording.Skeleton.next : Wording.Skeleton.validate;
        #endregion

        #endregion

        #region Ctor
        public QuitusClientSignatureViewModel(ClientReserve clientReserve, ReserveOprModel reserve, IReserveAccessService accessService)
            : base(QuitusSignatureMode.Client, reserve)
        {
            _clientReserve = clientReserve;
            _accessService = accessService;
            AvailableContacts = new ObservableCollectionExtended<ClientViewModelBase>();
        }
        #endregion

        #region Private
        /// <summary>
        /// Builds view models in a fixed order: managers, then owners with the plan's residence
        /// type, then tenants always as main residence. A status missing from the dictionary adds
        /// nothing, so an empty dictionary gives an empty list, and the 'as' casts pass null for
        /// entries of another type.
        /// </summary>
        async Task<IEnumerable<ClientViewModelBase>> GetClientsAsync(PlanInfos planInfos)
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(planInfos.IdParent);
            var contacts = planInfos?.GetAllContacts() ?? new Dictionary<ContactStatus, IEnumerable<ClientBase>>();

            var contactsVM = new List<ClientViewModelBase>();

            if (contacts.ContainsKey(ContactStatus.Gestionnaire))
            {
                contactsVM.AddRange(contacts[ContactStatus.Gestionnaire].Select(gest => new GestionnaireViewModel(gest as Gestionnaire, plan, _accessService) { Status = ContactStatus.Gestionnaire }));
            }
            if (contacts.ContainsKey(ContactStatus.Proprietaire))
            {
                contactsVM.AddRange(contacts[ContactStatus.Proprietaire].Select(prop => new ClientViewModel(prop as Client, plan, _accessService, planInfos.TypeResidence) { Status = ContactStatus.Proprietaire }));
            }
            if (contacts.ContainsKey(ContactStatus.Locataire))
            {
                contactsVM.AddRange(contacts[ContactStatus.Locataire].Select(loc => new ClientViewModel(loc as Client, plan, _accessService, TypeResidence.ResidencePrincipale) { Status = ContactStatus.Locataire }));
            }

            return contactsVM;
        }
        protected override async Task LoadVMAsync()
        {
            // Without a plan id nothing is loaded, so AvailableContacts stays empty and no contact
            // can be picked to pass the Info step.
            if (!string.IsNullOrEmpty(_clientReserve?.IdPlan))
            {
                var plan = await LazySerialization.GetAsync<PlanModel>(_clientReserve.IdPlan);

                if (plan != null)
                {
                    var planInfos = await plan.GetPlanInfosAsync();
                    AvailableContacts.AddRange(await GetClientsAsync(planInfos));
                }

                // The company is looked up even when the plan was not found.
                var entreprise = await LazySerialization.GetAsync<Models.EntrepriseModel>(_reserve.EntrepriseId);

                _entrepriseName = entreprise?.Nom;
            }
        }

        /// <summary>
        /// The first confirm only moves from Info to Signature; a later confirm runs the base
        /// confirmation.
        /// </summary>
        protected override async Task ConfirmAsync()
        {
            if (CurrentStep == ClientSignatureStep.Info)
            {
                CurrentStep = ClientSignatureStep.Signature;
            }
            else
            {
                await base.ConfirmAsync();
            }
        }

        /// <summary>
        /// On the Info step a contact must be chosen; other steps defer to the base rule.
        /// </summary>
        protected override bool CanConfirm() => CurrentStep == ClientSignatureStep.Info ? SelectedContact != null : base.CanConfirm();
        #endregion
    }
}
