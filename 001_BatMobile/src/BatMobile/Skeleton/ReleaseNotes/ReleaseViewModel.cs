/*
 * Wraps one release note for display. It exposes the note's fields and, once in the constructor,
 * builds one view model per info entry. Image and video paths become sources: a well-formed
 * absolute URI is loaded by URI, and any other non-empty path is loaded as a resource.
 * ReloadVideoCommand retries a player only after that player reports a failure.
 */
using BatMobile.SDK.Utils;
using Octane.Xamarin.Forms.VideoPlayer;
using SolbeRia.PCL.SDK.Observable;
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Reflection;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.ReleaseNotes
{
    public class ReleaseViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        private VideoSource _videoResource;

        public ReleaseNote Model { get; private set; }

        public bool IsLastPage { get; private set; }

        public string Titre => Model.Titre;

        public List<ReleaseNoteInfo> Infos => Model.Infos;

        public ObservableCollectionExtended<ReleaseNoteInfoViewModel> InfosVM { get; set; }

        public string ImagePath => Model.ImagePath;

        public string AnimationFile => Model.AnimationFile;

        public string VideoPath => Model.VideoPath;

        public ImageSource ImageResource
        {
            get
            {
                // A null or empty path gives no image source, so nothing is loaded.
                if (string.IsNullOrEmpty(ImagePath))
                    return null;
                // This is worked out again on every read, not cached. For example, a path with a
                // scheme such as http is an absolute URI and loads by URI, while a name like
                // Images.logo.png is not and is looked up in this class's assembly.
                return Uri.IsWellFormedUriString(ImagePath, UriKind.Absolute)
                    ? ImageSource.FromUri(new Uri(ImagePath))
                    : ImageSource.FromResource(ImagePath, typeof(ReleaseViewModel).GetTypeInfo().Assembly);
            }
        }

        public VideoSource VideoResource
        {
            get { return _videoResource; }
            set
            {
                _videoResource = value;
                // Raising the change lets bindings pick up a source assigned after construction.
                OnPropertyChanged(nameof(VideoResource));
            }
        }

        public bool ImageVisible => ImagePath != "";

        public bool VideoVisible => !string.IsNullOrEmpty(VideoPath);

        public string PreviousVersionLabel { get; set; }

        public MutexAsyncCommand ClosePopupCommand { get; set; }

        public MutexAsyncCommand OpenPreviousRNICommand { get; set; }

        public Command<CustomVideoPlayer> ReloadVideoCommand { get; set; }

        public ReleaseViewModel(ReleaseNote model, bool isLastPage)
        {
            Model = model;
            IsLastPage = isLastPage;
            ReloadVideoCommand = new Command<CustomVideoPlayer>(ReloadVideo);

            InfosVM = new ObservableCollectionExtended<ReleaseNoteInfoViewModel>();
            // Model and its Infos must be non-null here; each info gets exactly one wrapper, in
            // the model's order.
            InfosVM.AddRange(Infos.Select(info => new ReleaseNoteInfoViewModel(info)));

            // This runs after Model is set because the video source is derived from VideoPath.
            UpdateVideoResource();
        }

        private void UpdateVideoResource()
        {
            // The rule matches ImageResource, but an empty path here explicitly clears the source
            // to null.
            if (!string.IsNullOrEmpty(VideoPath))
            {
                if (Uri.IsWellFormedUriString(VideoPath, UriKind.Absolute))
                {
                    VideoResource = VideoSource.FromUri(VideoPath);
                }
                else
                {
                    VideoResource = VideoSource.FromResource(VideoPath, (Assembly)null);
                }
            }
            else
            {
                VideoResource = null;
            }
        }

        public void ReloadVideo(CustomVideoPlayer player)
        {
            if (player != null)
            {
                if (player.HasFailed)
                {
                    // The flag is cleared before reloading so that a new failure can set it again
                    // and be retried by the next command. Players that have not failed are left
                    // untouched.
                    player.HasFailed = false;
                    player.ReloadVideo();
                }
            }
        }
    }
}
