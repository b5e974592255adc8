/*
 * Backs a plan information page with a view model that loads the plan's infos asynchronously, then
 * fills the delivery, reception and type strings, the root site's address and, for permitted
 * users, a contact list. Setters also raise change notifications for the properties derived from
 * them, so bindings such as IsAddressAvailable and DataNotAvailable stay in step. The GPS command
 * opens the address in the platform's maps application and is enabled only when the address has
 * resume text.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils;
using Humanizer;
using SolbeRia.PCL.SDK.Observable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils.Tracking;
using Rg.Plugins.Popup.Extensions;
using static BatMobile.Skeleton.Framework.PageSkeleton;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Clients;
using BatMobile.Site.Affectations;
using BatMobile.Skeleton.Users;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Plan.PlanInformation
{
    public partial class PlanInformationPage : PageSkeleton, ITrackablePage
    {
    }

    public class PlanInformationViewModel : PageSkeletonViewModelBase
    {
        private Decoupage.Model.PlanModel _plan;
        private Decoupage.Model.Infos.PlanInfos _planInfos;

        private Address _address;
        /// <summary>
        /// The setter also notifies IsAddressAvailable and re-queries OpenGPSCommand's CanExecute,
        /// because both depend on the address.
        /// </summary>
        public Address Address
        {
            get { return _address; }
            set {
                _address = value;
                OnPropertyChanged("Address");
                OnPropertyChanged("IsAddressAvailable");
                (OpenGPSCommand as Command)?.ChangeCanExecute();
            }
        }

        public bool IsAddressAvailable {
            get {
                // False both when Address is null and when it is empty, because a null result
                // compared with false is false.
                return Address?.IsEmpty() == false;
            }
        }

        private bool _dataAvailable;
        public bool DataAvailable
        {
            get
            {
                return _dataAvailable;
            }
            set
            {
                _dataAvailable = value;
                // DataNotAvailable is derived from this value, so it is notified along with it.
                OnPropertyChanged("DataAvailable");
                OnPropertyChanged("DataNotAvailable");
            }
        }

        public bool DataNotAvailable
        {
            get
            {
                return !DataAvailable;
            }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private string _receptionState;
        public string ReceptionState
        {
            get { return _receptionState; }
            set
            {
                _receptionState = value;
                OnPropertyChanged("ReceptionState");
            }
        }

        private string _livraisonState;
        public string LivraisonState
        {
            get { return _livraisonState; }
            set
            {
                _livraisonState = value;
                OnPropertyChanged("LivraisonState");
            }
        }

        public ObservableCollectionExtended<ClientFinalViewModelBase> Contacts { get; set; }

        /// <summary>
        /// Returns the no-contacts wording when Contacts is null or empty; because the text is
        /// computed, loading notifies LabelContact explicitly after filling the list.
        /// </summary>
        public string LabelContact
        {
            get
            {
                if (Contacts?.Any() ?? false)
                    return Wording.Business.contacts;
                return Wording.Business.noContacts;
            }
        }

        public override string Title => Wording.Business.planInfosTitle;

        /// <summary>
        /// Null until both the plan and its infos are available.
        /// </summary>
        public override string NavigationId => _plan?.PlanInfos?.Id;

        public ICommand OpenGPSCommand { get; set; }

        public PlanInformationViewModel(Decoupage.Model.PlanModel plan) : base(true)
        {
            _plan = plan;
            Contacts = new ObservableCollectionExtended<ClientFinalViewModelBase>();
            // CanExecute depends on Address.Resume, and the Address setter calls ChangeCanExecute
            // so the button state follows each new address.
            OpenGPSCommand = new Command(OpenGPSAsync, () => { return !string.IsNullOrEmpty(Address?.Resume); });
        }

        void OpenGPSAsync()
        {
            string url = string.Empty;
            switch (Device.RuntimePlatform)
            {
                // On iOS, spaces in the resume text become '+' so that it fits the query string.
                case Device.iOS:
                    url = String.Format("http://maps.apple.com/maps?q={0}", Address?.Resume.Replace(" ", "+"));
                    break;
                case Device.Android:
                    url = String.Format("http://maps.google.com/maps?q={0}", Address);
                    break;
            }
            Device.OpenUri(new Uri(url));
        }
        private void SetReceptionState(Decoupage.Model.Infos.PlanInfos planInfos)
        {
            if (_planInfos.IsReceived)
            {
                var state = Wording.Business.planReceived;
                // The reception date is appended only when the date mode is Date, using the
                // current culture's long date pattern.
                if (_planInfos.DateReceptionMode == Decoupage.Model.Infos.DateModes.Date)
                    state += " " + $"{_planInfos.DateReception:D}";
                ReceptionState = state;
            }
            else
            {
                ReceptionState = Wording.Business.planNoReceived;
            }
        }

        private void SetLivraisonState(Decoupage.Model.Infos.PlanInfos planInfos)
        {
            if (_planInfos.IsDelivered)
            {
                var state = Wording.Business.planDelivered;
                // The delivery date is written as day, full month name and four-digit year.
                if (_planInfos.DateLivraisonMode == Decoupage.Model.Infos.DateModes.Date)
                    state += " " + $"{_planInfos.DateLivraison:dd MMMM yyyy}";
                LivraisonState = state;
            }
            else
            {
                LivraisonState = Wording.Business.planNoDelivered;
            }
        }

        private void SetType(Decoupage.Model.Infos.PlanInfos planInfos)
        {
            // Combines the bien type text, the number label and the bien number into a single
            // display string.
            Type = $"{_planInfos.GetBienTypeString()} {Wording.Skeleton.number}{_planInfos.BienNumber}";
        }

        protected override async Task LoadVMAsync(Skeleton.Navigation.INavigationParameter initData, CancellationToken ct = default)
        {
            // With no plan, _planInfos stays null and the page is marked as having no data.
            if(_plan != null)
                _planInfos = await _plan.GetPlanInfosAsync();

            DataAvailable = (_planInfos != null);
            if (_planInfos == null)
                return;

            SetLivraisonState(_planInfos);
            SetReceptionState(_planInfos);
            SetType(_planInfos);
            // The root site is read from lazy serialization by the infos' root id, and the
            // null-conditional chain yields a null address when any part is missing.
            var site = await GetRootAsync(_planInfos);
            Address = site?.SiteInfos?.Address;
            IEnumerable<ClientFinalViewModelBase> contacts = new List<ClientFinalViewModelBase>();

            // Contacts load only when the current user holds the contacts access right on the
            // site's affectations or is a subcontractor; the right check is evaluated first.
            if (await (await site.GetAffectationsAsync()).CheckRightAsync(Session.CurrentUser, ApplicationRights.OBVOBEX_contacts_access) || Session.CurrentUser.IsSubcontractor())
            {
                // The view models are built on a background task and added to the observable
                // collection after the await returns.
                await Task.Run(() => 
                {
                    contacts = GetClients();
                });
                Contacts.AddRange(contacts);
            }
            OnPropertyChanged("LabelContact");
        }
        /// <summary>
        /// Groups are added in a fixed order of managers, then owners, then tenants, and any status
        /// missing from the dictionary is skipped.
        /// </summary>
        protected IEnumerable<ClientFinalViewModelBase> GetClients()
        {
            var lContacts = _planInfos.GetAllContacts();
            var list = new List<ClientFinalViewModelBase>();
            if (lContacts.ContainsKey(ContactStatus.Gestionnaire))
                list.AddRange(lContacts[ContactStatus.Gestionnaire].Select(
                    gest => new GestionnaireViewModel(gest as Gestionnaire, null, null) { Status = ContactStatus.Gestionnaire }));
            if (lContacts.ContainsKey(ContactStatus.Proprietaire))
                list.AddRange(lContacts[ContactStatus.Proprietaire].Select(
                    prop => new ClientViewModel(prop as Client, null, null) { Status = ContactStatus.Proprietaire }));
            if (lContacts.ContainsKey(ContactStatus.Locataire))
                list.AddRange(lContacts[ContactStatus.Locataire].Select(
                    loc => new ClientViewModel(loc as Client, null, null) { Status = ContactStatus.Locataire }));
            return list;
        }
        /// <summary>
        /// pi.IdRoot is the key under which the root site model is stored.
        /// </summary>
        protected async Task<Site.SiteModel> GetRootAsync(Decoupage.Model.Infos.PlanInfos pi)
        {
            return await Skeleton.Save.LazySerialization.GetAsync<Site.SiteModel>(pi.IdRoot);
        }
    }
}
