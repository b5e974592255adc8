/*
 * Presents one attachment (PJ) of an IPicturable document to a photo gallery and downloads its
 * file lazily. Reading Photo starts GetPhoto without awaiting it and returns the current path,
 * null before the first download ends; GetPhoto then stores the path, sets the error flags and
 * raises Photo changed so bindings read it again. RetryDownloadPhoto re-arms that first download
 * attempt and asks for fallback error handling on it.
 */
using BatMobile.Services;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Skeleton.Model;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.PCL.ResourceBringer;

namespace BatMobile.Skeleton.Save
{
    /// <summary>
    ///     A view model for performing the BringResourceService operations
    /// </summary>
    public class PieceJointeViewModel : ObservableObject, IGalleryPhoto
    {
        #region Properties

        #region PJ

        public PieceJointe PJ { get; set; }
        #endregion
        #region Tag

        public string Tag => PJ.Tag;

        #endregion
        #region PhotoInProgress

        protected bool _photoInProgress;
        public bool PhotoInProgress
        {
            get => _photoInProgress;
            set
            {
                _photoInProgress = value;
                OnPropertyChanged(nameof(PhotoInProgress));
            }
        }

        #endregion

        #region Photo

        #region File

        protected bool _firstTry = true;

        protected string _downloadResult;
        public virtual string Photo
        {
            get
            {
                // No file name means no download and an empty string.
                if (string.IsNullOrEmpty(PJ?.FileName))
                {
                    return string.Empty;
                }
                else
                {
                    // _firstTry is cleared before the call, so the Photo change raised by
                    // GetPhoto, or an empty result, does not start another download; only
                    // RetryDownloadPhoto sets it again.
                    if (string.IsNullOrEmpty(_downloadResult) && !PhotoInProgress && _firstTry)
                    {
                        _firstTry = false;
                        GetPhoto();
                    }
                    return _downloadResult;
                }
            }
        }
        #endregion

        #endregion
        #region IsSelected

        protected bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        #endregion
        #region InConnectionErrorState

        protected bool _inConnectionErrorState;
        public bool InConnectionErrorState
        {
            get
            {
                return _inConnectionErrorState;
            }
            set 
            {
                _inConnectionErrorState = value;
                OnPropertyChanged(nameof(InConnectionErrorState));
                OnPropertyChanged(nameof(NotInConnectionErrorState));
            }
        }

        #endregion
        #region InErrorState

        protected bool _inErrorState;
        public bool InErrorState
        {
            get
            {
                return _inErrorState;
            }
            set
            {
                _inErrorState = value;
                OnPropertyChanged(nameof(InErrorState));
                OnPropertyChanged(nameof(NotInErrorState));
            }
        }
        #endregion
        #region NotInConnectionErrorState
        /// <summary>
        /// Negations for bindings; the setters of the base flags raise their change events.
        /// </summary>
        public bool NotInConnectionErrorState => !InConnectionErrorState;
        public bool NotInErrorState => !InErrorState;

        protected bool _wasInConnectionErrorState;

        #endregion

        #endregion
        
        #region Constructors, Destructor

        protected IPicturable _iPicturableDoc;

        /// <summary>
        /// Keeps the document that builds the attachment key and web service URI used by GetPhoto.
        /// </summary>
        internal PieceJointeViewModel(IPicturable iIllustratedDoc, PieceJointe pj)
        {
            _iPicturableDoc = iIllustratedDoc;
            PJ = pj;
        }

        #endregion

        #region Methods
        protected virtual async Task GetPhoto()
		{
            PhotoInProgress = true;
            // The fallback handling is used only on the attempt right after RetryDownloadPhoto.
            BringResourceResult result = await ResourceBringerService.Instance.BringResourceFileAsync(_iPicturableDoc.GetAttachmentKey(PJ.FileName),
                                                                                                       _iPicturableDoc.GetAttachmentWebServiceRelativeURI(PJ.FileName),
                                                                                                       ResourceOutputFormat.ORIGINAL,
                                                                                                       _wasInConnectionErrorState ? BringResourceErrorHandling.FallbackToDefaultFile : BringResourceErrorHandling.Default);
            PhotoInProgress = false;
            _downloadResult = result.ResourcePath;
            // Available clears both flags, NoConnection sets only the connection flag, and any
            // other status sets only InErrorState.
            InErrorState = result.Status != ResourceBringerStatus.Available && result.Status != ResourceBringerStatus.NoConnection;
            InConnectionErrorState = result.Status == ResourceBringerStatus.NoConnection;
            // Resets so the fallback covers a single attempt.
            _wasInConnectionErrorState = false;
            // Raised after the path is stored so a bound view reads the new value.
            OnPropertyChanged(nameof(Photo));
        }

        public void RetryDownloadPhoto()
        {
            // Re-arms the lazy download; the raised Photo change makes a bound view read Photo,
            // which downloads again only if no path is stored yet.
            _firstTry = true;
            _wasInConnectionErrorState = true;
            InConnectionErrorState = false;
            OnPropertyChanged(nameof(Photo));
        }

        #endregion
    }
}
