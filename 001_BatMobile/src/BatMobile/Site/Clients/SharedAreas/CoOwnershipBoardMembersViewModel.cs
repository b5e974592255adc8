/*
 * Manages the list of co-ownership board members for shared areas. It wraps each stored member in
 * a view model and runs add, edit and delete through commands that are enabled while the list is
 * editable. Every accepted change is applied to both the shared contacts and the visible list, and
 * recorded in ClientsHistory. ApplyChanges later replays that history, in order, onto a
 * SharedAreasContactsEditor.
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
    public class CoOwnershipBoardMembersViewModel : SharedAreasElementsViewModelBase<CoOwnershipBoardMember, CoOwnershipBoardMemberViewModel>
    {
        public CoOwnershipBoardMembersViewModel(SharedAreasContacts sharedAreasContacts, Action invokeValueChanged, IAccessService accessService) : base(sharedAreasContacts, invokeValueChanged, accessService)
        {
            // Builds one view model per member already in the shared contacts, in the same order.
            Clients.AddRange(_sharedAreasContacts.CoOwnershipBoardMembers.Select(ic => new CoOwnershipBoardMemberViewModel(ic)));
            DeleteClientCommand = new MutexAsyncCommand<CoOwnershipBoardMemberViewModel>(DeleteCoOwnershipBoardMemberAsync, pcvm => _isEditable);
            EditClientCommand = new MutexAsyncCommand<CoOwnershipBoardMemberViewModel>(EditCoOwnershipBoardMemberAsync, pcvm => _isEditable);
            AddClientCommand = new MutexAsyncCommand(AddCoOwnershipBoardMemberAsync, () => _isEditable);
        }

        /// <summary>
        /// A new member receives a fresh Id up front. Nothing is recorded or added unless the
        /// edition process returns true, so a cancelled add leaves no trace.
        /// </summary>
        private async Task AddCoOwnershipBoardMemberAsync()
        {
            CoOwnershipBoardMember newMember = new CoOwnershipBoardMember(IdFactory.CreateId(typeof(CoOwnershipBoardMember)));
            bool result = await LaunchClientEditionProcessAsync(new CoOwnershipBoardMemberViewModel(newMember), null, Clients);
            if (result)
            {
                // History holds the same model instance added to the shared contacts, not a clone.
                ClientsHistory.Add(new Tuple<CoOwnershipBoardMember, DocumentAction, CoOwnershipBoardMember>(newMember, DocumentAction.Added, null));

                _sharedAreasContacts?.CoOwnershipBoardMembers.Add(newMember);

                Clients.Add(new CoOwnershipBoardMemberViewModel(newMember));
                ApplyValuesChanged();
                // Re-evaluates whether adding is still allowed now that the list has changed.
                AddClientCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Edits a clone so that cancelling leaves the original untouched. The original model is
        /// also passed to the edition process along with the current list.
        /// </summary>
        public async Task EditCoOwnershipBoardMemberAsync(CoOwnershipBoardMemberViewModel memberVM)
        {
            CoOwnershipBoardMemberViewModel editedMemberVM = new CoOwnershipBoardMemberViewModel(memberVM.CoOwnershipBoardMemberModel.Clone());
            bool result = await LaunchClientEditionProcessAsync(editedMemberVM, memberVM.CoOwnershipBoardMemberModel, Clients);

            if (result)
            {
                // Both snapshots are cloned before Copy writes the edits into the original model.
                // Item1 is the new state and Item3 the old one; cloning after the copy would
                // record two identical states.
                ClientsHistory.Add(new Tuple<CoOwnershipBoardMember, DocumentAction, CoOwnershipBoardMember>(editedMemberVM.CoOwnershipBoardMemberModel.Clone(), DocumentAction.Modified, memberVM.CoOwnershipBoardMemberModel.Clone()));
                memberVM.Copy(editedMemberVM);
                ApplyValuesChanged();
            }
        }

        /// <summary>
        /// A null view model skips the prompt and does nothing. Otherwise deletion happens only
        /// when the user answers yes to the confirmation.
        /// </summary>
        public async Task DeleteCoOwnershipBoardMemberAsync(CoOwnershipBoardMemberViewModel memberVM)
        {
            bool userDecidedToDelete = memberVM != null;
            if (userDecidedToDelete)
                userDecidedToDelete = await ApplicationServices.Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no);

            if (userDecidedToDelete)
            {
                // A clone is recorded so the history keeps the deleted values after the model is
                // removed.
                ClientsHistory.Add(new Tuple<CoOwnershipBoardMember, DocumentAction, CoOwnershipBoardMember>(memberVM.CoOwnershipBoardMemberModel.Clone(), DocumentAction.Deleted, null));

                // Removal from the shared contacts matches the model instance held by the view
                // model.
                _sharedAreasContacts?.CoOwnershipBoardMembers.Remove(memberVM.CoOwnershipBoardMemberModel);
                Clients.Remove(memberVM);
                ApplyValuesChanged();
            }
        }

        /// <summary>
        /// Replays the history in the order it was recorded. Modified passes the new state and then
        /// the previous one; actions other than the three handled are ignored.
        /// </summary>
        public virtual void ApplyChanges(SharedAreasContactsEditor sharedAreasContactsEditor)
        {

            foreach(Tuple<CoOwnershipBoardMember, DocumentAction, CoOwnershipBoardMember> edition in ClientsHistory){
                switch (edition.Item2)
                {
                    case DocumentAction.Modified:
                        sharedAreasContactsEditor.ModifyCoOwnershipBoardMember(edition.Item1, edition.Item3);
                        break;
                    case DocumentAction.Added:
                        sharedAreasContactsEditor.AddCoOwnershipBoardMember(edition.Item1);
                        break;
                    case DocumentAction.Deleted:
                        sharedAreasContactsEditor.DeleteCoOwnershipBoardMember(edition.Item1);
                        break;
                }
            }
        }
    }
}
