/*
 * Builds a zip of the signed-in user's data folder, adds the older database file when one exists,
 * and hands the archive to SupportUploadService for upload under the support identifier typed into
 * Id. UploadUserData runs the whole sequence: it sets IsLoading and IsCopying while the archive is
 * built, clears IsCopying before the upload, then deletes the zip and closes the popup. The two
 * flags feed the CanExecute checks of the upload and close commands, so the popup cannot be closed
 * while files are being zipped.
 */
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BatMobile.Support
{
	public class SupportTransfertViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
	{
		#region fields

		#endregion

		#region properties

		public bool IsLoading
		{
			get => _isLoading;
			set
			{
				_isLoading = value;
				OnPropertyChanged(nameof(IsLoading));
				// CanSend reads IsLoading, so the upload command must re-query it here; the null
				// check covers the constructor, which sets this before the command exists.
				UploadUserDataCommand?.ChangeCanExecute();
			}
		}
		private bool _isLoading;

		public bool IsCopying
		{
			get => _isCopying;
			set
			{
				_isCopying = value;
				OnPropertyChanged(nameof(IsCopying));
				// Closing is disabled while copying so the popup cannot be dismissed halfway
				// through building the archive.
				ClosePopupCommand?.ChangeCanExecute();
			}
		}
		private bool _isCopying;

		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				_errorMessage = value;
				OnPropertyChanged(nameof(ErrorMessage));
			}
		}
		private string _errorMessage;

		/// <summary>
		/// A whitespace-only Id passes this check; it is trimmed only inside UploadUserData.
		/// </summary>
		public bool CanSend => !string.IsNullOrEmpty(Id) && !IsLoading;

		public string Id
		{
			get => _id;
			set
			{
				_id = value;
				OnPropertyChanged(nameof(Id));
				UploadUserDataCommand?.ChangeCanExecute();
			}
		}
		private string _id;

		public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand UploadUserDataCommand
		{
			get;
			private set;
		}

		public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand ClosePopupCommand
		{
			get;
			private set;
		}

		public SupportTransfertViewModel()
		{
			IsLoading = false;
			Id = "";
			ErrorMessage = "";

			UploadUserDataCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<Rg.Plugins.Popup.Pages.PopupPage>(
				page => UploadUserData(page), _ => CanSend);

			ClosePopupCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<Rg.Plugins.Popup.Pages.PopupPage>(
				page => ClosePopup(page), _ => !IsCopying);
		}
		#endregion

		public static readonly string SupportTransferFileSuffix = "_databases";

		#region private methods

		private async Task ClosePopup(Rg.Plugins.Popup.Pages.PopupPage popup)
		{
			await DisplayPopupService.Instance.ClosePopupAsync(popup);
		}

		private async Task UploadUserData(Rg.Plugins.Popup.Pages.PopupPage popup)
		{
			try
			{
				IsLoading = true;
				IsCopying = true;
				ErrorMessage = "";
				// While an earlier upload waits for a connection or retries, TryUploadFile would
				// return without sending, and rebuilding the archive would break that upload.
				if (SupportUploadService.IsTrying)
				{
					ErrorMessage = Business.uploadUserDataInProgress;
					return;
				}
				Id = Id.Trim();

				// Example: a user Id of 42 gives "42_databases.zip" in the app cache directory.
				string cachePath = Path.Combine(FileSystem.CacheDirectory, Skeleton.ApplicationServices.Session.CurrentUser.Id + SupportTransferFileSuffix + ".zip");

				// ZipFile.CreateFromDirectory throws if the destination already exists, so any zip
				// left by an earlier run is removed first.
				if (await SDK.Utils.IOHelper.CheckFileExists(cachePath)) await SDK.Utils.IOHelper.DeleteFile(cachePath);

				ZipFile.CreateFromDirectory(PathFactoryBase.UserDirectory, cachePath);

				//gestion ancienne base
				string oldDatabasePath = Database.UserSpaceDatabaseManager.GetDatabaseDefaultPath(Skeleton.ApplicationServices.Session.CurrentUser.Username, string.Empty);
				// When the older database exists, the archive is unpacked and the database is
				// copied in as database.db3. The folder is then zipped again, because an existing
				// zip cannot be rebuilt in place.
				if (await SDK.Utils.IOHelper.CheckFileExists(oldDatabasePath))
				{
					//extraction
					string cacheDirPath = Path.Combine(FileSystem.CacheDirectory, Skeleton.ApplicationServices.Session.CurrentUser.Id);
					ZipFile.ExtractToDirectory(cachePath, cacheDirPath);

					//copie database
					await SDK.Utils.IOHelper.CopyFileAsync(oldDatabasePath, cacheDirPath, "database.db3");

					//suppression de l'ancien zip
					await SDK.Utils.IOHelper.DeleteFile(cachePath);

					//rezip
					ZipFile.CreateFromDirectory(cacheDirPath, cachePath);

					//suppression des fichiers extraits
					await SDK.Utils.IOHelper.DeleteFolder(cacheDirPath);
				}

				// The upload itself may wait a long time for a connection or retries, so closing
				// is allowed again from here.
				IsCopying = false;

				// The name passed in gets the attempt number appended inside TryUploadFile.
				await SupportUploadService.TryUploadFile(cachePath, Id, Skeleton.ApplicationServices.Session.CurrentUser.Id + SupportTransferFileSuffix);

				//suppression fichier temporaire
				await SDK.Utils.IOHelper.DeleteFile(cachePath);

				//close popup
				await DisplayPopupService.Instance.ClosePopupAsync(popup);
			}
			catch (HttpRequestException)
			{
				// A non-success HTTP status from the PUT surfaces here, because TryUploadFile
				// rethrows it.
				ErrorMessage = Business.uploadUserDataError;
			}
			catch
			{
				ErrorMessage = Business.uploadDataUserUnknownError;
			}
			finally
			{
				// Both flags are reset on every path so the commands become usable again after a
				// failure.
				IsLoading = false;
				IsCopying = false;
			}
		}
		#endregion
	}
}
