/*
 * Lists the property management companies of a site's shared-area contacts and lets the user add,
 * edit or delete them. The constructor wraps each stored model in a
 * PropertyManagementCompanyViewModel and sets up three commands that work only while _isEditable
 * is true. Each command that succeeds updates both the shared model list and Clients, then logs a
 * (new, action, old) tuple in ClientsHistory. ApplyChanges later replays that log, in order, onto
 * a SharedAreasContactsEditor.
 */
#region NameSpaces

using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using static BatMobile.Skeleton.ApplicationServices;

#endregion

namespace BatMobile.Site.Clients.SharedAreas
{
    public class PropertyManagementCompaniesViewModel : SharedAreasElementsViewModelBase<PropertyManagementCompany, PropertyManagementCompanyViewModel>
    {
        #region Constructors

        public PropertyManagementCompaniesViewModel(SharedAreasContacts sharedAreasContacts, Action invokeValueChanged,
            IAccessService accessService)
            : base(sharedAreasContacts, invokeValueChanged, accessService)
        {
            // Clients starts as a copy of the model list; after this, add and delete keep the two
            // in step by hand.
            Clients.AddRange(
                _sharedAreasContacts.PropertyManagementCompanies.Select(
                    ic => new PropertyManagementCompanyViewModel(ic, _accessService)));

            // Edit and delete take the selected item as their command parameter.
            DeleteClientCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<PropertyManagementCompanyViewModel>(
                DeletePropertyManagementCompanyAsync,
                pcvm => _isEditable);

            EditClientCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<PropertyManagementCompanyViewModel>(
                EditPropertyManagementCompanyAsync,
                pcvm => _isEditable);

            // Add is also blocked while IsAnyClient is true, so add and delete call
            // ChangeCanExecute after changing Clients to refresh that state.
            AddClientCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand(
                AddPropertyManagemenCompanyAsync,
                () => _isEditable && !IsAnyClient);
        }
        #endregion

        #region Command implementations

        private async Task AddPropertyManagemenCompanyAsync()
        {
            // The new model gets a fresh id from IdFactory at once, so its history entry and the
            // editor can refer to it.
            var newSyndic = new PropertyManagementCompany(IdFactory.CreateId(typeof(PropertyManagementCompany)));
            // Null is passed where edit passes the professional model. Nothing is committed unless
            // the result is true; otherwise newSyndic is simply dropped.
            var result = await LaunchClientEditionProcessAsync(new PropertyManagementCompanyViewModel(newSyndic, _accessService), null, Clients);
            if (result)
            {
                // Added entries have no old value (Item3 is null); ApplyChanges passes Item1 to
                // AddPropertyManagementCompany.
                ClientsHistory.Add(new Tuple<PropertyManagementCompany, DocumentAction, PropertyManagementCompany>(
                    newSyndic, DocumentAction.Added, null));
                // If _sharedAreasContacts is null, the shared list is skipped but Clients still
                // gains the item.
                _sharedAreasContacts?.PropertyManagementCompanies.Add(newSyndic);
                // This is a new view model over the same newSyndic instance, not the one used
                // during the edition.
                Clients.Add(new PropertyManagementCompanyViewModel(newSyndic, _accessService));
                ApplyValuesChanged();
                AddClientCommand?.ChangeCanExecute();
            }
        }

        public async Task EditPropertyManagementCompanyAsync(PropertyManagementCompanyViewModel syndicVM)
        {
            // The edition runs on a clone, so a cancelled edit leaves syndicVM's model unchanged.
            var editedSyndicVM = new PropertyManagementCompanyViewModel(syndicVM.PropertyManagementCompanyModel.Clone(), _accessService);
            var result = await LaunchClientEditionProcessAsync(editedSyndicVM, syndicVM.ProfessionalModel, Clients);
            if (result)
            {
                // Both values are cloned now, before syndicVM.Copy, so the entry keeps the
                // pre-edit model as Item3. The (new, Modified, old) order matches
                // ModifyPropertyManagementCompany(newClient, oldClient).
                ClientsHistory.Add(new Tuple<PropertyManagementCompany, DocumentAction, PropertyManagementCompany>(
                    editedSyndicVM.PropertyManagementCompanyModel.Clone(), DocumentAction.Modified, syndicVM.PropertyManagementCompanyModel.Clone()));

                syndicVM.Copy(editedSyndicVM);
                ApplyValuesChanged();
            }
        }

        public async Task DeletePropertyManagementCompanyAsync(PropertyManagementCompanyViewModel syndicVM)
        {
            // A null syndicVM short-circuits before the confirmation prompt, so nothing is
            // deleted.
            var result = syndicVM != null && await Messager.MessageAsync(string.Empty, BatMobile.Wording.Skeleton.deleteElementConfirm, BatMobile.Wording.Skeleton.yes, BatMobile.Wording.Skeleton.no);
            if (result)
            {
                ClientsHistory.Add(new Tuple<PropertyManagementCompany, DocumentAction, PropertyManagementCompany>(
                    syndicVM.PropertyManagementCompanyModel.Clone(), DocumentAction.Deleted, null));
                // The shared list is searched for the exact model instance that the view model
                // wraps.
                _sharedAreasContacts?.PropertyManagementCompanies.Remove(syndicVM.PropertyManagementCompanyModel);
                Clients.Remove(syndicVM);
                ApplyValuesChanged();
                AddClientCommand?.ChangeCanExecute();
            }
        }
        #endregion

        #region Save methods

        /// <summary>
        /// Entries are replayed in the order they were logged; for example, an add followed by an
        /// edit of the same company calls AddPropertyManagementCompany and then
        /// ModifyPropertyManagementCompany. Any other action is ignored. The log is not cleared
        /// here, so a second call replays every entry again.
        /// </summary>
        public virtual void ApplyChanges(SharedAreasContactsEditor sharedAreasContactsEditor)
        {
            foreach (var tuple in ClientsHistory)
            {
                switch (tuple.Item2)
                {
                    case DocumentAction.Modified:
                        sharedAreasContactsEditor.ModifyPropertyManagementCompany(tuple.Item1, tuple.Item3);
                        break;
                    case DocumentAction.Added:
                        sharedAreasContactsEditor.AddPropertyManagementCompany(tuple.Item1);
                        break;
                    case DocumentAction.Deleted:
                        sharedAreasContactsEditor.DeletePropertyManagementCompany(tuple.Item1);
                        break;
                }
            }
        }

        #endregion
    }
}
