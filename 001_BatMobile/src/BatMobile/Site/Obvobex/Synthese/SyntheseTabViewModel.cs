/*
 * Builds the read-only summary tab for one plan part, holding the property type and number, the
 * delivery and reception states, the site address and the list of contacts. LoadVMAsync loads the
 * root site and its address, then UpdateAllValuesAsync copies the values from _planInfos into the
 * backing fields and refreshes the contacts. Contacts are loaded only when the current user passes
 * CheckUserContactsRightAsync, and GetClientsAsync turns each group into a view model for that
 * kind of contact. OpenGPSAsync opens the address in the device's map app, with a browser map link
 * as fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Utils;
using BatMobile.Site.Clients;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models;
using BatMobile.Structure.Models.Affectations;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton.Users;
using BatMobile.Wording;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex.Synthese
{
    public class SyntheseTabViewModel : TabViewModelBase
    {
        #region Vars
        
        private Address _address;
        
        private bool _dataAvailable;

        protected DateTime? _dateLivraison;
        protected DateTime? _dateReception;
        protected DateModes _dateLivraisonMode;
        protected DateModes _dateReceptionMode;
        protected bool _isDelivered;
        protected bool _isReceived;
        protected string _bienNumber;
        protected string _bienString;
        protected BienEnum _bienType;

        #endregion
        
        #region Props

        /// <summary>
        /// Setting the address also refreshes IsAddressAvailable and the GPS command's can-execute
        /// state; the null-conditional skips that refresh while the command does not exist yet.
        /// </summary>
        public Address Address {
            get => _address; 
            set {
                _address = value;
                OnPropertyChanged(nameof(Address));
                OnPropertyChanged(nameof(IsAddressAvailable));
                OpenGPSCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// A null address gives false, because the null-conditional yields null and the coalesce
        /// turns it into false.
        /// </summary>
        public bool IsAddressAvailable => !Address?.IsEmpty() ?? false;
        
        /// <summary>
        /// With BienType OTHER, BienString "Cave" and BienNumber "12", this gives "Cave " followed
        /// by the localized number label and then "12".
        /// </summary>
        public string Type => GetBienTypeString() + " " + Wording.Skeleton.number + BienNumber;

        public BienEnum BienType {
            get => _bienType;
            set{
                _bienType = value;
                OnPropertyChanged(nameof(BienType));
                OnPropertyChanged(nameof(Type));
            }
        }

        public string BienString {
            get => _bienString;
            set{
                _bienString = value;
                OnPropertyChanged(nameof(BienString));
                OnPropertyChanged(nameof(Type));
            }
        }

        public string BienNumber {
            get => _bienNumber;
            set{
                _bienNumber = value;
                OnPropertyChanged(nameof(BienNumber));
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Adds the long date ("D" format, culture dependent) only when the plan is received, the
        /// mode is Date and a date is set; otherwise a received plan shows only the received label.
        /// </summary>
        public string ReceptionState{
            get {
                if (IsReceived) {
                    string retour = Business.planReceived;
                    if (DateReceptionMode == DateModes.Date && DateReception != null) {
                        retour += " - " + $"{DateReception:D}";
                    }
                    return retour;
                }

                return Business.planNoReceived;
            }
        }
        /// <summary>
        /// Works the same way as ReceptionState, using the delivery flag, delivery mode and
        /// delivery date.
        /// </summary>
        public string LivraisonState{
            get {
                if (IsDelivered) {
                    string retour = Business.planDelivered;
                    if (DateLivraisonMode == DateModes.Date && DateLivraison != null) {
                        retour += " - " + $"{DateLivraison:D}";
                    }
                    return retour;
                }

                return Business.planNoDelivered;
            }
        }

        /// <summary>
        /// This setter and the ones below raise LivraisonState or ReceptionState as well, since
        /// those texts are built from these values.
        /// </summary>
        public bool IsDelivered {
            get => _isDelivered;
            set {
                _isDelivered = value;
                OnPropertyChanged(nameof(IsDelivered));
                OnPropertyChanged(nameof(LivraisonState));
            }
        }

        public DateModes DateLivraisonMode {
            get => _dateLivraisonMode;
            set {
                _dateLivraisonMode = value;
                OnPropertyChanged(nameof(DateLivraisonMode));
                OnPropertyChanged(nameof(LivraisonState));
            }
        }

        public DateTime? DateLivraison {
            get => _dateLivraison;
            set{
                _dateLivraison = value;
                OnPropertyChanged(nameof(DateLivraison));
                OnPropertyChanged(nameof(LivraisonState));
            }
        }

        public bool IsReceived {
            get => _isReceived;
            set {
                _isReceived = value;
                OnPropertyChanged(nameof(IsReceived));
                OnPropertyChanged(nameof(ReceptionState));
            }
        }

        public DateModes DateReceptionMode {
            get => _dateReceptionMode;
            set {
                _dateReceptionMode = value;
                OnPropertyChanged(nameof(DateReceptionMode));
                OnPropertyChanged(nameof(ReceptionState));
            }
        }

        public DateTime? DateReception {
            get => _dateReception;
            set{
                _dateReception = value;
                OnPropertyChanged(nameof(DateReception));
                OnPropertyChanged(nameof(ReceptionState));
            }
        }

        public ObservableCollectionExtended<ClientViewModelBase> Contacts { get; set; }

        /// <summary>
        /// Both a null and an empty collection give the no-contacts label; UpdateContactsList
        /// raises this property after each refill.
        /// </summary>
        public string LabelContact => (Contacts?.Any() ?? false) ? Business.contacts : Business.noContacts;

        /// <summary>
        /// Setting this also raises DataNotAvailable, so the view can bind to either one.
        /// </summary>
        public virtual bool DataAvailable {
            get => _dataAvailable;
            set {
                _dataAvailable = value; 
                OnPropertyChanged(nameof(DataAvailable));
                OnPropertyChanged(nameof(DataNotAvailable));
            }
        }

        public bool DataNotAvailable => !DataAvailable;
        
        public MutexAsyncCommand OpenGPSCommand { get; set; }
        #endregion

        #region Methods

        #region Constructeur / Initialize
        
        public SyntheseTabViewModel (PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService)
            : base (part, planInfos, planInfosEditor, accessService) {
        }

        public SyntheseTabViewModel(PartBaseModel part, IAccessService accessService)
            : base(part, accessService){
        }
        
        protected override void Initialize(){
            Contacts = new ObservableCollectionExtended<ClientViewModelBase>();

            // The command can run only when the address has a non-empty Resume, which is a
            // stricter test than IsAddressAvailable.
            OpenGPSCommand = new MutexAsyncCommand(OpenGPSAsync, ()=>!string.IsNullOrEmpty(Address?.Resume));
        }
        
        #endregion

        
        #region Async Tasks
        private async Task OpenGPSAsync()
        {
            try
            {
                // Looks the place up from postal code, city and street through Xamarin.Essentials
                // Map; any exception from this call switches to the URI fallback below.
                await Map.OpenAsync(new Placemark()
                {
                    PostalCode = Address.ZipCode,
                    Locality = Address.City,
                    Thoroughfare = Address.NumAndStreet
                });
            }
            catch (Exception)
            {
                string uri = string.Empty;

                // On platforms other than iOS and Android the uri stays empty, and the launcher is
                // still asked whether it can open it.
                switch (Device.RuntimePlatform)
                {
                    case "iOS":
                        // Spaces become plus signs so the address can be used as the q parameter
                        // of the query string.
                        uri = string.Format("http://maps.apple.com/maps?q={0}", Address?.Resume.Replace(" ", "+"));
                        break;
                    case "Android":
                        uri = string.Format("http://maps.google.com/maps?q={0}", Address);
                        break;
                }

                // The link opens only when the launcher says it can handle it; otherwise the
                // method ends with no message.
                if (await Launcher.CanOpenAsync(uri)) {
                    await Launcher.OpenAsync(uri);
                }
            }
        }

        /// <summary>
        /// If the user fails the rights check, the current Contacts list is left as it was, not
        /// cleared.
        /// </summary>
        protected async Task UpdateContactsAsync(){
            SiteModel site = await GetRootAsync();
            IEnumerable<ClientViewModelBase> contacts = new List<ClientViewModelBase>();
            
            if (await CheckUserContactsRightAsync(site)) {
                contacts = await GetAvailableContactsAsync(_planInfos);
                UpdateContactsList(contacts);
            }
        }

        protected async Task<bool> CheckUserContactsRightAsync(SiteModel site) {
            // The stored right is checked first, and because || short-circuits, the subcontractor
            // test runs only when that right is missing.
            return await SitesStructureManager.LocalInstance.CheckRightAsync(site, Session.CurrentUser, ApplicationRights.OBVOBEX_contacts_access)
                   || Session.CurrentUser.IsSubcontractor();
        }

        /// <summary>
        /// Clear then AddRange refills the same collection instance, so bindings keep their
        /// reference, and LabelContact is raised afterwards.
        /// </summary>
        protected void UpdateContactsList(IEnumerable<ClientViewModelBase> contacts) {
            Contacts.Clear();
            Contacts.AddRange(contacts);
            OnPropertyChanged(nameof(LabelContact));
        }

        /// <summary>
        /// Chooses the contact dictionary from the user's role and builds view models from it,
        /// using the plan's residence type.
        /// </summary>
        protected async Task<IEnumerable<ClientViewModelBase>> GetAvailableContactsAsync(PlanInfos planInfos)
            => await GetClientsAsync(planInfos, await GetAvailableClientsAsync(planInfos), planInfos.TypeResidence);
        
        protected async Task<Dictionary<ContactStatus, IEnumerable<ClientBase>>> GetAvailableClientsAsync(PlanInfos planInfos){
            // Subcontractors get the restricted set and everyone else gets the full set.
            Dictionary<ContactStatus, IEnumerable<ClientBase>> contacts = 
                (Session.CurrentUser.IsSubcontractor())  ? planInfos.GetRestrictedContacts() : planInfos.GetAllContacts();
            
            // Shared-area contacts are added from the root site only for common parts.
            if (planInfos.BienType == BienEnum.PARTIES_COMMUNES) {
                SiteModel site = await SitesAccessor.GetSiteAsync(planInfos.IdRoot);
                SharedAreasContacts sharedAreasContacts = await site.GetSharedAreasContactsAsync();
                // Dictionary.Add throws on a duplicate key, so the dictionary returned above must
                // not already contain these three statuses.
                contacts.Add(ContactStatus.PropertyManagementCompany, sharedAreasContacts.PropertyManagementCompanies);
                contacts.Add(ContactStatus.CoOwnershipMember, sharedAreasContacts.CoOwnershipBoardMembers);
                contacts.Add(ContactStatus.ProjectManager, sharedAreasContacts.ProjectManagerClients);
            }

            return contacts;
        }

        protected async Task<IEnumerable<ClientViewModelBase>> GetAllClientsAsync(PlanInfos planInfos, TypeResidence typeResidence)
            => await GetClientsAsync(planInfos, planInfos.GetAllContacts(), typeResidence);

        protected async Task<IEnumerable<ClientViewModelBase>> GetRestrictedClientsAsync(PlanInfos planInfos)
            => await GetClientsAsync(planInfos, planInfos.GetRestrictedContacts(), planInfos.TypeResidence);

        protected async Task<IEnumerable<ClientViewModelBase>> GetClientsAsync(
            PlanInfos planInfos, 
            Dictionary<ContactStatus, IEnumerable<ClientBase>> contacts,
            TypeResidence typeResidence)
        {
            // The parent plan is loaded once and passed to the manager, owner and tenant view
            // models; a null planInfos passes a null id.
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(planInfos?.IdParent);
            // The list is filled in a fixed order: managers, owners, tenants, management
            // companies, board members, project managers.
            List<ClientViewModelBase> contactsVM = new List<ClientViewModelBase>();

            if (contacts.ContainsKey(ContactStatus.Gestionnaire)) {
                // Each element is cast with as, so an element of another type reaches the view
                // model as null.
                contactsVM.AddRange(contacts[ContactStatus.Gestionnaire]
                    .Select(gest => new GestionnaireViewModel(gest as Gestionnaire, plan, _accessService) { Status = ContactStatus.Gestionnaire }));
            }

            if (contacts.ContainsKey(ContactStatus.Proprietaire)) {
                // Only owners receive the residence type, and Status is set explicitly for the
                // first three groups only.
                contactsVM.AddRange(contacts[ContactStatus.Proprietaire]
                    .Select(prop => new ClientViewModel(prop as Client, plan, _accessService, typeResidence) { Status = ContactStatus.Proprietaire }));
            }

            if (contacts.ContainsKey(ContactStatus.Locataire)) {
                contactsVM.AddRange(contacts[ContactStatus.Locataire]
                    .Select(loc => new ClientViewModel(loc as Client, plan, _accessService) { Status = ContactStatus.Locataire }));
            }

            // The last three groups use their own view model types, without the plan and without a
            // Status assignment.
            if (contacts.ContainsKey(ContactStatus.PropertyManagementCompany)) {
                contactsVM.AddRange(contacts[ContactStatus.PropertyManagementCompany]
                    .Select(loc => new PropertyManagementCompanyViewModel(loc as PropertyManagementCompany, _accessService)));
            }

            if (contacts.ContainsKey(ContactStatus.CoOwnershipMember)) {
                contactsVM.AddRange(contacts[ContactStatus.CoOwnershipMember]
                    .Select(loc => new CoOwnershipBoardMemberViewModel(loc as CoOwnershipBoardMember)));
            }

            if (contacts.ContainsKey(ContactStatus.ProjectManager)) {
                contactsVM.AddRange(contacts[ContactStatus.ProjectManager]
                    .Select(loc => new ProjectManagerClientViewModel(loc as ProjectManagerClient, _accessService)));
            }

            return contactsVM;
        }
        
        /// <summary>
        /// Loads the root site of the current part by its IdRoot.
        /// </summary>
        protected async Task<SiteModel> GetRootAsync()
            => await LazySerialization.GetAsync<SiteModel>(_partModel.IdRoot);

        protected override async Task LoadVMAsync()
        {
            // DataAvailable is set before any await, so the view can switch state before the site
            // has loaded.
            DataAvailable = _planInfos != null;
            SiteModel site = await GetRootAsync();
            
            // Address becomes null when the site or its infos are missing, which also disables the
            // GPS command.
            Address = site != null ? (await site.GetSiteInfosAsync())?.Address : null;
            
            await UpdateAllValuesAsync();
        }
        #endregion

        protected string GetBienTypeString()
        {
            // A null BienString or a null enum text becomes an empty string, so Type never
            // contains "null".
            return (BienType == BienEnum.OTHER ? BienString : BienType.ValueToString("")) ?? string.Empty;
        }

        
        #region Methods
        /// <summary>
        /// Writes straight to the backing fields so that each setter does not raise its own
        /// notifications, then raises only Type, LivraisonState and ReceptionState. Bindings to the
        /// single properties, such as IsDelivered, are therefore not notified here. It does nothing
        /// when _planInfos is null.
        /// </summary>
        public virtual async Task UpdateAllValuesAsync()
        {
            if (_planInfos != null)
            {
                _dateReception = _planInfos.DateReception;
                _dateLivraison = _planInfos.DateLivraison;
                _isReceived = _planInfos.IsReceived;
                _isDelivered = _planInfos.IsDelivered;
                _dateReceptionMode = _planInfos.DateReceptionMode;
                _dateLivraisonMode = _planInfos.DateLivraisonMode;
                _bienType = _planInfos.BienType;
                _bienString = _planInfos.BienString;
                // A null number is stored as an empty string so that Type ends cleanly.
                _bienNumber = _planInfos.BienNumber ?? string.Empty;
                
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(LivraisonState));
                OnPropertyChanged(nameof(ReceptionState));
                await UpdateContactsAsync();
            }
        }

        /// <summary>
        /// The summary has no editable fields, so it never reports pending changes.
        /// </summary>
        public override bool HasChanged(PlanInfos source)
        {
            return false;
        }

        /// <summary>
        /// Validation always succeeds at once, since there is nothing to save.
        /// </summary>
        public override Task ValidateEditionAsync(PlanInfos source)
        {
            return Task.FromResult(true);
        }
        #endregion
        #endregion
    }
}
