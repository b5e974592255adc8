/*
 * Shows a plan's managers (Gestionnaire) as view models and records each add, edit and delete in a
 * history list that ApplyGestionnairesChanges later replays onto a PlanInfosEditor. The full
 * constructor chains to the short one, which creates the observable collection and hooks its
 * change event. The full constructor then fills the collection from the plan infos and creates the
 * edit and add commands. Add and edit go through an edition popup with duplicate detection, and
 * delete asks for confirmation. Each confirmed change appends to GestionnairesHistory and calls
 * the owner's callback. UpdateIsEditable gates the commands, and Unload detaches the collection
 * handler.
 */
namespace BatMobile.Site.Obvobex.Contacts
{
    using BatMobile.Services;
    using BatMobile.Site.Clients;
    using BatMobile.Site.Decoupage.Model;
    using BatMobile.Site.Decoupage.Model.Infos;
    using SolbeRia.PCL.SDK.Observable;
    using SolbeRia.XForms.SDK.Utils;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using BatMobile.Site.Obvobex.Synchronization;
    using BatMobile.Skeleton;

    public class GestionnairesViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        private PlanModel _plan;

        private PlanInfos _planInfos;

        /// <summary>
        /// Callback supplied by the owner and run after every confirmed change; a null callback is
        /// skipped.
        /// </summary>
        private Action _invokeValuesChanged;

        /// <summary>
        /// Item1 is the gestionnaire the action applies to and Item2 the action. Item3 holds the
        /// pre-edit state for Modified and is null otherwise. Entries accumulate in call order and
        /// are never cleared here.
        /// </summary>
        public List<Tuple<Gestionnaire, Skeleton.Edition.DocumentAction, Gestionnaire>> GestionnairesHistory { get; set; }

        public ObservableCollectionExtended<GestionnaireViewModel> Gestionnaires { get; set; }

        public bool HasChanged => GestionnairesHistory?.Any() == true;

        public bool IsAnyGestionnaires => Gestionnaires.Any();

        public virtual bool IsPartSharedAreas { get => _planInfos.BienType == BienEnum.PARTIES_COMMUNES; }

        private PlanInfosEditor _planInfosEditor;

        public MutexAsyncCommand<GestionnaireViewModel> DeleteGestionnaireCommand { get; set; }

        public MutexAsyncCommand AddGestionnaireCommand { get; set; }

        public MutexAsyncCommand<GestionnaireViewModel> EditGestionnaireCommand { get; set; }

        private WeakEventHandler<NotifyCollectionChangedEventArgs> _gestionnairesCollectionChanged;

        protected IAccessService _accessService;

        /// <summary>
        /// Starts false, so every command's canExecute is false until UpdateIsEditable(true) is
        /// called.
        /// </summary>
        protected bool _isEditable;

        public GestionnairesViewModel(PlanModel plan, PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged, IAccessService accessService)
            : this(invokeValuesChanged, accessService)
        {
            _plan = plan;
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;

            // The collection already exists here because the chained constructor ran first; each
            // existing manager is wrapped with the Gestionnaire status.
            this.Gestionnaires.AddRange(_planInfos.AdditionalGestionnairesBiens
                .Select(ic => new GestionnaireViewModel(ic, plan, accessService) { Status = ContactStatus.Gestionnaire }));

            // Only this constructor creates the edit and add commands, so with the short
            // constructor they stay null; the null-conditional calls in UpdateIsEditable and
            // RefreshOnTypeChanged cover that case.
            this.EditGestionnaireCommand = new MutexAsyncCommand<GestionnaireViewModel>(this.EditGestionnaireAsync, (o) => _isEditable);
            this.AddGestionnaireCommand = new MutexAsyncCommand(this.AddGestionnaireAsync, () => _isEditable && !this.IsPartSharedAreas);
        }

        public GestionnairesViewModel(Action invokeValuesChanged, IAccessService accessService)
        {
            _accessService = accessService;
            _invokeValuesChanged = invokeValuesChanged;

            // The handler goes through a weak wrapper, and Unload must remove this same Handler
            // instance to detach it.
            _gestionnairesCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(this.Gestionnaires_CollectionChanged);
            this.Gestionnaires = new ObservableCollectionExtended<GestionnaireViewModel>();
            this.Gestionnaires.CollectionChanged += _gestionnairesCollectionChanged.Handler;

            GestionnairesHistory = new List<Tuple<Gestionnaire, Skeleton.Edition.DocumentAction, Gestionnaire>>();

            this.DeleteGestionnaireCommand = new MutexAsyncCommand<GestionnaireViewModel>(this.DeleteGestionnaireAsync, (o) => _isEditable);
        }

