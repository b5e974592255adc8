/*
 * View model for a reserve's subcontractor tab. It exposes the subcontractor comment and a gallery
 * of the attachments flagged as subcontractor photos. LoadVMAsync builds that gallery only once:
 * it filters the reserve's attachments, wraps each one in a PieceJointeViewModel, and initialises
 * a CollectionViewSource. OpenFullScreenCommand opens a photo in full screen through the
 * platform's IUriOpener. Any exception raised while opening is shown to the user as a message
 * instead of being rethrown.
 */
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Base;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.FormTabs
{
    public class SubcontractorTabViewModel : ObservableObject, ITabViewModel
	{
        private bool _hasPhotos;
        private readonly ReserveModelBase _reserve;

        public string Observations => _reserve.SousTraitantCommentaire;

        /// <summary>
        /// Both null and "" count as no observations.
        /// </summary>
        public bool HasObservations => !String.IsNullOrEmpty(Observations);

        public bool HasPhotos
        {
            get { return _hasPhotos; }
            set
            {
                _hasPhotos = value;
                OnPropertyChanged(nameof(HasPhotos));
            }
        }

        protected CollectionViewSource<IGalleryPhoto> _stPhotos;
        public CollectionViewSource<IGalleryPhoto> STPhotos
        {
            get { return _stPhotos; }

            protected set
            {
                _stPhotos = value;
                OnPropertyChanged(nameof(STPhotos));
            }
        }

        protected PieceJointeViewModel _currentItemGallery;
        public PieceJointeViewModel CurrentItemGallery
        {
            get { return _currentItemGallery; }
            set
            {
                _currentItemGallery = value;
                OnPropertyChanged(nameof(CurrentItemGallery));
            }
        }
        public bool IsLoaded { get; set; }
        public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

        public SubcontractorTabViewModel(ReserveModelBase reserve)
        {
            _reserve = reserve;
            OpenFullScreenCommand = new MutexAsyncCommand<object>(OpenPieceJointeFullScreen);
            // HasPhotos stays true until LoadVMAsync replaces it with the real count.
            HasPhotos = true;
        }


        protected async Task OpenPieceJointeFullScreen(object param)
        {
            // A PieceJointeViewModel passed as the command parameter takes precedence over the
            // gallery's current item.
            var itemToShow = CurrentItemGallery;
            if (param is PieceJointeViewModel photoToShow)
            {
                itemToShow = photoToShow;
            }

            try
            {
                // Platforms other than Android and iOS fall through and open nothing.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await DependencyService.Get<IUriOpener>().OpenUri(itemToShow.Photo);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    // If permission is refused, nothing opens and no message is shown.
                    var permitted = await Permissions.RequestExternalStoragePermission();

                    if (permitted)
                    {
                        // On iOS every photo is passed, with the start index taken from the item's
                        // position in the view. An item that is not in the view gives -1.
                        await DependencyService.Get<IUriOpener>().OpenUris(STPhotos.Select(pj => pj.Photo).ToList(), STPhotos.View.IndexOf(itemToShow));
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is inserted into the localized error message.
                await Messager.MessageAsync(Ged.openDocErrorTitle, string.Format(Ged.openDocErrorMsg, ex.Message), BatMobile.Wording.Skeleton.ok);
            }
        }

        public async Task LoadVMAsync()
        {
            // The null check makes loading a one-time step, so later calls do not re-read the
            // reserve's attachments.
            if (STPhotos == null)
            {
                ObservableCollection<IGalleryPhoto> stPhotos = new ObservableCollectionExtended<IGalleryPhoto>(
                    _reserve.GetPieceJointes()
                        .Where(pj => pj.IsSTPhoto())
                        .Select(pj => new PieceJointeViewModel(_reserve, pj)));

                STPhotos = new CollectionViewSource<IGalleryPhoto>(stPhotos);

                await STPhotos.InitAsync();
                // This is evaluated only after InitAsync has completed.
                HasPhotos = STPhotos.Count > 0;
            }
        }
    }
}
