/*
 * Produces a CameraResult from either the camera or the photo library, choosing the source by
 * platform. TakePicture uses the integrated CameraView on Android when the user setting asks for
 * it, and the plugin camera otherwise. SelectPicture uses the injected multi-media picker on iOS
 * and the plugin picker elsewhere. Each path sets ApplicationServices.IsTakingPhoto while it is
 * active and clears it before returning. Picked or captured streams go through
 * ImageHelper.ResizeImageAsync and are rewound, so the result's stream reads from its start and
 * belongs to the caller.
 */
using BatMobile.SDK.Picker;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery
{
	public class CameraFactory
    {
		/// <summary>
		/// Reads the picked file through a new FileStream. A null pick counts as a cancel, and any
		/// exception becomes a SelectionFault that carries the exception.
		/// </summary>
		private static async Task<CameraResult> iOSPhotoSelectionAsync()
		{
			// The flag is set before the picker opens and cleared on each return path.
			ApplicationServices.IsTakingPhoto = true;

			try
			{
				var picked = await DependencyService.Get<IMultiMediaPickerService>().PickPhotoAsync();
				if (picked == null)
				{
					ApplicationServices.IsTakingPhoto = false;
					return new CameraResult(PictureStatus.Canceled, null, null);
				}

				var filePath = picked.Path;
				var source = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				var result = await BuildCameraResultAsync(filePath, source);
				ApplicationServices.IsTakingPhoto = false;
				return result;
			}
			catch(Exception ex)
            {
				ApplicationServices.IsTakingPhoto = false;
				return new CameraResult(PictureStatus.SelectionFault, null, ex);
			}
		}

		/// <summary>
		/// Shared by both selection paths. The second argument to ResizeImageAsync is true when the
		/// path is null or not a JPEG, and false for a JPEG path. The original stream is disposed
		/// only when the resizer returned a different stream, because disposing a stream that was
		/// returned as-is would close the result.
		/// </summary>
		private static async Task<CameraResult> BuildCameraResultAsync(string filePath, Stream source)
		{
			var resizedSource = await ImageHelper.ResizeImageAsync(source, !(filePath != null && ImageHelper.IsJpeg(filePath)));

			if (resizedSource != source)
			{
				source.Dispose();
			}

			// Rewinds so consumers read the image from its first byte, whatever position the
			// resizer left the stream at.
			resizedSource.Seek(0, SeekOrigin.Begin);
			return new CameraResult(PictureStatus.PictureAvailable, resizedSource, null);
		}

		private static async Task<CameraResult> DefaultPhotoSelectionAsync()
        {
			ApplicationServices.IsTakingPhoto = true;

			try
            {
                // The using block disposes the MediaFile on every exit from this block, including
                // the cancel return.
                using (var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { RotateImage = true }))
                {
					if (photo == null)
					{
						ApplicationServices.IsTakingPhoto = false;
						return new CameraResult(PictureStatus.Canceled, null, null);
					}

					var filePath = photo.Path;
					Stream source = photo.GetStreamWithImageRotatedForExternalStorage();
					var result = await BuildCameraResultAsync(filePath, source);

					photo.Dispose();
					ApplicationServices.IsTakingPhoto = false;
					return result;
				}
			}
			catch (Exception ex)
			{
				ApplicationServices.IsTakingPhoto = false;
				return new CameraResult(PictureStatus.SelectionFault, null, ex);
			}
		}

		/// <summary>
		/// Captures with the rear camera and no cropping, and always passes false to the resizer.
		/// Exceptions are left to TakePicture, which turns them into a CameraFault and clears the
		/// flag.
		/// </summary>
		private async Task<CameraResult> TakePictureWithNativeCameraAsync()
        {
			using (var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
			{
				AllowCropping = false,
				DefaultCamera = CameraDevice.Rear,
				RotateImage = true
			}))
			{
				if (photo == null)
				{
					ApplicationServices.IsTakingPhoto = false;
					return new CameraResult(PictureStatus.Canceled, null, null);
				}

				Stream source = photo.GetStreamWithImageRotatedForExternalStorage();
				var resizedSource = await ImageHelper.ResizeImageAsync(source, false);

				if (resizedSource != source)
				{
					source.Dispose();
				}

				photo.Dispose();
				resizedSource.Seek(0, SeekOrigin.Begin);
				ApplicationServices.IsTakingPhoto = false;
				return new CameraResult(PictureStatus.PictureAvailable, resizedSource, null);
			}
		}

		/// <summary>
		/// A null result from CameraView counts as a cancel. Otherwise the stream goes through the
		/// same resize, dispose-if-replaced and rewind steps as the other paths.
		/// </summary>
		private async Task<CameraResult> TakePictureWithIntegratedCameraAsync()
		{
			var cameraViewResult = await CameraView.TakePictureAsync();

			if (cameraViewResult == null)
			{
				ApplicationServices.IsTakingPhoto = false;
				return new CameraResult(PictureStatus.Canceled, null, null);
			}

			var resizedSource = await ImageHelper.ResizeImageAsync(cameraViewResult, false);

			if (resizedSource != cameraViewResult)
			{
				cameraViewResult.Dispose();
			}

			resizedSource.Seek(0, SeekOrigin.Begin);
			ApplicationServices.IsTakingPhoto = false;
			return new CameraResult(PictureStatus.PictureAvailable, resizedSource, null);
		}

		/// <summary>
		/// The flag is raised here rather than in the two capture methods, which only clear it.
		/// </summary>
		public async Task<CameraResult> TakePicture()
        {
			ApplicationServices.IsTakingPhoto = true;

			try
            {

                // The integrated camera is used only on Android and only when the session's user
                // settings enable it. Every other platform or setting falls through to the plugin
                // camera.
                if (Device.RuntimePlatform == Device.Android && ApplicationServices.Session.UserSettings.AndroidPhotoIntegrated)
                {
                    return await TakePictureWithIntegratedCameraAsync();
                }

                return await TakePictureWithNativeCameraAsync();
            }
			catch (Exception ex)
			{
				ApplicationServices.IsTakingPhoto = false;
				return new CameraResult(PictureStatus.CameraFault, null, ex);
			}
		}

		/// <summary>
		/// Unlike TakePicture, this method relies on each selection method to catch its own
		/// exceptions and report them as SelectionFault.
		/// </summary>
		public async Task<CameraResult> SelectPicture()
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				return await iOSPhotoSelectionAsync();
			}

			return await DefaultPhotoSelectionAsync();
		}
	}

	/// <summary>
	/// Status says how the capture ended. Source is set only for PictureAvailable, and Exception
	/// only for the fault statuses. Disposing the result disposes Source, so whoever receives it
	/// owns the stream.
	/// </summary>
	public class CameraResult : IDisposable
    {
		public PictureStatus Status { get; }
		public Stream Source { get; }
		public Exception Exception { get; }

		public CameraResult(PictureStatus status, Stream fileStream = null, Exception exception = null)
        {
			Status = status;
			Source = fileStream;
			Exception = exception;
		}

		public void Dispose()
		{
			Source?.Dispose();
		}
	}
}
