/*
 * Reads one QR code through a popup and hands its text to the caller. ReadCodeAsync creates a
 * TaskCompletionSource, pushes QRCodeScannerPopup and waits on it. ScanCommand passes scanner
 * results to ScanAsync, and CancelCommand completes it with null. A code is accepted only when its
 * text starts with the AppScheme setting. The instance then sets IsValid, ignores later scans,
 * waits 1.5 seconds and completes through SetResult, which also closes all popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using ZXing;
using ZXing.Mobile;
using Xamarin.Forms;

namespace BatMobile.ResourceNavigation
{
	public class QRCodeScannerViewModel : ObservableObject
	{
		/// <summary>
		/// Created by ReadCodeAsync; SetResult relies on it existing.
		/// </summary>
		private TaskCompletionSource<string> _completeTask;

		public event EventHandler StateChanged;

		public bool HasFlashlight => 
			DependencyService.Get<ICameraHelper>().HasFlashlight();

		private bool _isFlashOn;

		public bool IsFlashOn
		{
			get { return _isFlashOn; }
			set
			{
				_isFlashOn = value;
				OnPropertyChanged(nameof(IsFlashOn));
			}
		}

		private bool _isValid;

		public bool IsValid
		{
			get { return _isValid; }
			set
			{
				_isValid = value;
				OnPropertyChanged(nameof(IsValid));
				// Animation is derived from IsValid, so its change is raised too.
				OnPropertyChanged(nameof(Animation));
			}
		}

		private string _infoMessage;

		public string InfoMessage
		{
			get { return _infoMessage; }
			set
			{
				_infoMessage = value; 
				OnPropertyChanged(nameof(InfoMessage));
			}
		}

		/// <summary>
		/// Set once a code is accepted and never cleared, so one instance accepts a single code.
		/// </summary>
		private bool _isValidated;

		public string Animation => IsValid ? "check.json" : "error.json";

		public ICommand ScanCommand                  { get; private set; }
		public MutexAsyncCommand CancelCommand { get; private set; }

		public QRCodeScannerViewModel()
		{
			ScanCommand       = new Command<Result>(async r => await ScanAsync(r));
			CancelCommand = new MutexAsyncCommand(async () => await SetResult(null));
		}


		private void NotifyChange()
		{
			// StateChanged is raised on the main thread with null sender and args.
			MainThread.BeginInvokeOnMainThread(() => StateChanged?.Invoke(null, null));
		}


		public async Task ScanAsync(Result result)
		{
			if (_isValidated)
				return;
			IsValid = false;
			if (result.Text.StartsWith(AppSettingsManager.Settings[AppSetting.AppScheme, string.Empty]))
			{
				InfoMessage = string.Empty;
				IsValid = true;
				_isValidated = true;
				NotifyChange();
				SegmentAnalyticsService.TrackAction(TrackingAction.QRCodeRead);
				// Keeps the popup open for 1.5 s in the valid state before completing.
				await Task.Delay(1500);
				await SetResult(result.Text);
			}
			else
			{
				InfoMessage = Wording.Skeleton.cantInterpretQRCode;
				NotifyChange();
			}
		}

		public async Task<string> ReadCodeAsync()
		{
			_completeTask = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			var popup = new QRCodeScannerPopup(this);
			await DisplayPopupService.Instance.PushPopupAsync(popup);
			return await _completeTask.Task;
		}

		/// <summary>
		/// TrySetResult fails once the task is already completed, so a second cancel or scan
		/// returns without closing popups again.
		/// </summary>
		public async Task SetResult(string value)
		{
			// Completes the awaiting ReadCodeAsync, which resumes later, not inline: the popups are closed
			// before the link's navigation pushes its own.
			if (!_completeTask.TrySetResult(value))
				return;
			await DisplayPopupService.Instance.CloseAllPopupAsync();
		}

		/// <summary>
		/// Keeps resolutions whose width/height ratio is within 0.1 of the screen's long/short
		/// ratio and picks the one whose Height is closest to the screen's long side. If none
		/// qualify, it returns the first entry, or default on an empty list. For a 1080x1920
		/// portrait screen the ratio is 1.78; 1280x720 (diff 1200) loses to 1920x1080 (diff 840).
		/// </summary>
		public CameraResolution SelectLowestResolutionMatchingDisplayAspectRatio(List<CameraResolution> availableResolutions)
		{
			//Get the lowest resolution in case none match
			var result = availableResolutions.FirstOrDefault();

			double aspectTolerance = 0.1;
			double screenWidth = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width;
			double screenHeight = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height;
			double targetRatio = screenWidth / screenHeight;

			// We are landscape compent code interp as portrait
			var targetHeight = screenWidth;
			var minDiff = double.MaxValue;

			//I put it Where since you have the filters, but you could go strait to Aggregate
			foreach (var r in availableResolutions.Where(r => Math.Abs(((double)r.Width / (double)r.Height) - targetRatio) < aspectTolerance))
			{
				if (Math.Abs(r.Height - targetHeight) < minDiff)
				{
					minDiff = Math.Abs(r.Height - targetHeight);
					result = r;
				}
			}

			return result;
		}
	}
}
