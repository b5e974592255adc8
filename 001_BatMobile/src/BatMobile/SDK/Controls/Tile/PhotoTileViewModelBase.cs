using System;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;

namespace BatMobile.SDK.Controls.Tile
{
    /// <summary>
    /// Base class for TileViewModel which require photo asynchronous dowload.
    /// </summary>
    public abstract class PhotoTileViewModelBase : TileViewModel
    {
        /// <summary>
        /// Retrieve the photo's attachment
        /// </summary>
        protected PieceJointeViewModel _pjVM;

        /// <summary>
        /// The GMAO's entity
        /// </summary>
        protected IIllustrated _iIllustratedDoc;

        /// <summary>
        /// Downloadable photo's path
        /// </summary>
        protected string _downloadedPhotoPath;

        /// <summary>
        /// The application-specific default path.
        /// </summary>
        /// <value>The default photo.</value>
        public abstract string DefaultPhoto { get; }

        /// <summary>
        /// Gets the piece jointe (attachment) of the illustrated document.
        /// </summary>
        /// <returns>The piece jointe.</returns>
        protected abstract PieceJointe GetPieceJointe();

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <value>The attachment.</value>
        protected PieceJointeViewModel PjVM
        {
            get
            {
                // Built on first access rather than in the constructor, so the abstract
                // GetPieceJointe runs only after the derived constructor has completed, and only
                // once per instance.
                if (_pjVM == null)
                {
                    _pjVM = new PieceJointeViewModel(_iIllustratedDoc, GetPieceJointe());
                }

                return _pjVM;
            }
        }

        /// <summary>
        /// Indicate if a dowload is currently running or not.
        /// </summary>
        protected bool _photoInProgress = false;

        /// <summary>
        /// Perform purposes to detect if a downloading is currently running.
        /// </summary>
        /// <value>true if there is a downloading is currently running, false otherwise.</value>
        public bool PhotoInProgress
        {
            get
            {
                return _photoInProgress;
            }

            set
            {
                _photoInProgress = value;
                OnPropertyChanged("PhotoInProgress");
            }
        }

        /// <summary>
        /// "Fallback" photo : return the default photo if the session parameter is active
		/// or if the file retrieval failed.
        /// </summary>
        /// <value>The photo.</value>
        public override string Photo
        {
            get
            {
                // With no session or no settings, the null-conditional chain counts thumbnails as
                // active. InError is checked before the retrieval guards, so once a download
                // fails, reads return the default photo instead of retrying.
                if (string.IsNullOrEmpty(PjVM.PJ.FileName) || InError || ApplicationServices.Session?.UserSpaceSettings?.AreThumbnailsDeactivated == true)
                {
                    return DefaultPhoto;
                }

                // In this case, the photo is stored locally but still to retrieve	
                if (string.IsNullOrEmpty(_downloadedPhotoPath) && !PhotoInProgress && _photoCanBeRetrieved)
                {
                    // Started without being awaited. The three guards keep repeated reads from
                    // issuing a second request while one is pending.
                    GetPhotoAsync();
                }

                // Empty or null until the download completes. GetPhotoAsync then raises Photo so
                // bindings read this getter again.
                return _downloadedPhotoPath;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is photo available.
        /// </summary>
        /// <value><c>true</c> if this instance is photo available; otherwise, <c>false</c>.</value>
        public bool IsPhotoAvailable { get => !string.IsNullOrEmpty(_downloadedPhotoPath); }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatMobile.SDK.Controls.Tile.PhotoTileViewModelBase"/> class.
        /// </summary>
        /// <param name="iIllustratedDoc">Gmao's entity.</param>
        public PhotoTileViewModelBase(IIllustrated iIllustratedDoc)
        {
            this._iIllustratedDoc = iIllustratedDoc;
        }

        /// <summary>
        /// Tries to retrieve the photo from web service API.
        /// </summary>
        public virtual async Task GetPhotoAsync()
        {
            // Don't spam server with async calls
            _photoCanBeRetrieved = false;
            // Set before the await so a Photo read during the download does not start another one.
            PhotoInProgress = true;
            InError = false;

            var result = await ResourceBringerService.Instance.BringResourceFileAsync(
                    _iIllustratedDoc.GetAttachmentKey(PjVM.PJ.FileName),
                    _iIllustratedDoc.GetAttachmentWebServiceRelativeURI(PjVM.PJ.FileName),
                    SolbeRia.PCL.ResourceBringer.ResourceOutputFormat.ORIGINAL,
                    BringResourceErrorHandling.Nothing
                );

            // A failed download leaves InError true, which makes later Photo reads return
            // DefaultPhoto.
            InError = !result.ResourceAvailable;
            _downloadedPhotoPath = result.ResourcePath;

            PhotoInProgress = false;
            _photoCanBeRetrieved = true;
            // Raised last, once the flags are reset, so the re-read sees the final state.
            OnPropertyChanged("Photo");
        }
    }
}
