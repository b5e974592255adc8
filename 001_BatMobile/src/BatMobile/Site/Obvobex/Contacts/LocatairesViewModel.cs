/*
 * Holds the editable list of tenants for a plan, built at construction from the plan infos'
 * additional tenants. Each add, edit or delete that completes is recorded as a history tuple.
 * ApplyLocatairesChanges later replays that history onto a PlanInfosEditor. Adds and deletes also
 * change planInfos.AdditionalLocataires at once, while edits only update the existing view model.
 * Edition goes through a popup that loops while a duplicate is found and the user chooses to keep
 * editing. UpdateIsEditable must be called with true before any command can run.
 */
using System;
using System.Collections.Generic;using System.Collections.ObjectModel;using System.Collections.Specialized;using System.Linq;using System.Threading.Tasks;
using BatMobile.Services;using BatMobile.Site.Clients;using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;using BatMobile.Site.Obvobex.Synchronization;using BatMobile.Skeleton;using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Save;using SolbeRia.PCL.SDK.Observable;using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Contacts
{
    public class LocatairesViewModel : ObservableObject
    {
        private PlanModel _plan;
        private PlanInfos _planInfos;
        /// <summary>
        /// Called after every completed add, edit or delete so the owner can react; it may be null.
        /// </summary>
        private Action _invokeValuesChanged;
        private PlanInfosEditor _planInfosEditor;
        /// <summary>
        /// Unload detaches this same stored handler, so it must not be recreated after
        /// subscription.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _locatairesCollectionChanged;

        protected IAccessService _accessService;
        protected bool _isEditable;

        /// <summary>
        /// Item1 is the affected or new client, Item2 the action, Item3 the client before a
        /// modification; Item3 is null for adds and deletes.
        /// </summary>
        public List<Tuple<Client, DocumentAction, Client>> LocatairesHistory { get; set; }
        public ObservableCollectionExtended<ClientViewModel> Locataires { get; set; }

        /// <summary>
        /// Nothing here clears the history, so adding and then deleting the same tenant still
        /// reports a change.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (LocatairesHistory == null)
                    return false;
                return LocatairesHistory.Any();
            }
        }

        public bool IsAnyLocataires =>
            Locataires.Any();

        /// <summary>
        /// Indicate if we are really on a shared area business to check
        /// This information is usefull for guest list management
        /// This class is not in OBVOBEX ediiton and access, so we need to store this information
        /// </summary>
        public virtual bool IsPartSharedAreas =>
            _planInfos.BienType == BienEnum.PARTIES_COMMUNES;

        public MutexAsyncCommand<ClientViewModel> DeleteLocataireCommand { get; set; }
        public MutexAsyncCommand AddLocataireCommand { get; set; }
        public MutexAsyncCommand<ClientViewModel> EditLocataireCommand { get; set; }

        /// <summary>
        /// The chained constructor runs first and creates Locataires, so the AddRange below raises
        /// the IsAnyLocataires notification. planInfos must not be null here, since its
        /// AdditionalLocataires is read.
        /// </summary>
        public LocatairesViewModel(PlanModel plan, PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged, IAccessService accessService)
            : this(invokeValuesChanged)
        {
            _plan = plan;
            _accessService = accessService;
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;

            Locataires.AddRange(_planInfos.AdditionalLocataires.Select(ic => new ClientViewModel(ic, plan, accessService, TypeResidence.ResidencePrincipale)
            { Status = ContactStatus.Locataire }));

            EditLocataireCommand = new MutexAsyncCommand<ClientViewModel>(EditLocataireAsync, (o) => _isEditable);

            // Adding is blocked on shared areas; RefreshOnTypeChanged re-evaluates this when the
            // property type changes.
            AddLocataireCommand = new MutexAsyncCommand(AddLocataireAsync, () => _isEditable && !IsPartSharedAreas);
        }

        /// <summary>
        /// Creates only the delete command, so the edit and add commands stay null; that is why the
        /// callers below use null-conditional calls.
        /// </summary>
        public LocatairesViewModel(Action invokeValuesChanged)
        {
            _invokeValuesChanged = invokeValuesChanged;
            // The handler is built before the collection exists so that the subscription just
            // after it has something to attach.
            _locatairesCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Locataires_CollectionChanged);
            Locataires = new ObservableCollectionExtended<ClientViewModel>();
            Locataires.CollectionChanged += _locatairesCollectionChanged.Handler;
            LocatairesHistory = new List<Tuple<Client, DocumentAction, Client>>();
            DeleteLocataireCommand = new MutexAsyncCommand<ClientViewModel>(DeleteLocataireAsync, (o) => _isEditable);
        }

        private void Locataires_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsAnyLocataires));
        }

        private void ApplyValuesChanged()
        {
            _invokeValuesChanged?.Invoke();
        }

        /// <summary>
        /// Returns true only when the popup is confirmed and no duplicate remains. If another
        /// tenant is equivalent, the user is asked: answering no reopens waiting on the same popup,
        /// and answering yes abandons with false. The popup is closed on every path.
        /// </summary>
        protected async Task<bool> LaunchClientEditionProcessAsync(ClientViewModel clientVM, Client originalModel)
        {
            var editionPopup = new ClientEditionPopup(clientVM, TypeResidence.ResidencePrincipale);
            await DisplayPopupService.Instance.PushPopupAsync(editionPopup);
            var result = await editionPopup.WaitForResultAsync();

            while (result)
            {
                // check if doublon
                if (Locataires.Where(p => p.Model.Equals(originalModel) == false)
                                            .Any(p => p.Model.IsEquivalentTo(clientVM.Model)))
                {
                    var infoMessageResult = await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no);
                    if (!infoMessageResult)
                        result = await editionPopup.WaitForResultAsync();
                    else
                    {
                        result = false;
                        break;
                    }
                }
                else
                    break;
            }

            await DisplayPopupService.Instance.ClosePopupAsync(editionPopup);
            return result;
        }

        /// <summary>
        /// _isEditable starts false, so every command stays disabled until this is called with
        /// true.
        /// </summary>
        public void UpdateIsEditable(bool value)
        {
            _isEditable = value;
            DeleteLocataireCommand?.ChangeCanExecute();
            EditLocataireCommand?.ChangeCanExecute();
            AddLocataireCommand?.ChangeCanExecute();
        }

        public void RefreshOnTypeChanged()
        {
            AddLocataireCommand?.ChangeCanExecute();
        }

        public void Unload()
        {
            Locataires.CollectionChanged -= _locatairesCollectionChanged.Handler;
        }
        /// <summary>
        /// Loads every tenant view model concurrently; without plan infos it does nothing.
        /// </summary>
        public async Task LoadVMAsync()
        {
            if (_planInfos != null)
            {
                var obvobexAccessTasks = Locataires.Select(loc => loc.LoadVMAsync()).ToList();
                await Task.WhenAll(obvobexAccessTasks);
            }
        }

        /// <summary>
        /// Apply modifications to the plan
        /// </summary>
        public virtual void ApplyLocatairesChanges(PlanInfosEditor planInfosEditor)
        {
            // History is replayed in insertion order. For example, adding A and then editing it
            // gives AddLocataire(A) followed by ModifyLocataire(new A, old A). Actions other than
            // these three are ignored.
            foreach (var historyItem in LocatairesHistory)
            {
                switch (historyItem.Item2)
                {
                    case DocumentAction.Modified:
                        planInfosEditor.ModifyLocataire(historyItem.Item1, historyItem.Item3);
                        break;
                    case DocumentAction.Added:
                        planInfosEditor.AddLocataire(historyItem.Item1);
                        break;
                    case DocumentAction.Deleted:
                        planInfosEditor.DeleteLocataire(historyItem.Item1);
                        break;
                }
            }
        }

        #region COMMANDS



        public async Task EditLocataireAsync(ClientViewModel locataire)
        {
            // The clone is edited, so cancelling the popup leaves the displayed tenant as it was.
            var editedLocataireVM = locataire.Clone();
            var result = await LaunchClientEditionProcessAsync(editedLocataireVM, locataire.ClientModel);

            if (result)
            {
                // The edited client comes first and the original second, matching the argument
                // order ModifyLocataire receives during replay.
                LocatairesHistory.Add(new Tuple<Client, DocumentAction, Client>(editedLocataireVM.ClientModel.Clone(), DocumentAction.Modified, locataire.ClientModel.Clone()));
                locataire.Copy(editedLocataireVM);
                ApplyValuesChanged();
            }
        }

        public async Task DeleteLocataireAsync(ClientViewModel Locataire)
        {
            // A null argument skips the confirmation and does nothing.
            var delete = Locataire != null;
            if (delete)
                delete = await ApplicationServices.Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no);

            if (delete)
            {
                LocatairesHistory.Add(new Tuple<Client, DocumentAction, Client>(Locataire.ClientModel.Clone(),
                    DocumentAction.Deleted, null));
                // The plan infos are updated immediately, on top of the Deleted entry that is
                // replayed later.
                _planInfos?.AdditionalLocataires.Remove(Locataire.ClientModel);
                Locataires.Remove(Locataire);
                ApplyValuesChanged();
            }
        }

        public async Task AddLocataireAsync()
        {
            // The new client gets a fresh id and is edited through a temporary view model; if the
            // popup is cancelled, nothing is recorded.
            Client newLocataire = new Client(IdFactory.CreateId(typeof(Client)));
            var result = await LaunchClientEditionProcessAsync(new ClientViewModel(newLocataire, _plan, _accessService, TypeResidence.ResidencePrincipale)
            { Status = ContactStatus.Locataire }, null);

            if (result)
            {
                LocatairesHistory.Add(new Tuple<Client, DocumentAction, Client>(newLocataire, DocumentAction.Added, null));
                _planInfos?.AdditionalLocataires.Add(newLocataire);
                // A second view model is created and loaded before insertion, so the list only
                // receives a loaded entry.
                ClientViewModel newClientVM = new ClientViewModel(newLocataire, _plan, _accessService, TypeResidence.ResidencePrincipale)
                { Status = ContactStatus.Locataire };
                await newClientVM.LoadVMAsync();
                Locataires.Add(newClientVM);
                ApplyValuesChanged();
            }
        }
        #endregion
    }
}
