/*
 * Wraps a single Comment for display. It exposes the comment's text and date, layout flags that
 * the owning list sets (whether the comment starts a run by one author, whether its date is shown)
 * and edit state. After construction the name reads "..." and the avatar is empty until
 * LoadVMAsync looks up the author by username. A found user supplies full name and initials, and
 * when the user has a picture a download through the resource service makes the local path the
 * Avatar. An unknown user falls back to the raw username and its upper-cased first letter.
 */
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.Site.Reserve.Comments;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.FormTabs.Comments
{
    public class CommentViewModel : ObservableObject
    {
        private bool _isAvatarLoading;
        private string _initiales;
        private string _avatar;
        private bool _isFirstUserComment;
        private bool _displayDate;
        private bool _isInEdition;

        protected SiteModel _chantier;

        public bool IsFirstUserComment
        {
            get
            {
                return _isFirstUserComment;
            }
            set
            {
                _isFirstUserComment = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayDate
        {
            get
            {
                return _displayDate;
            }
            set
            {
                _displayDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set only after a successful download in LoadPhotoAsync, and raises no change
        /// notification.
        /// </summary>
        public bool IsAvatarLoaded { get; set; }
        /// <summary>
        /// Set to false when the user has no picture; the tab's LoadAvatars retries photos only
        /// where this is true and IsAvatarLoaded is false.
        /// </summary>
        public bool HasAvatar { get; set; }

        public bool IsAvatarLoading
        {
            get
            {
                return _isAvatarLoading;
            }
            set
            {
                _isAvatarLoading = value;
                OnPropertyChanged();
            }
        }

        public string Initiales
        {
            get
            {
                return _initiales;
            }
            set
            {
                _initiales = value;
                OnPropertyChanged();
            }
        }

        public Comment Comment { get; private set; }
        public PieceJointeViewModel PieceJointeVM { get; private set; }
        /// <summary>
        /// Reads and writes the wrapped Comment's Text directly, so an edit is already in the
        /// Comment object that the tab later saves.
        /// </summary>
        public string Text
        {
            get
            {
                return Comment.Text;
            }

            set
            {
                Comment.Text = value;
                OnPropertyChanged();
            }
        }
        public string Avatar
        {
            get
            {
                return _avatar;
            }

            set
            {
                _avatar = value;
                OnPropertyChanged();
            }
        }
        public string FullName { get; protected set; }
        public UserDto User { get; protected set; }
        /// <summary>
        /// Starts false; the tab sets it when this comment's text is edited.
        /// </summary>
        public bool HasChanged { get; set; }

        public DateTime Date => Comment.Date;
        /// <summary>
        /// "g" is the current culture's short date followed by its short time.
        /// </summary>
        public virtual string DateString => Date.ToString("g");

        public bool IsInEdition
        {
            get
            {
                return _isInEdition;
            }
            set
            {
                _isInEdition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fixed at construction; the tab passes true only for the session user's own comments
        /// while commenting is allowed.
        /// </summary>
        public bool IsEditable { get; protected set; }

        public CommentViewModel(SiteModel chantier, Comment comment, bool canEdit)
        {
            _chantier = chantier;
            Comment = comment;
            HasChanged = false;
            // Placeholder shown until LoadUserDataAsync resolves the author's name.
            FullName = "...";
            Avatar = string.Empty;
            IsEditable = canEdit;
        }

        private async Task LoadUserDataAsync()
        {
            // Looks up the author by the username stored in the comment; a null result selects the
            // fallback below.
            User = await UsersAccessor.GetUserByKeyAsync(Comment.Username).NoSync();

            if (User == null)
            {
                // Falls back to the raw username, and its upper-cased first character becomes the
                // initials, so Username must be non-empty here.
                FullName = Comment.Username;
                Initiales = FullName[0].ToString().ToUpper();
            }
            else
            {
                FullName = User.GetUserFullName();
                Initiales = User.GetUserInitials();

                if (User.HasPicture)
                {
                    // Not awaited, so the photo download continues while the name is published
                    // below.
                    LoadPhotoAsync();
                }
                else
                {
                    HasAvatar = false;
                }
            }

            // FullName has a plain setter with no notification, so the change is raised here after
            // either branch has set it.
            OnPropertyChanged(nameof(FullName));
        }

        public async Task LoadPhotoAsync()
        {
            // Brackets the download so the view can show progress; it is reset whether or not the
            // resource came back.
            IsAvatarLoading = true;

            BringResourceResult downloadResult = await ResourceBringerService.Instance.BringResourceFileAsync(User.GetAttachmentKey(User.GetPictureIdentifier()),
                                                                                                             User.GetAttachmentWebServiceRelativeURI(User.GetPictureIdentifier()),
                                                                                                             ResourceOutputFormat.IMAGE,
                                                                                                             BringResourceErrorHandling.Nothing);

            // An unavailable resource leaves Avatar empty and IsAvatarLoaded false.
            if (downloadResult.ResourceAvailable)
            {
                Avatar = downloadResult.ResourcePath;
                IsAvatarLoaded = true;
            }

            IsAvatarLoading = false;
        }

        /// <summary>
        /// Called by the tab after it creates the view model; it only loads author data.
        /// </summary>
        public async Task LoadVMAsync()
        {
            await LoadUserDataAsync();
        }
    }
}
