/*
 * Builds a section-level summary tab from the information of every plan under that section.
 * UpdateAllValuesAsync loads the section's PlanModel children and fetches all their PlanInfos
 * concurrently. It folds each field across the plans with ObvobexTools.CopyIfEquals and raises
 * change notifications. It then passes the same array to UpdateContactsAsync, which gathers each
 * plan's contacts by status, combines them into one list and pushes it to the tab. The per-field
 * initialization flags are instance state shared by the fold, so each update resets them before
 * merging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton.Utils;

namespace BatMobile.Site.Obvobex.Synthese
{
    public class SectionSyntheseTabViewModel : SyntheseTabViewModel
    {
        /// <summary>
        /// Each flag is passed by ref to CopyIfEquals together with the field it guards, and it is
        /// cleared at the start of every UpdateAllValuesAsync.
        /// </summary>
        private bool _isReceivedInitialized = false;
        private bool _isDeliveredInitialized = false;
        private bool _dateReceptionInitialized = false;
        private bool _dateReceptionModeInitialized = false;
        private bool _dateLivraisonInitialized = false;
        private bool _dateLivraisonModeInitialized = false;
        private bool _bienTypeInitialized = false;

        #region Constructors

        /// <summary>
        /// Always reports true, and the setter ignores any assigned value.
        /// </summary>
        public override bool DataAvailable { get => true; set { } }

        public SectionSyntheseTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService) { }

        #endregion

        protected async Task UpdateContactsAsync(IEnumerable<PlanInfos> plansInfos)
        {
            // Contacts are built only when the rights check on the root site passes, otherwise the
            // contacts list is left untouched.
            SiteModel site = await GetRootAsync();
            IEnumerable<ClientViewModelBase> contacts = new List<ClientViewModelBase>();
            if (await CheckUserContactsRightAsync(site))
            {
                // Yields one status-to-clients dictionary per plan, in the order of plansInfos.
                IEnumerable<Dictionary<ContactStatus, IEnumerable<ClientBase>>> clients = await plansInfos.SelectAsync(planInfos => GetAvailableClientsAsync(planInfos));
                // Plans with no entry for this status give null and are filtered out, so they add
                // nothing to what KeepSharedItems receives. Cast<Client> throws when ToList
                // enumerates a non-Client element. Locataire and Gestionnaire follow the same
                // pattern, and Gestionnaire uses its own comparer.
                var proprietaires = clients.Select(pi => { IEnumerable<ClientBase> presylist; return pi.TryGetValue(ContactStatus.Proprietaire, out presylist) ? presylist.Cast<Client>().ToList() : null; }).Where(val => val != null).ToList().KeepSharedItems(new ClientBaseComparer());
                var locataires = clients.Select(pi => { IEnumerable<ClientBase> presylist; return pi.TryGetValue(ContactStatus.Locataire, out presylist) ? presylist.Cast<Client>().ToList() : null; }).Where(val => val != null).ToList().KeepSharedItems(new ClientBaseComparer());
                var gestionnaires = clients.Select(pi => { IEnumerable<ClientBase> presylist; return pi.TryGetValue(ContactStatus.Gestionnaire, out presylist) ? presylist.Cast<Gestionnaire>().ToList() : null; }).Where(val => val != null).ToList().KeepSharedItems(new ProfessionalClientComparer());

                IEnumerable<ClientBase> propertyManagementCompanies = new List<ClientBase>();
                IEnumerable<ClientBase> coOwnershipBoardMembers = new List<ClientBase>();
                IEnumerable<ClientBase> projectManagerClients = new List<ClientBase>();

                // These three statuses are read only from the first plan's dictionary. They stay
                // as empty lists when there are no plans or when the key is missing.
                if (clients.Any())
                {
                    propertyManagementCompanies = clients.First().TryGetValue(ContactStatus.PropertyManagementCompany, out IEnumerable<ClientBase> propertyMCs) ? propertyMCs.ToList() : propertyManagementCompanies;
                    coOwnershipBoardMembers = clients.First().TryGetValue(ContactStatus.CoOwnershipMember, out IEnumerable<ClientBase> cobms) ? cobms.ToList() : coOwnershipBoardMembers;
                    projectManagerClients = clients.First().TryGetValue(ContactStatus.ProjectManager, out IEnumerable<ClientBase> projectMCs) ? projectMCs.ToList() : projectManagerClients;
                }

                // Starts at Location with the flag cleared, so an empty plansInfos leaves Location
                // as the value passed to GetClientsAsync.
                TypeResidence typeResidence = TypeResidence.Location;
                bool typeResidenceInit = false;
                foreach (PlanInfos planInfos in plansInfos)
                {
                    typeResidence = ObvobexTools.CopyIfEquals(typeResidence, planInfos.TypeResidence, ref typeResidenceInit);
                }

                // All six statuses are always present in the dictionary, even when their list is
                // empty.
                contacts = await GetClientsAsync(null, new Dictionary<ContactStatus, IEnumerable<ClientBase>>
                {
                    { ContactStatus.Proprietaire, proprietaires },
                    { ContactStatus.Locataire, locataires },
                    { ContactStatus.Gestionnaire, gestionnaires },
                    { ContactStatus.PropertyManagementCompany, propertyManagementCompanies },
                    { ContactStatus.CoOwnershipMember, coOwnershipBoardMembers },
                    { ContactStatus.ProjectManager, projectManagerClients }
                }, typeResidence);

                UpdateContactsList(contacts);
            }
        }

        public override async Task UpdateAllValuesAsync()
        {
            // _partModel must be a SectionBaseModel, because the as cast yields null otherwise and
            // this call then throws.
            List<PlanModel> plans = await (_partModel as SectionBaseModel).GetChildrenOfTypeAsync<PlanModel>();
            // All plan fetches start before any is awaited, and Task.WhenAll returns the results
            // in the same order as plans.
            List<Task<PlanInfos>> planInfoTask = plans.Select(plan => plan.GetPlanInfosAsync()).ToList();

            PlanInfos[] plansInfos = await Task.WhenAll(planInfoTask);
            // The flags, and the two values merged without a flag, are reset here, so each call
            // merges only the values of the current plans.
            _isReceivedInitialized = _isDeliveredInitialized = _dateReceptionInitialized = _dateReceptionModeInitialized = _dateLivraisonInitialized = _dateLivraisonModeInitialized = _bienTypeInitialized = false;
            _bienNumber = _bienString = null;
            foreach (PlanInfos planInfos in plansInfos)
            {
                _isReceived = ObvobexTools.CopyIfEquals(_isReceived, planInfos.IsReceived, ref _isReceivedInitialized);
                _isDelivered = ObvobexTools.CopyIfEquals(_isDelivered, planInfos.IsDelivered, ref _isDeliveredInitialized);
                _dateReception = ObvobexTools.CopyIfEquals(_dateReception, planInfos.DateReception, ref _dateReceptionInitialized);
                _dateReceptionMode = ObvobexTools.CopyIfEquals(_dateReceptionMode, planInfos.DateReceptionMode, ref _dateReceptionModeInitialized);
                _dateLivraison = ObvobexTools.CopyIfEquals(_dateLivraison, planInfos.DateLivraison, ref _dateLivraisonInitialized);
                _dateLivraisonMode = ObvobexTools.CopyIfEquals(_dateLivraisonMode, planInfos.DateLivraisonMode, ref _dateLivraisonModeInitialized);
                _bienNumber = ObvobexTools.CopyIfEquals(_bienNumber, planInfos.BienNumber);
                _bienString = ObvobexTools.CopyIfEquals(_bienString, planInfos.BienString);
                _bienType = ObvobexTools.CopyIfEquals(_bienType, planInfos.BienType, ref _bienTypeInitialized);
            }

            // These notifications are raised after the merge, so bound views read the merged
            // values.
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(LivraisonState));
            OnPropertyChanged(nameof(ReceptionState));

            // Contacts are refreshed last and from the same PlanInfos array, so no plan is fetched
            // a second time.
            await UpdateContactsAsync(plansInfos);
        }
    }
}
