/*
 * Base view model for a presence page that shows assignations split into named groups and writes
 * edits back to the minute. LoadVMAsync clones the incoming assignations, buckets them with the
 * subclass key and lets the subclass build and label the groups, which report edits through a
 * shared handler that sets HasChanged. Leaving the page merges the groups' changed presences into
 * the sub-section list, the caller's assignations and a per-sub-section change record, saves and
 * raises GroupChanged, unless CancelAsync cleared the flag first.
 */
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.Models;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using PCLStorage;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
    public abstract class PresencesGroupsViewModelBase : PageSkeletonViewModelBase
    {
        #region Fields
        private bool _hasChanged;
        protected SiteMinuteViewModel _minuteVM;
        /// <summary>
        /// Holds the caller's objects; the page edits clones of them and copies changes back only
        /// when leaving with HasChanged set.
        /// </summary>
        protected IEnumerable<AssignationMetadata> _assignations;
        protected WeakEventHandler<EventArgs> _onAssignationChangedHandler;
        protected EntrepriseModel _entreprise;
        #endregion

        #region Properties
        protected abstract string SubSectionId { get; }
        /// <summary>
        /// Re-evaluated on each access, picking the MinuteInfos list that matches the subclass's
        /// SubSectionId; any other id yields null.
        /// </summary>
        protected List<AssignationMetadata> _subSectionAssignations
            => SubSectionId switch
            {
                "RolesPresenceSubSection" => _minuteVM.MinuteInfos.RolesMetadata,
                "LotsPresenceSubSection" => _minuteVM.MinuteInfos.LotsMetadata,
                _ => null
            };
        public ObservableCollectionExtended<PresenceGroupViewModel> Groups { get; private set; }
        /// <summary>
        /// The setter raises the notification on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool HasChanged
        {
            get => _hasChanged;
            set
            {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
            }
        }
        /// <summary>
        /// Both are false when no entreprise was given or its field is null or empty, and they gate
        /// the matching commands.
        /// </summary>
        public bool CanCall => !string.IsNullOrEmpty(_entreprise?.Telephone);
        public bool CanSendMail => !string.IsNullOrEmpty(_entreprise?.Email);
        public MutexAsyncCommand CallContactCommand { get; protected set; }
        public MutexAsyncCommand EmailContactCommand { get; protected set; }
        public MutexAsyncCommand CancelCommand { get; protected set; }
        #endregion

        #region Events
        public event EventHandler GroupChanged;
        #endregion

        #region Constructors
        public PresencesGroupsViewModelBase(string groupName, IEnumerable<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, EntrepriseModel entreprise)
            : base(true)
        {
            _minuteVM = minuteVM;
            Title = groupName;
            _assignations = assignations;
            Groups = new ObservableCollectionExtended<PresenceGroupViewModel>();
            CancelCommand = new MutexAsyncCommand(CancelAsync);
            // Created once here and attached to every group built in GetGroups.
            _onAssignationChangedHandler = new WeakEventHandler<EventArgs>(OnAssignationChanged);

            _entreprise = entreprise;
            CallContactCommand = new MutexAsyncCommand(() => BatMobile.Services.ContactService.PhoneCall(_entreprise?.Telephone), () => CanCall);
            EmailContactCommand = new MutexAsyncCommand(() => BatMobile.Services.ContactService.SendMail(_entreprise?.Email), () => CanSendMail);
        }
        #endregion

        #region Methods
        private void OnAssignationChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        protected abstract string GetAssignationGroupKey(AssignationMetadata assignation);

        /// <summary>
        /// Clearing the flag first keeps BeforeNavigateBackAsync, which only saves when HasChanged
        /// is true, from writing the discarded edits if it runs during this navigation.
        /// </summary>
        protected async Task CancelAsync()
        {
            HasChanged = false;
            await NavigateBackAsync();
        }

        protected abstract Task<string> GetGroupLabelAsync(string groupId);

        protected override async Task UnloadAsync()
        {
            foreach (var group in Groups)
            {
                group.Unload();
            }
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            IsLoading = true;
            var minuteCustomisation = await MinutesAccessor.GetMinuteCustomizationAsync(_minuteVM.SiteMinute.Id);
            var groupsContacts = new Dictionary<string, List<AssignationMetadata>>();
            // Cloning keeps in-page edits off the caller's objects until BeforeNavigateBackAsync
            // copies them back.
            foreach (var assignation in _assignations.Select(assi => assi.Clone()))
            {
                // Keys must not be null, since Dictionary rejects a null key; keys A, B, A give
                // two buckets, A holding two assignations and B one.
                var key = GetAssignationGroupKey(assignation);
                if (!groupsContacts.ContainsKey(key))
                {
                    groupsContacts.Add(key, new List<AssignationMetadata>());
                }
                groupsContacts[key].Add(assignation);
            }

            // Groups are appended ordered by Name, so dictionary order does not affect what is
            // shown.
            Groups.AddRange((await GetGroups(groupsContacts, minuteCustomisation)).OrderBy(g => g.Name));
            IsLoading = false;
        }

        protected abstract Task<List<PresenceGroupViewModel>> GetGroups(Dictionary<string, List<AssignationMetadata>> groupsContacts, MinuteCustomization minuteCustomisation);


        protected override async Task BeforeNavigateBackAsync()
        {
            await base.BeforeNavigateBackAsync();
            if (HasChanged)
            {
                AssignationMetadataChangesDto assignationsChanges = await MinutesAccessor.GetOrCreateAssignationsChangesForSubSectionAsync(_minuteVM.SiteMinute.IdRoot, _minuteVM.SiteMinute.Id, _minuteVM.SiteMinute.SiteMinuteInfosId, SubSectionId);

                // Only the presences each group reports as changed are merged, flattened across
                // all groups.
                var changes = Groups.SelectMany<PresenceGroupViewModel, AssignationMetadata>(group => group.ChangedPresences).ToList();
                foreach (var change in changes)
                {
                    var correspondingModel = _subSectionAssignations.FirstOrDefault(assignation => assignation.TargetSame(change));
                    // An unmatched change is added only when it is not default, so a new entry
                    // left at default values stays out of the list, though it still goes into the
                    // change record below.
                    if (correspondingModel == null && !change.IsDefault())
                    {
                        _subSectionAssignations.Add(change);
                    }
                    else if (correspondingModel != null)
                    {
                        correspondingModel.Copy(change);
                    }

                    // Copying into the matching caller assignation keeps the caller's objects in
                    // step with the saved values.
                    var vmAssignation = _assignations.FirstOrDefault(assignation => assignation.TargetSame(change));
                    if (vmAssignation != null)
                    {
                        vmAssignation.Copy(change);
                    }
                    // Every change, whether or not it was added to the list, is recorded in the
                    // change record as a clone.
                    assignationsChanges.AddOrReplaceEditedElement(change.Clone());
                }
                await _minuteVM.MinuteInfos.SaveForImport();
                await assignationsChanges.SaveForImport();
                // Raised with null event args, and only after both saves have completed.
                GroupChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Validates every assignation of the sub-section list, not only those shown on this page,
        /// records a clone of each, then saves the minute infos and the change record in that
        /// order.
        /// </summary>
        public async Task ValidateAsync()
        {
            AssignationMetadataChangesDto assignationsChanges = await MinutesAccessor.GetOrCreateAssignationsChangesForSubSectionAsync(_minuteVM.SiteMinute.IdRoot, _minuteVM.SiteMinute.Id, _minuteVM.SiteMinute.SiteMinuteInfosId, SubSectionId);

            _subSectionAssignations.ForEach(assignation =>
            {
                assignation.Validate();
                assignationsChanges.AddOrReplaceEditedElement(assignation.Clone());
            });

            await _minuteVM.MinuteInfos.SaveForImport();
            await assignationsChanges.SaveForImport();
        }
        #endregion
    }
}
