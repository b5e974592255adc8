/*
 * Presents one history entry for display: its date, the author's name and initials, and the
 * author's avatar. The constructor sets placeholder values. LoadVMAsync then looks up the author
 * through the users accessor. For a known user with a picture, LoadPhotoAsync downloads the
 * picture and publishes its local file path as Avatar. Subclasses can override Date,
 * DateIndicator, Intitule and LoadVMAsync.
 */
using System;
using System.Threading.Tasks;

using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.Site.Reserve.History;
using BatMobile.Skeleton.Users;
using Humanizer;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    public class HistoryElementViewModel : ObservableObject
    {
        #region Private attributes

        private bool                            _isAvatarLoading;
        private string                          _avatar;
        private string                          _fullName;
        private string                          _initiales;

        protected HistoryElement                _historyElement;
        #endregion


        #region Properties

        /// <summary>
        /// Set only by LoadPhotoAsync after a successful download. Unlike the backed properties, it
        /// raises no change notification.
        /// </summary>
        public bool                             IsAvatarLoaded
        {
            get;
            set;
        }
        /// <summary>
        /// True from the constructor until LoadUserDataAsync finds no user, or a user without a
        /// picture. Changes to it raise no notification.
        /// </summary>
        public bool                             HasAvatar
        {
            get;
            set;
        }
        public bool                             IsAvatarLoading
        {
            get
            {
                return _isAvatarLoading;
            }
            set
            {
                _isAvatarLoading                = value;

                OnPropertyChanged("IsAvatarLoading");
            }
        }
        public string                           Avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                _avatar                         = value;

                OnPropertyChanged("Avatar");
            }
        }
        public virtual DateTime                 Date
        {
            get
            {
                // The stored date is converted to the device's local time zone before display.
                return _historyElement.Date.ToLocalTime();
            }
        }
        public virtual string                   DateIndicator
        {
            get
            {
                // Humanizer turns the local date into relative wording such as "2 hours ago",
                // which is then uppercased.
                return Date.Humanize().ToUpper();
            }
        }
        public string                           FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName                       = value;

                OnPropertyChanged("FullName");
            }
        }
        public string                           Initiales
        {
            get
            {
                return _initiales;
            }
            set
            {
                _initiales                      = value;

                OnPropertyChanged("Initiales");
            }
        }
        public UserDto                          User
        {
            get;
            protected set;
        }
        public virtual string                   Intitule
        {
            get;
            protected set;
        }

        #endregion



        public HistoryElementViewModel(HistoryElement historyElement)
        {
            _historyElement                     = historyElement;

            // These placeholders stay until LoadUserDataAsync resolves the author.
            FullName                            = "...";
            Avatar                              = string.Empty;
            HasAvatar                           = true;
        }



        private async Task                      LoadUserDataAsync()
        {
            // The history element stores the author only as a key, which is looked up here.
            User                                = await UsersAccessor.GetUserByKeyAsync(_historyElement.User);

            if (User == null)
            {
                // When no user is found, the raw key becomes the name and its first character,
                // uppercased, becomes the initials; for example, the key "jdoe" gives "J".
                FullName                        = _historyElement.User;
                Initiales                       = FullName[0].ToString().ToUpper();
                HasAvatar                       = false;
            }
            else
            {
                FullName                        = User.GetUserFullName();
                Initiales                       = User.GetUserInitials();

                if (User.HasPicture)
                {
                    // The download is started without being awaited, so this method returns with
                    // the name and initials set while the avatar may still be loading.
                    LoadPhotoAsync();
                }
                else
                {
                    HasAvatar                   = false;
                }
            }

            OnPropertyChanged("FullName");
        }
        /// <summary>
        /// Reads User, so LoadUserDataAsync must have set a non-null User first.
        /// </summary>
        public async Task                       LoadPhotoAsync()
        {
            IsAvatarLoading                     = true;

            // Both the cache key and the web service path are derived from the user's picture
            // identifier, and the Nothing error-handling mode is passed.
            BringResourceResult                 downloadResult          = await ResourceBringerService.Instance.BringResourceFileAsync(User.GetAttachmentKey(User.GetPictureIdentifier()), User.GetAttachmentWebServiceRelativeURI(User.GetPictureIdentifier()), SolbeRia.PCL.ResourceBringer.ResourceOutputFormat.IMAGE, BringResourceErrorHandling.Nothing);
            if (downloadResult.ResourceAvailable)
            {
                Avatar                          = downloadResult.ResourcePath;
                IsAvatarLoaded                  = true;
            }

            // The loading flag is cleared whether or not the file became available. On failure,
            // Avatar stays empty and IsAvatarLoaded stays false.
            IsAvatarLoading                     = false;
        }

        public virtual async Task LoadVMAsync()
        {
            // Loading at this level consists only of resolving the author and possibly starting
            // the avatar download.
            await LoadUserDataAsync();
        }
    }
}