        private void Gestionnaires_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsAnyGestionnaires));
        }

        private void ApplyValuesChanged()
        {
            _invokeValuesChanged?.Invoke();
        }

        /// <summary>
        /// Returns true only when the user confirms the popup and no other manager is equivalent to
        /// the edited model. The duplicate scan skips the original model. For an add the original
        /// is null, so every existing manager is compared. The popup is closed on every path before
        /// returning.
        /// </summary>
        protected async Task<bool> LaunchClientEditionProcessAsync(ClientViewModelBase clientVM, ClientBase originalModel)
        {
            var editionPopup = new ClientEditionPopup(clientVM, TypeResidence.ResidencePrincipale);

            await DisplayPopupService.Instance.PushPopupAsync(editionPopup);

            var result = await editionPopup.WaitForResultAsync();

            // With a duplicate, answering no waits for another popup result and checks again.
            // Answering yes sets result to false and leaves the loop. If the popup is cancelled,
            // result is false and the loop ends.
            while (result)
            {
                //doublon detection
                var contacts = Gestionnaires.Where(p => p.Model.Equals(originalModel) == false);

                var doublon = contacts.Any(p => p.Model.IsEquivalentTo(clientVM.Model));

                if (doublon)
                {
                    //doublon found
                    var infoMessageResult = await Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error,
                Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no);

                    if (!infoMessageResult)
                    {
                        result = await editionPopup.WaitForResultAsync();
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
                else break;
            }

            await DisplayPopupService.Instance.ClosePopupAsync(editionPopup);

            return result;
        }

        public void UpdateIsEditable(bool value)
        {
            _isEditable = value;

            // Each command re-queries its canExecute so the UI reflects the new _isEditable value.
            DeleteGestionnaireCommand?.ChangeCanExecute();
            EditGestionnaireCommand?.ChangeCanExecute();
            AddGestionnaireCommand?.ChangeCanExecute();
        }

        public void RefreshOnTypeChanged()
        {
            // Only the add command depends on the bien type, through IsPartSharedAreas.
            AddGestionnaireCommand?.ChangeCanExecute();
        }

        public void Unload()
        {
            this.Gestionnaires.CollectionChanged -= this._gestionnairesCollectionChanged.Handler;
        }

        public async Task LoadVMAsync()
        {
            // _planInfos is only set by the full constructor, so a view model built with the short
            // one loads nothing.
            if (_planInfos != null)
            {
                var obvobexAccessTasks = this.Gestionnaires.Select(ges => ges.LoadVMAsync()).ToList();

                await Task.WhenAll(obvobexAccessTasks);
            }
        }

        public virtual void ApplyGestionnairesChanges(PlanInfosEditor planInfosEditor)
        {
            // Replays in recorded order. For example, adding a manager and then editing it calls
            // AddGestionnaire and then ModifyGestionnaire. Actions other than the three listed are
            // ignored.
            foreach (var histori in GestionnairesHistory)
            {
                switch (histori.Item2)
                {
                    case Skeleton.Edition.DocumentAction.Modified:
                        planInfosEditor.ModifyGestionnaire(histori.Item1, histori.Item3);
                        break;
                    case Skeleton.Edition.DocumentAction.Added:
                        planInfosEditor.AddGestionnaire(histori.Item1);
                        break;
                    case Skeleton.Edition.DocumentAction.Deleted:
                        planInfosEditor.DeleteGestionnaire(histori.Item1);
                        break;
                }
            }
        }

        public async Task EditGestionnaireAsync(GestionnaireViewModel gestionnaire)
        {
            // The popup edits a clone, so cancelling leaves the displayed view model unchanged.
            GestionnaireViewModel editedGestionnaireVM = gestionnaire.Clone();

            var result = await LaunchClientEditionProcessAsync(editedGestionnaireVM, gestionnaire.Model);

            if (result)
            {
                // Both models are cloned before Copy overwrites the displayed view model, so Item3
                // keeps the state before the edit.
                this.GestionnairesHistory.Add(new Tuple<Gestionnaire, Skeleton.Edition.DocumentAction, Gestionnaire>(
                    editedGestionnaireVM.GestionnaireModel.Clone(), Skeleton.Edition.DocumentAction.Modified, gestionnaire.GestionnaireModel.Clone()));

                gestionnaire.Copy(editedGestionnaireVM);

                ApplyValuesChanged();
            }
        }

        public async Task DeleteGestionnaireAsync(GestionnaireViewModel gestionnaire)
        {
            // A null argument is ignored; nothing is recorded unless the user confirms the
            // deletion.
            if (gestionnaire != null && await Skeleton.ApplicationServices.Messager.MessageAsync(string.Empty,
                Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                this.GestionnairesHistory.Add(new Tuple<Gestionnaire, Skeleton.Edition.DocumentAction, Gestionnaire>(
                    gestionnaire.GestionnaireModel.Clone(), Skeleton.Edition.DocumentAction.Deleted, null));

                // The model is removed from the plan infos list right away as well as being
                // recorded for replay.
                _planInfos?.AdditionalGestionnairesBiens.Remove(gestionnaire.GestionnaireModel);
                this.Gestionnaires.Remove(gestionnaire);

                ApplyValuesChanged();
            }
        }

        public async Task AddGestionnaireAsync()
        {
            // The new manager gets its identifier from the id factory before the popup opens.
            var newGestionnaire = new Gestionnaire(Skeleton.Save.IdFactory.CreateId(typeof(Gestionnaire)));

            // The popup works on a temporary view model over newGestionnaire, so the popup's edits
            // land in that model.
            var result = await LaunchClientEditionProcessAsync(new GestionnaireViewModel(newGestionnaire, _plan, _accessService) { Status = ContactStatus.Gestionnaire }, null);

            if (result)
            {
                // Unlike edit and delete, the entry stores newGestionnaire itself, which is also
                // the instance added to the plan infos list.
                GestionnairesHistory.Add(new Tuple<Gestionnaire, Skeleton.Edition.DocumentAction, Gestionnaire>(
                    newGestionnaire, Skeleton.Edition.DocumentAction.Added, null));

                _planInfos?.AdditionalGestionnairesBiens.Add(newGestionnaire);

                // A fresh view model is loaded before insertion; adding it raises
                // CollectionChanged, which refreshes IsAnyGestionnaires.
                var newGestionnaireVM = new GestionnaireViewModel(newGestionnaire, _plan, _accessService) { Status = ContactStatus.Gestionnaire };
                await newGestionnaireVM.LoadVMAsync();

                this.Gestionnaires.Add(newGestionnaireVM);

                ApplyValuesChanged();
            }
        }
    }
}
