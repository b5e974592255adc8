/*
 * Drives a support popup that either downloads a user's transferred data archive and unpacks it
 * into that user's directory, or starts a debug session on data already on the device.
 * ValidateAsync fetches the file named by FilePath using the cloud credentials. CopyDataAsync then
 * wipes and recreates the user folder and extracts the zip into it, while IsLoading brackets the
 * work and ErrorMessage reports failures. Connect builds a SpaceDto with fixed debug names from
 * DebugUserId and DebugSpace, deriving the space id from a database file when none is typed. It
 * hands that SpaceDto to the start callback given to the constructor.
 */
using BatMobile.Services;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.SDK.Utils;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using static BatMobile.Support.SupportTransfertViewModel;

namespace BatMobile.Support
{

    public class SupportDownloadViewModel : ObservableObject
    {
        #region Properties

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));

                // The null-conditional call matters because the constructor sets IsLoading before
                // DownloadUserDataCommand is created.
                DownloadUserDataCommand?.ChangeCanExecute();
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private string _filePath;
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        private string _cloudUsername;
        public string CloudUsername
        {
            get => _cloudUsername;
            set
            {
                _cloudUsername = value;
                OnPropertyChanged(nameof(CloudUsername));
            }
        }

        private string _cloudPassword;
        public string CloudPassword
        {
            get => _cloudPassword;
            set
            {
                _cloudPassword = value;
                OnPropertyChanged(nameof(CloudPassword));
            }
        }

        private string _debugUserId;
        public string DebugUserId
        {
            get => _debugUserId;
            set
            {
                _debugUserId = value;
                OnPropertyChanged(nameof(DebugUserId));
            }
        }

        private string _debugSpace;
        public string DebugSpace
        {
            get => _debugSpace;
            set
            {
                _debugSpace = value;
                OnPropertyChanged(nameof(DebugSpace));
            }
        }

        /// <summary>
        /// Connect is the only code here that invokes this callback, passing the debug user id and
        /// a built space.
        /// </summary>
        private Func<string, SpaceDto, Task> _startAction;
        public MutexAsyncCommand DownloadUserDataCommand { get; private set; }
        public MutexAsyncCommand DebugConnectionCommand { get; private set; }
        public MutexAsyncCommand ClosePopupCommand { get; private set; }

        #endregion

        public SupportDownloadViewModel(Func<string, SpaceDto, Task> startAction)
        {
            _startAction = startAction;
            // These setters run before the commands are assigned, so property change handlers must
            // tolerate null commands.
            IsLoading = false;
            ErrorMessage = "";

            DownloadUserDataCommand = new MutexAsyncCommand(ValidateAsync);
            DebugConnectionCommand = new MutexAsyncCommand(Connect);
            ClosePopupCommand = new MutexAsyncCommand<PopupPage>((page) => ClosePopup(page));
        }

        private async Task ClosePopup(PopupPage popup)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        private async Task Connect()
        {
            // A typed space id is passed through unchanged; only an empty or whitespace value
            // triggers the lookup in the user's files.
            if (string.IsNullOrWhiteSpace(DebugSpace))
            {
                var files = await IOHelper.GetFiles(PathFactoryBase.GetUserDirectory(DebugUserId));
                var database = files.FirstOrDefault(f => f.Name.Contains("_database"));
                if (database == null)
                {
                    ErrorMessage = "Base de données introuvable";
                    return;
                }
                // This writes the backing field, so DebugSpace raises no change notification. The
                // space id is the first database file's name up to "_database", for example
                // "abc_database.db" gives "abc".
                _debugSpace = database.Name.Substring(0, database.Name.IndexOf("_database"));
            }

            // Every SpaceDto and OrganizationDto field except SourceId is a fixed literal, so only
            // the user id and space id vary between calls.
            await _startAction(DebugUserId, new SpaceDto { SourceId = _debugSpace, Name = "DEBUG", Organization = new OrganizationDto { Id = "debug_organization", Name = "DEBUGO", CustomerId = "debug_customer" } });
        }

        private async Task ValidateAsync()
        {
            try
            {
                // Clearing ErrorMessage first removes the message left by a previous failed
                // attempt.
                IsLoading = true;
                ErrorMessage = "";

                var path = await SupportUploadService.TryDownloadFile(FilePath, CloudUsername, CloudPassword);
                await CopyDataAsync(path);
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException gets this message; any other exception, including
                // failures while deriving the username or extracting, falls to the general catch
                // below.
                ErrorMessage = $"Erreur HTTP";
            }
            catch
            {
                ErrorMessage = "Erreur inconnue";
            }
            finally
            {
                // Running in finally, this resets IsLoading after success and failure alike, so
                // the download command's state is re-evaluated either way.
                IsLoading = false;
            }
        }

        private async Task CopyDataAsync(string path)
        {
            var fileNameSegments = FilePath.Split('/');
            // The username is the last '/' segment of FilePath up to the transfer suffix, for
            // example "exports/user1" followed by the suffix gives "user1"; without the suffix
            // IndexOf returns -1 and Substring throws.
            var username = fileNameSegments.Last().Substring(0, fileNameSegments.Last().IndexOf(SupportTransferFileSuffix));
            var folderPath = PathFactoryBase.GetUserDirectory(username);

            // Deleting and recreating the folder makes the archive replace the user's data rather
            // than merge, since ExtractToDirectory throws when a target file already exists.
            await IOHelper.DeleteFolder(folderPath);
            await IOHelper.CreateDirectoryStructureIfNeeded(folderPath);

            System.IO.Compression.ZipFile.ExtractToDirectory(path, folderPath);
        }
    }
}
