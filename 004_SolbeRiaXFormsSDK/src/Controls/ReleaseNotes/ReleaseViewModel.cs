/*
 * Binding model for one popup page built from a ReleaseNote. It exposes the note's title, infos
 * and media, and resolves image and video paths either as absolute URIs or as embedded resources
 * in ReleaseNotesService.AssetsAssembly. It also offers a command that retries a failed video. The
 * close and previous-version commands and the label are assigned by the owning view model, which
 * also sets VideoResource to null when the popup closes.
 */
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.VideoPlayer;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using SolbeRia.XForms.SDK.Wordings;
using Octane.Xamarin.Forms.VideoPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.ReleaseNotes
{
    public class ReleaseViewModel : ObservableObject
    {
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
                // No path gives null; a well-formed absolute URI loads from that address, and
                // anything else is treated as a resource name in the assets assembly. A new source
                // is built on every read.
                if (String.IsNullOrEmpty(ImagePath)) return null;
                if (Uri.IsWellFormedUriString(ImagePath, UriKind.Absolute))
                {
                    return ImageSource.FromUri(new Uri(ImagePath));
                }
                else
                {
                    return ImageSource.FromResource(ImagePath, ReleaseNotesService.AssetsAssembly);
                }
            }
        }

        private VideoSource _videoResource = null;
        public VideoSource VideoResource {
            get { return _videoResource; }
            set {
                // Raises a change notice so a bound player swaps or drops its source, for example
                // when Close sets it to null.
                _videoResource = value;
                this.OnPropertyChanged(nameof(VideoResource));
            }
        }
        /// <summary>
        /// Visibility depends only on whether the path string is set, not on whether loading
        /// succeeded.
        /// </summary>
        public bool ImageVisible => String.IsNullOrEmpty(ImagePath) == false;
        public bool VideoVisible => String.IsNullOrEmpty(VideoPath) == false;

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
            InfosVM.AddRange(Infos.Select(info => new ReleaseNoteInfoViewModel(info)));
            // The video source is resolved once at construction, unlike ImageResource, which is
            // rebuilt on each read.
            UpdateVideoResource();
        }

        void UpdateVideoResource()
        {
            if (!String.IsNullOrEmpty(VideoPath))
            {
                if (Uri.IsWellFormedUriString(VideoPath, UriKind.Absolute))
                {
                    VideoResource = VideoSource.FromUri(VideoPath);
                }
                else
                {
                    VideoResource = VideoSource.FromResource(VideoPath, ReleaseNotesService.AssetsAssembly);
                }
            }
            else
            {
                VideoResource = null;
            }
        }

        public void ReloadVideo(CustomVideoPlayer player)
        {
            // Only a player flagged as failed is reloaded, and the flag is cleared before the
            // reload starts.
            if (player != null && player.HasFailed)
            {
                player.HasFailed = false;
                player.ReloadVideo();
            }
        }
    }
}
