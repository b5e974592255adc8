/*
 * View model of the tracking consent popup. Both answer commands run AnswerAsync, which updates
 * the session's user settings, starts or ends the analytics session, saves the settings and then
 * closes the topmost popup.
 */
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils.Tracking
{
    /// <summary>
    /// Asks the user's consent to usage tracking. Accepting or refusing saves the answer in the user's settings
    /// and closes the popup; a refusal is asked again later unless "do not ask again" is checked.
    /// </summary>
    public class TrackingConsentViewModel : ObservableObject
    {
        bool _doNotAskAgain;

        public bool DoNotAskAgain
        {
            get => _doNotAskAgain;
            set
            {
                _doNotAskAgain = value;
                OnPropertyChanged();
            }
        }

        public MutexAsyncCommand AcceptCommand { get; }

        public MutexAsyncCommand RefuseCommand { get; }

        public Command SwitchDoNotAskAgainCommand { get; }

        public MutexAsyncCommand OpenPrivacyPolicyCommand { get; }

        public TrackingConsentViewModel()
        {
            AcceptCommand = new MutexAsyncCommand(() => AnswerAsync(true));
            RefuseCommand = new MutexAsyncCommand(() => AnswerAsync(false));
            // Flipping the flag goes through the DoNotAskAgain setter, so bound views get
            // PropertyChanged.
            SwitchDoNotAskAgainCommand = new Command(() => DoNotAskAgain = !DoNotAskAgain);
            OpenPrivacyPolicyCommand = new MutexAsyncCommand(() => Tools.OpenInBrowser(AppSettingsManager.Settings[AppSetting.PrivacyPolicyUrl, ""]));
        }

        async Task AnswerAsync(bool isTrackingAllowed)
        {
            var settings = ApplicationServices.Session.UserSettings;
            settings.IsTrackingAllowed = isTrackingAllowed;
            // Example: refusing with DoNotAskAgain false leaves ShouldAskForTrackingConsent true,
            // so the user is asked again. Refusing with it checked, or accepting, sets it to
            // false.
            settings.ShouldAskForTrackingConsent = !isTrackingAllowed && !DoNotAskAgain;
            if (isTrackingAllowed)
            {
                await SegmentAnalyticsService.IdentifyUser();
            }
            else
            {
                SegmentAnalyticsService.CloseSession();
            }
            // The settings are saved before the popup is closed, so the answer is already stored
            // even if closing the popup fails.
            await settings.SaveForImport();
            await DisplayPopupService.Instance.CloseTopPopupAsync();
        }
    }
}
