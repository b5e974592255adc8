/*
 * Keeps an editable list of a plan's owner contacts, shown as ClientViewModel items, and records
 * each accepted add, edit or delete as a tuple in ProprietairesHistory. The full constructor
 * chains to the short one, which creates the collection, the history and the delete command. It
 * then fills the list from AdditionalProprietaires and builds the add and edit commands. Adding
 * and editing both go through LaunchClientEditionProcessAsync, which keeps the popup open while
 * the result duplicates another owner. ApplyProprietairesChanges later replays the history onto a
 * PlanInfosEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Specialized;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using Humanizer;
using BatMobile.Site.Clients;
using BatMobile.Skeleton.Edition;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex.Contacts
{
    public class ProprietairesViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        private PlanModel _plan;
        private Action _invokeValuesChanged;
        private PlanInfosEditor _planInfosEditor;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _proprietairesCollectionChanged;

        #region Properties

        /// <summary>
        /// Each entry is (client after the change, action, client before the change); the third
        /// item is only set for Modified and is null for Added and Deleted.
        /// </summary>
        public List<Tuple<Client, DocumentAction, Client>> ProprietairesHistory { get; set; }
        public ObservableCollectionExtended<ClientViewModel> Proprietaires { get; set; }

        /// <summary>
        /// True as soon as any change has been recorded, even if a later change undoes it; false
        /// when the history is null or empty.
        /// </summary>
        public bool HasChanged => ProprietairesHistory?.Any() == true;
        public bool IsAnyProprietaires => Proprietaires.Any();

        /// <summary>
        /// Reads _planInfos, which only the full constructor assigns; derived classes can override
        /// this.
        /// </summary>
        public virtual bool IsPartSharedAreas => _planInfos.BienType == BienEnum.PARTIES_COMMUNES;
        #endregion

        #region Commands
        public MutexAsyncCommand<ClientViewModel> DeleteProprietaireCommand { get; set; }
        public MutexAsyncCommand AddProprietaireCommand { get; set; }
        public MutexAsyncCommand<ClientViewModel> EditProprietaireCommand { get; set; }
        #endregion
        protected IAccessService _accessService;
        protected bool _isEditable;
        protected PlanInfos _planInfos;

        /// <summary>
        /// The chained constructor runs first, so Proprietaires and the delete command already
        /// exist when the list is filled here.
        /// </summary>
        public ProprietairesViewModel(PlanModel plan, PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged, IAccessService accessService) : this(invokeValuesChanged, accessService)
        {
            _plan = plan;
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;
            // Owners already on the plan are wrapped without adding history entries, so loading
            // alone leaves HasChanged false.
            Proprietaires.AddRange(_planInfos.AdditionalProprietaires.Select(ic => 
            new ClientViewModel(ic, plan, accessService, _planInfos.TypeResidence
            ) { Status = ContactStatus.Proprietaire }));

            EditProprietaireCommand = new MutexAsyncCommand<ClientViewModel>(cvm => EditProprietaireAsync(cvm, planInfos.TypeResidence),
                o => _isEditable);
            // Adding is disabled for shared areas; RefreshOnTypeChanged re-queries this predicate
            // when the property type changes.
            AddProprietaireCommand = new MutexAsyncCommand(() => AddProprietaireAsync(planInfos.TypeResidence),
               () => _isEditable && !IsPartSharedAreas);
        }

        public ProprietairesViewModel(Action invokeValuesChanged, IAccessService accessService)
        {
            _accessService = accessService;

            _invokeValuesChanged = invokeValuesChanged;
            // Kept in a field so Unload can remove this same handler instance.
            _proprietairesCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Proprietaires_CollectionChanged);

            Proprietaires = new ObservableCollectionExtended<ClientViewModel>();
            Proprietaires.CollectionChanged += _proprietairesCollectionChanged.Handler;
            ProprietairesHistory = new List<Tuple<Client, DocumentAction, Client>>();

            DeleteProprietaireCommand = new MutexAsyncCommand<ClientViewModel>(DeleteProprietaireAsync, o => _isEditable);
        }

        private void Proprietaires_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsAnyProprietaires));
        }

        private void ApplyValuesChanged()
        {
            _invokeValuesChanged?.Invoke();
        }

        /// <summary>
        /// Returns true only when the user confirms and the result is not equivalent to another
        /// owner. originalModel excludes the owner being edited from the duplicate check; it is
        /// null when adding, so every existing owner is compared.
        /// </summary>
        protected async Task<bool> LaunchClientEditionProcessAsync(ClientViewModel clientVM, Client originalModel, TypeResidence typeResidence)
        {
            ClientEditionPopup editionPopup = new ClientEditionPopup(clientVM, typeResidence);

            await DisplayPopupService.Instance.PushPopupAsync(editionPopup);

            bool result = await editionPopup.WaitForResultAsync();
            while (result)
            {
                if (!Proprietaires.Where(p => !p.Model.Equals(originalModel)).Any(p => p.Model.IsEquivalentTo(clientVM.Model)))
                    break;
                // On a duplicate, a false answer waits for the popup's next result; any other
                // answer abandons the edit with false.
                if (!await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no))
                    result = await editionPopup.WaitForResultAsync();
                else
                {
                    result = false;
                    break;
                }
            }
            // Reached on every return path, so the popup closes after a confirm, a cancel or an
            // abandoned duplicate.
            await DisplayPopupService.Instance.ClosePopupAsync(editionPopup);
            return result;
        }

        /// <summary>
        /// Null checks cover the add and edit commands, which the short constructor never creates.
        /// </summary>
        public void UpdateIsEditable(bool value)
        {
            _isEditable = value;

            DeleteProprietaireCommand?.ChangeCanExecute();
            EditProprietaireCommand?.ChangeCanExecute();
            AddProprietaireCommand?.ChangeCanExecute();
        }

        public void RefreshOnTypeChanged()
        {
            AddProprietaireCommand?.ChangeCanExecute();
        }

        public void Unload()
        {
            Proprietaires.CollectionChanged -= _proprietairesCollectionChanged.Handler;
        }

        /// <summary>
        /// Loads every owner view model concurrently; does nothing when _planInfos is null.
        /// </summary>
        public async Task LoadVMAsync()
        {
            if (_planInfos != null)
            {
                List<Task> obvobexAccessTasks = Proprietaires.Select(pro => pro.LoadVMAsync()).ToList();

                await Task.WhenAll(obvobexAccessTasks);
            }
        }

        /// <summary>
        /// Replays entries in recorded order, so an add followed by a delete of the same owner
        /// reaches the editor in that order.
        /// </summary>
        public virtual void ApplyProprietairesChanges(PlanInfosEditor planInfosEditor)
        {
            foreach (Tuple<Client, DocumentAction, Client> proprietaireChanges in ProprietairesHistory)
            {
                switch (proprietaireChanges.Item2)
                {
                    case DocumentAction.Modified:
                        planInfosEditor.ModifyProprietaire(proprietaireChanges.Item1, proprietaireChanges.Item3);
                        break;

                    case DocumentAction.Added:
                        planInfosEditor.AddProprietaire(proprietaireChanges.Item1);
                        break;

                    case DocumentAction.Deleted:
                        planInfosEditor.DeleteProprietaire(proprietaireChanges.Item1);
                        break;
                }
            }
        }

        public async Task EditProprietaireAsync(ClientViewModel proprietaire, TypeResidence typeResidence)
        {
            // Edits a clone, so cancelling leaves the displayed owner unchanged.
            ClientViewModel editedProprietaireVM = proprietaire.Clone();

            bool result = await LaunchClientEditionProcessAsync(editedProprietaireVM, proprietaire.ClientModel, typeResidence);
            if (result)
            {
                // Edited model first and previous model third, matching the ModifyProprietaire
                // argument order in ApplyProprietairesChanges.
                ProprietairesHistory.Add(new Tuple<Client, DocumentAction, Client>(editedProprietaireVM.ClientModel.Clone(), DocumentAction.Modified, proprietaire.ClientModel.Clone()));
                // Copied back only after the history entry has taken the previous model.
                proprietaire.Copy(editedProprietaireVM);

                ApplyValuesChanged();
            }
        }

        ////Delete command
        public async Task DeleteProprietaireAsync(ClientViewModel proprietaire)
        {
            // A null owner or a false answer to the confirmation leaves everything unchanged.
            if (proprietaire != null && await Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                ProprietairesHistory.Add(new Tuple<Client, DocumentAction, Client>(proprietaire.ClientModel.Clone(), DocumentAction.Deleted, null));
                // Updates the plan infos list at once; the history entry is still replayed through
                // the editor later.
                _planInfos?.AdditionalProprietaires.Remove(proprietaire.ClientModel);
                Proprietaires.Remove(proprietaire);

                ApplyValuesChanged();
            }
        }

        ////Add Command
        public async Task AddProprietaireAsync(TypeResidence typeResidence)
        {
            // The same client object is edited in the popup and stored in the history and plan
            // list.
            Client newProprietaire = new Client(IdFactory.CreateId(typeof(Client)));

            bool result = await LaunchClientEditionProcessAsync(new ClientViewModel(newProprietaire, _plan, _accessService, typeResidence) { Status = ContactStatus.Proprietaire }, null, typeResidence);
            if (result)
            {
                ProprietairesHistory.Add(new Tuple<Client, DocumentAction, Client>(newProprietaire, DocumentAction.Added, null));
                _planInfos?.AdditionalProprietaires.Add(newProprietaire);

                // A fresh view model is built around the edited client and loaded before it is
                // shown.
                ClientViewModel newClientVM = new ClientViewModel(newProprietaire, _plan, _accessService, typeResidence) { Status = ContactStatus.Proprietaire };
                await newClientVM.LoadVMAsync();
                Proprietaires.Add(newClientVM);

                ApplyValuesChanged();
            }
        }
    }
}
