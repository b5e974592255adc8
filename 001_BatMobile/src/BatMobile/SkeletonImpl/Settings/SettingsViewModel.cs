/*
 * Settings screen view model that exposes three preferences as bindable booleans: tracking
 * consent, Android camera integration and thumbnail deactivation. The constructor seeds each one
 * from Session.UserSettings or Session.UserSpaceSettings and wires one MutexAsyncCommand per
 * toggle. Each toggle flips its property, writes the value back to the session settings object and
 * then awaits SaveForImport. The overrides supply document names, release notes and the privacy
 * policy address to the base class.
 */
using System.Windows.Input;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using System;
using BatMobile.Services;
using BatMobile.Skeleton.Settings.ReleaseNotes;
using BatMobile.Skeleton.Settings;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.SkeletonImpl.Settings
{
	public class SettingsViewModel : BatMobile.Skeleton.Settings.SettingsViewModelBase
	{
		#region Fields

		bool _isTrackingAllowed;
		bool _isAndroidPhotoIntegrated;
		bool _areThumbnailsDeactivated;

		#endregion

		#region Properties

		/// <summary>
		/// The setters raise OnPropertyChanged even when the value is unchanged, and they never
		/// write to the session. Only the toggle methods persist values.
		/// </summary>
		public bool IsTrackingAllowed
		{
			get => _isTrackingAllowed;
			set
			{
				_isTrackingAllowed = value;
				OnPropertyChanged( nameof( IsTrackingAllowed ) );
			}
		}

		public bool AreThumbnailsDeactivated
		{
			get => _areThumbnailsDeactivated;
			set
			{
				_areThumbnailsDeactivated = value;
				OnPropertyChanged( nameof( AreThumbnailsDeactivated ) );
			}
		}

		/// <summary>
		/// Backed by _isAndroidPhotoIntegrated and stored as UserSettings.AndroidPhotoIntegrated.
		/// </summary>
		public bool IsAndroidCameraIntegrated
		{
			get => _isAndroidPhotoIntegrated;
			set
			{
				_isAndroidPhotoIntegrated = value;
				OnPropertyChanged( nameof( IsAndroidCameraIntegrated ) );
			}
		}

		public ICommand SwitchConsentCommand { get; set; }

		public ICommand ToggleAndroidCameraIntegratedCommand { get; set; }

		public ICommand ToggleThumbnailsDeactivationCommand { get; set; }

		#endregion

		public SettingsViewModel( ISettingsLauncher launcher ) : base( launcher )
		{
			// Seeding goes through the setters rather than the fields, so the initial values also
			// raise change notifications.
			IsTrackingAllowed = Session.UserSettings.IsTrackingAllowed;
			IsAndroidCameraIntegrated = Session.UserSettings.AndroidPhotoIntegrated;
			AreThumbnailsDeactivated = Session.UserSpaceSettings.AreThumbnailsDeactivated;

			SwitchConsentCommand = new MutexAsyncCommand( SwitchConsent );
			// The second argument limits this command to Android by comparing
			// Device.RuntimePlatform.
			ToggleAndroidCameraIntegratedCommand = new MutexAsyncCommand(
				ToggleAndroidPhotoIntegrationAsync,
				() => Xamarin.Forms.Device.RuntimePlatform == Device.Android );
			ToggleThumbnailsDeactivationCommand = new MutexAsyncCommand( ToggleThumbnailsDeactivationAsync );
		}
		async Task ToggleAndroidPhotoIntegrationAsync()
		{
			// The property is flipped first and the session copy is set from it, so the bound
			// value and the stored value agree before the save.
			IsAndroidCameraIntegrated = !IsAndroidCameraIntegrated;
			Session.UserSettings.AndroidPhotoIntegrated = IsAndroidCameraIntegrated;
			await Session.UserSettings.SaveForImport();
		}

		/// <summary>
		/// Turning consent on stores true and awaits IdentifyUser. Turning it off stores false,
		/// sets ShouldAskForTrackingConsent to true and closes the analytics session.
		/// </summary>
		async Task SwitchConsent()
		{
			IsTrackingAllowed = !IsTrackingAllowed;
			if( IsTrackingAllowed )
			{
				Session.UserSettings.IsTrackingAllowed = true;
				await SegmentAnalyticsService.IdentifyUser();
			}
			else
			{
				Session.UserSettings.IsTrackingAllowed = false;
				Session.UserSettings.ShouldAskForTrackingConsent = true;
				SegmentAnalyticsService.CloseSession();
			}
			// This runs only after the branch finishes, so if IdentifyUser throws, the new value
			// stays in memory unsaved.
			await Session.UserSettings.SaveForImport();
		}

		async Task ToggleThumbnailsDeactivationAsync()
		{
			AreThumbnailsDeactivated = !AreThumbnailsDeactivated;
			// This flag belongs to UserSpaceSettings, not UserSettings, so it is saved with that
			// object.
			Session.UserSpaceSettings.AreThumbnailsDeactivated = AreThumbnailsDeactivated;
			await Session.UserSpaceSettings.SaveForImport();
		}

		protected override string GetDocName() => Wording.General.docFileName;

		protected override string GetSubcontractorDocName() => Wording.General.docFileNameSubcontractor;

		protected override ReleaseNotesViewModelBase GetReleaseNotesViewModel()
		{
			return new ReleaseNotesViewModel();
		}

		/// <summary>
		/// The value is looked up by AppSetting.PrivacyPolicyUrl, with an empty string passed as
		/// the indexer's second argument.
		/// </summary>
		protected override string GetPrivacyPolicyURI() => AppSettingsManager.Settings[ AppSetting.PrivacyPolicyUrl, "" ];
	}
}
