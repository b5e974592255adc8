/*
 * View model for the client reserve of one reserve model, together with the client's final photos
 * shown as a gallery. The constructor keeps the model and wires the full-screen command.
 * LoadVMAsync then fetches the client reserve, which may be null, builds the photo collection on
 * the first call and recomputes HasPhotos. InitClientReserveIfNeededAsync creates a reserve on
 * demand. The ClientReserve setter raises no change event, so NotifyClientReserveChanged must
 * follow any load or edit for the pass-through properties to refresh. Those properties read null
 * or false while no reserve is loaded.
 */
namespace BatMobile.Site.Reserve
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Threading.Tasks;
    using SolbeRia.XForms.SDK.Utils;
    using BatMobile.SDK.Controls.PhotoGallery;
    using BatMobile.Skeleton;
    using BatMobile.Skeleton.Utils;
    using BatMobile.Skeleton.Model;
    using BatMobile.Skeleton.Save;
    using BatMobile.Site.Reserve.OPR;
    using BatMobile.SDK.Utils;

    public class ClientReserveViewModel : ObservableObject
    {
        private readonly ReserveOprModel _reserve;

        public ClientReserve ClientReserve { get; private set; }
        public string Intitule => ClientReserve?.Intitule;
        public string Investigations => ClientReserve?.Investigations;
        public DateTime? DateApparition => ClientReserve?.DateApparition;
        /// <summary>
        /// A date equal to the NO_DATE_SELECTED value counts as no date, so the date is hidden even
        /// though it is non-null.
        /// </summary>
        public bool IsDateApparitionVisible => ClientReserve?.DateApparition != null && ClientReserve.DateApparition != ApplicationServices.NO_DATE_SELECTED;
        public Dictionary<string, string> QuestionsReponses => ClientReserve?.QuestionsReponses;

        protected CollectionViewSource<IGalleryPhoto> _photosClient;
        public CollectionViewSource<IGalleryPhoto> PhotosClient
        {
            get => _photosClient;
            protected set
            {
                _photosClient = value;
                OnPropertyChanged(nameof(PhotosClient));
            }
        }

        private bool _hasPhotos;
        public bool HasPhotos
        {
            get => _hasPhotos;
            set
            {
                _hasPhotos = value;
                OnPropertyChanged(nameof(HasPhotos));
                // HasClientReserve reads HasPhotos, so it is raised here too.
                OnPropertyChanged(nameof(HasClientReserve));
            }
        }
        /// <summary>
        /// Needs a loaded reserve, plus either one filled field or photos; for example, an empty
        /// title, no date, no answers and one photo gives true, while a null ClientReserve gives
        /// false whatever the photos.
        /// </summary>
        public bool HasClientReserve => ClientReserve != null && ((IsDateApparitionVisible || !string.IsNullOrEmpty(Intitule) || !string.IsNullOrEmpty(Investigations) || QuestionsReponses != null && QuestionsReponses.Count > 0) || HasPhotos);
        public bool HasQuitus => ClientReserve?.HasQuitus ?? false;
        public string QuitusIdentite => ClientReserve?.QuitusIdentite;
        public string QuitusObservation => ClientReserve?.QuitusObservation;
        public DateTime? QuitusDate => ClientReserve?.QuitusDate;

        protected PieceJointeViewModel _currentItemGallery;
        public PieceJointeViewModel CurrentItemGallery
        {
            get => _currentItemGallery;
            set
            {
                _currentItemGallery = value;
                OnPropertyChanged(nameof(CurrentItemGallery));
            }
        }

        public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

        public ClientReserveViewModel(ReserveOprModel reserve)
        {
            _reserve = reserve;
            // Until LoadVMAsync counts the photos, HasClientReserve treats the reserve as having
            // photos.
            HasPhotos = true;

            OpenFullScreenCommand = new MutexAsyncCommand<object>(async (param) =>
            {
                // Hands the command parameter, the current gallery item and the whole photo
                // collection to the viewer service.
                await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentItemGallery, PhotosClient);
            });
        }

        public async Task LoadVMAsync()
        {
            // Only reads the reserve and does not create one, so ClientReserve can stay null here.
            ClientReserve = await _reserve.GetClientReserveAsync();

            // The collection is built once; later calls keep it and only recount it.
            if (PhotosClient == null)
            {
                // Keeps only attachments for which IsClientFinalPhoto is true, each wrapped in a
                // PieceJointeViewModel over the same reserve model.
                var photos = new SolbeRia.PCL.SDK.Observable.ObservableCollectionExtended<IGalleryPhoto>(
                    _reserve.GetPieceJointes()
                        .Where(pj => pj.IsClientFinalPhoto())
                        .Select(pj => new PieceJointeViewModel(_reserve, pj)));

                PhotosClient = new CollectionViewSource<IGalleryPhoto>(photos);
                // Awaited before Count is read below.
                await PhotosClient.InitAsync();
            }

            HasPhotos = PhotosClient.Count > 0;
        }

        public async Task InitClientReserveIfNeededAsync()
        {
            // A reserve that is already loaded is kept, so repeated calls are cheap and never
            // replace it.
            if (ClientReserve == null)
            {
                ClientReserve = await _reserve.GetOrCreateClientReserveAsync();
            }
        }

        /// <summary>
        /// HasPhotos is not raised here; it notifies through its own setter.
        /// </summary>
        public void NotifyClientReserveChanged()
        {
            OnPropertyChanged(nameof(HasClientReserve));
            OnPropertyChanged(nameof(Intitule));
            OnPropertyChanged(nameof(Investigations));
            OnPropertyChanged(nameof(DateApparition));
            OnPropertyChanged(nameof(IsDateApparitionVisible));
            OnPropertyChanged(nameof(QuestionsReponses));
            OnPropertyChanged(nameof(HasQuitus));
            OnPropertyChanged(nameof(QuitusIdentite));
            OnPropertyChanged(nameof(QuitusObservation));
            OnPropertyChanged(nameof(QuitusDate));
        }
    }
}
