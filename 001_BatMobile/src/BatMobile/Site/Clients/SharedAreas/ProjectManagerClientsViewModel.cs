/*
 * Manages the project manager contacts of shared areas. It wraps each stored manager in a view
 * model and runs add, edit and delete through commands. Adding is allowed only while the list is
 * editable and IsAnyClient is false, so add and delete both re-check that command. Accepted
 * changes update the shared contacts and the visible list and are recorded in ClientsHistory,
 * which ApplyChanges replays onto a SharedAreasContactsEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BatMobile.Site.Clients.ClientViewModelBase;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using Xamarin.Forms;
using BatMobile.Skeleton.Save;
using Tuple = System.Tuple;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Clients;
using BatMobile.Skeleton.Edition;

namespace BatMobile.Site.Clients.SharedAreas
{
    public class ProjectManagerClientsViewModel : SharedAreasElementsViewModelBase<ProjectManagerClient, ProjectManagerClientViewModel>
    {
        public ProjectManagerClientsViewModel(SharedAreasContacts sharedAreasContacts, Action invokeValueChanged, IAccessService accessService) : base(sharedAreasContacts, invokeValueChanged, accessService)
        {
            // The access service is passed to every wrapped manager, the same way as for those
            // created later.
            Clients.AddRange(_sharedAreasContacts.ProjectManagerClients.Select(ic => new ProjectManagerClientViewModel(ic, accessService)));
            DeleteClientCommand = new MutexAsyncCommand<ProjectManagerClientViewModel>(DeleteProjectManagerClientAsync, pcvm => _isEditable);
            EditClientCommand = new MutexAsyncCommand<ProjectManagerClientViewModel>(EditProjectManagerClientAsync, pcvm => _isEditable);
            // Unlike edit and delete, adding also requires that IsAnyClient is false.
            AddClientCommand = new MutexAsyncCommand(AddProjectManagerClientAsync, () => _isEditable && !IsAnyClient);
        }

        /// <summary>
        /// Gives the new manager an Id first. Nothing is recorded or added unless the edition
        /// process returns true.
        /// </summary>
        private async Task AddProjectManagerClientAsync()
        {
            ProjectManagerClient newManager = new ProjectManagerClient(IdFactory.CreateId(typeof(ProjectManagerClient)));
            bool result = await LaunchClientEditionProcessAsync(new ProjectManagerClientViewModel(newManager, _accessService), null, Clients);
            if (result)
            {
                // The recorded model is the same instance stored in the shared contacts, not a
                // clone.
                ClientsHistory.Add(new Tuple<ProjectManagerClient, DocumentAction, ProjectManagerClient>(newManager, DocumentAction.Added, null));

                _sharedAreasContacts?.ProjectManagerClients.Add(newManager);

                Clients.Add(new ProjectManagerClientViewModel(newManager, _accessService));
                ApplyValuesChanged();
                // After an add, IsAnyClient can change, so the add command's availability is
                // re-checked.
                AddClientCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Works on a cloned model so a cancelled edit leaves the shown manager unchanged.
        /// </summary>
        public async Task EditProjectManagerClientAsync(ProjectManagerClientViewModel managerVM)
        {
            ProjectManagerClientViewModel editedManagerVM = new ProjectManagerClientViewModel(managerVM.ProjectManagerClientModel.Clone(), _accessService);
            bool result = await LaunchClientEditionProcessAsync(editedManagerVM, managerVM.ProjectManagerClientModel, Clients);

            if (result)
            {
                // The new state (Item1) and the old state (Item3) are both cloned before Copy
                // overwrites the original model; the order matters, or both snapshots would hold
                // the edited values.
                ClientsHistory.Add(new Tuple<ProjectManagerClient, DocumentAction, ProjectManagerClient>(editedManagerVM.ProjectManagerClientModel.Clone(), DocumentAction.Modified, managerVM.ProjectManagerClientModel.Clone()));
                // Resolves to the professional base Copy, so Societe is written back as well.
                managerVM.Copy(editedManagerVM);
                ApplyValuesChanged();
            }
        }

        /// <summary>
        /// A null view model skips the confirmation and changes nothing; otherwise a yes answer is
        /// required.
        /// </summary>
        public async Task DeleteProjectManagerClientAsync(ProjectManagerClientViewModel managerVM)
        {
            bool userDecidedToDelete = managerVM != null;
            if (userDecidedToDelete)
                userDecidedToDelete = await ApplicationServices.Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no);

            if (userDecidedToDelete)
            {
                // Clone first, so the deleted manager's values survive in the history after
                // removal.
                ClientsHistory.Add(new Tuple<ProjectManagerClient, DocumentAction, ProjectManagerClient>(managerVM.ProjectManagerClientModel.Clone(), DocumentAction.Deleted, null));

                _sharedAreasContacts?.ProjectManagerClients.Remove(managerVM.ProjectManagerClientModel);
                Clients.Remove(managerVM);
                ApplyValuesChanged();
                // Removing a manager can make adding possible again, so the add command is
                // re-checked here too.
                AddClientCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Applies recorded actions in their original order. Modified hands over the new state and
        /// then the old one; any other action value falls through with no effect.
        /// </summary>
        public virtual void ApplyChanges(SharedAreasContactsEditor sharedAreasContactsEditor)
        {

            foreach (Tuple<ProjectManagerClient, DocumentAction, ProjectManagerClient> edition in ClientsHistory)
            {
                switch (edition.Item2)
                {
                    case DocumentAction.Modified:
                        sharedAreasContactsEditor.ModifyProjectManagerClient(edition.Item1, edition.Item3);
                        break;
                    case DocumentAction.Added:
                        sharedAreasContactsEditor.AddProjectManagerClient(edition.Item1);
                        break;
                    case DocumentAction.Deleted:
                        sharedAreasContactsEditor.DeleteProjectManagerClient(edition.Item1);
                        break;
                }
            }
        }
    }
}
