/*
 * Drives a space-picker popup whose result is awaited as a task. SelectSpaceAsync creates a fresh
 * completion source, subscribes to app resume, shows the popup and waits. The select and cancel
 * commands both go through SetResultAsync, which closes the popup, unsubscribes and completes that
 * source. Cancel completes it with null. While the popup is open, each app resume and the refresh
 * command reload spaces and the invitation count from the web service.
 */
using static BatMobile.ResourceNavigation.Navigators.ThirdPartyNavigators;
using BatMobile.Services;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Spaces
{
    public class SpaceSelectionViewModel : ObservableObject
    {
        /// <summary>
        /// Replaced on each SelectSpaceAsync call. Completing it resumes the caller awaiting that
        /// call.
        /// </summary>
        private TaskCompletionSource<SpaceViewModel> _tcs;
        public ObservableCollectionExtended<SpaceViewModel> Spaces { get; set; }
        private int _invitationsCount;
        /// <summary>
        /// The setter also raises HasInvitations, because that property is derived from this count.
        /// </summary>
        public int InvitationsCount
        {
            get { return _invitationsCount; }
            set
            {
                _invitationsCount = value;
                OnPropertyChanged(nameof(InvitationsCount));
                OnPropertyChanged(nameof(HasInvitations));
            }
        }

        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }


        /// <summary>
        /// True if the user has pending invitations
        /// </summary>
        public bool HasInvitations { get { return InvitationsCount > 0; } }

        public MutexAsyncCommand<SpaceViewModel> SelectSpaceCommand { get; set; }
        public MutexAsyncCommand CancelSelectionCommand { get; set; }
        public MutexAsyncCommand RefreshCommand { get; set; }
        public MutexAsyncCommand NavigateToUserInvitationsCommand { get; set; }

        public SpaceSelectionViewModel(List<SpaceDto> availableSpaces, List<InvitationDto> invitations)
        {
            // A space is flagged as current when its Id string-equals the session's space Id. The
            // Id is null when there is no session or no space.
            Spaces = new ObservableCollectionExtended<SpaceViewModel>(availableSpaces.Select(space => new SpaceViewModel(space, string.Equals(space.Id, ApplicationServices.Session?.Space?.Id))));
            InvitationsCount = invitations.Count;

            SelectSpaceCommand = new MutexAsyncCommand<SpaceViewModel>(SetResultAsync);
            // Cancelling completes the pending selection with null instead of a space.
            CancelSelectionCommand = new MutexAsyncCommand(async () => { await SetResultAsync(null); });
            RefreshCommand = new MutexAsyncCommand(RefreshAsync);
            NavigateToUserInvitationsCommand = new MutexAsyncCommand(() => LicencesNavigator.NavigateToUserInvitationsAsync());
        }

        /// <summary>
        /// Subscribed only between SelectSpaceAsync and SetResultAsync, so resumes refresh the list
        /// only while the picker is shown.
        /// </summary>
        private async void App_OnAppResumed(object sender, EventArgs e)
        {
            await RefreshAsync();
        }

        SpacePickerPopup _currentSpacePicker;

        private async Task SetResultAsync(SpaceViewModel value)
        {
            // The popup is closed and the resume handler removed before the result is set. The
            // awaiting caller therefore continues with the picker already gone.
            await DisplayPopupService.Instance.ClosePopupAsync(_currentSpacePicker);
            _currentSpacePicker = null;
            App.OnAppResumed -= App_OnAppResumed;
            // Null-conditional, so nothing is completed if SelectSpaceAsync never ran.
            _tcs?.SetResult(value);
        }

        private async Task RefreshAsync()
        {
            IsLoading = true;
            // Item1 of the result holds the spaces and Item2 the invitations.
            var info = await WebServicesService.HandleWebServiceAsync(SpaceManager.GetSpacesSelectionInfosAsync(), null);
            // On a failed call or a null result, the current list and invitation count are left
            // unchanged. Only IsLoading is reset.
            if (info.Status == HandleWebServiceStatus.Success && info.Result != null)
            {
                // Only BELNEREL spaces are listed after a refresh, while the constructor shows
                // every space it is given.
                var possibleSpaces = info.Result.Item1.Where(space => space.IsOfType(SpaceType.BELNEREL)).ToList();

                // Cleared and refilled, rather than replaced, so bindings to the same collection
                // instance see the update.
                Spaces.Clear();
                Spaces.AddRange(possibleSpaces.Select(space => new SpaceViewModel(space, string.Equals(space.Id, ApplicationServices.Session?.Space?.Id))));
                InvitationsCount = info.Result.Item2.Count();
            }
            IsLoading = false;
        }

        public async Task<SpaceViewModel> SelectSpaceAsync()
        {
            // Created before the popup is shown, so any command fired from the popup completes
            // this call's source.
            _tcs = new TaskCompletionSource<SpaceViewModel>();
            App.OnAppResumed += App_OnAppResumed;
            _currentSpacePicker = new SpacePickerPopup(this);

            await DisplayPopupService.Instance.ShowPopupAsync(_currentSpacePicker);

            // Returns only after a select or cancel command completes the source, not when the
            // popup finishes showing.
            return await _tcs.Task;
        }
    }
}
