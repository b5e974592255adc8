/*
 * Wraps one control-point comments record for binding: Comment reads and writes the model
 * directly, while Photos mirrors the model's attachments as PieceJointeViewModel items. LoadAsync
 * is needed after construction to set IsEditable from permissions and fill Photos. The add, delete
 * and annotate commands change the model's attachments first and then Photos. Changes to Photos
 * raise HasCommentOrPhotos and PhotosCount. GetPlanCropInfosAsync lets the user pick a plan of the
 * record's property and fetches its image file.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls.Drawing;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Services;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Sites;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.SDK.Observable;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
    public class CommentsPointControleChantierViewModel : ObservableObject
    {
        #region Properties

        public CommentsPointControleChantier Model { get; }

        public string Comment
        {
            get => Model.Comment;
            // HasCommentOrPhotos depends on Comment, so it is raised here as well.
            set
            {
                this.Model.Comment = value;
                OnPropertyChanged(nameof(Comment));
                OnPropertyChanged(nameof(HasCommentOrPhotos));
            }
        }

        /// <summary>
        /// The null-conditional makes a null Photos count as no photos.
        /// </summary>
        public bool HasCommentOrPhotos => !string.IsNullOrWhiteSpace(Comment) || Photos?.Any() == true;

        public ObservableCollectionExtended<IGalleryPhoto> Photos { get; set; }

        /// <summary>
        /// The count passed is capped at 99, and a null collection counts as 0.
        /// </summary>
        public string PhotosCount => Tools.GetCountToStringWithMaxValue(Photos?.Count ?? 0, 99);

        /// <summary>
        /// Set to the new item after an annotation and passed to the full-screen viewer.
        /// </summary>
        private PieceJointeViewModel _currentItemGallery;

        public PieceJointeViewModel CurrentItemGallery
        {
            get => this._currentItemGallery;
            set
            {
                _currentItemGallery = value;
                OnPropertyChanged();
            }
        }

        private SiteModel _site;
        private ModuleContext _moduleContext;

        private bool _isEditable;

        public bool IsEditable
        {
            get => _isEditable;

            set
            {
                _isEditable = value;
                this.OnPropertyChanged();
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;

            set
            {
                _isLoading = value;
                this.OnPropertyChanged();
            }
        }

        #endregion Properties


        #region Fonctions

        public Func<Task<(string bgPath, Point origin)>> GetPlanCropInfosAction => GetPlanCropInfosAsync;
        /// <summary>
        /// Returns the plan image path only when the property loads, the user picks a plan and the
        /// file is available; otherwise the path is null. The origin is Point.Zero in both cases.
        /// </summary>
        private async Task<(string bgPath, Point origin)> GetPlanCropInfosAsync()
        {
            BienModel bien = await LazySerialization.GetAsync<BienModel>(Model.IdBien, null);
            if (bien != null)
            {
                var plans = await bien.GetPlansAsync();
                // The selector is built from the ids of every plan of the property.
                var selectorVM = new PlanSelectorViewModel(plans.Select(p => p.Id).ToList(), null);
                await selectorVM.InitAsync();
                PlanModel selectedPlan = await selectorVM.ChoosePlanAsync();
                if (selectedPlan != null)
                {
                    // Fetches the plan's photo file by its attachment key and web-service URI,
                    // with errors shown as messages.
                    BringResourceResult result = await ResourceBringerService.Instance.BringResourceFileAsync(selectedPlan.GetAttachmentKey(selectedPlan.Photo.FileName), selectedPlan.GetAttachmentWebServiceRelativeURI(selectedPlan.Photo.FileName), default(ResourceOutputFormat), BringResourceErrorHandling.ShowsMessages);
                    if (result.ResourceAvailable)
                    {
                        return (result.ResourcePath, Point.Zero);
                    }
                }
            }
            return (null, Point.Zero);
        }

        public MutexAsyncCommand OpenPointControleEditorCommand { get; set; }

        private async Task OpenPointControleEditorAsync()
        {
            await DisplayPopupService.Instance.ShowPopupAsync(new PointControleChantierEditor(this));
        }

        #endregion Fonctions


        #region Constructeurs

        public CommentsPointControleChantierViewModel(CommentsPointControleChantier model, SiteModel site, ModuleContext moduleContext)
        {
            _site = site;
            _moduleContext = moduleContext;
            this.Model = model;
            this.Photos = new ObservableCollectionExtended<IGalleryPhoto>();
            // The wrapper is stored in a field so it stays referenced as long as this view model.
            _photosCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Photos_CollectionChanged);
            this.Photos.CollectionChanged += _photosCollectionChangedHandler.Handler;
            this.OpenPointControleEditorCommand = new MutexAsyncCommand(OpenPointControleEditorAsync) ;
            this.AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AddEnclosure);
            this.DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure);
            this.AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AnnotateEnclosure);
            this.OpenFullScreenCommand = new MutexAsyncCommand<object>(upr);
        }

        /// <summary>
        /// Runs on any add, remove, replace or clear of Photos, including the Clear and AddRange in
        /// LoadAsync.
        /// </summary>
        private void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasCommentOrPhotos));
            OnPropertyChanged(nameof(PhotosCount));
        }

        public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }


        /// <summary>
        /// Saves the captured image as a new attachment under a fresh GUID-based ".jpg" name and
        /// adds it to the model before the gallery. The using block disposes the item even if
        /// creation throws.
        /// </summary>
        protected virtual async Task AddEnclosure(UpdateEnclosuresInfos item)
        {
            using (item)
            {
                string newFileName = Guid.NewGuid().ToString() + ".jpg";
                PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, this.Model.GetAttachmentKey(newFileName), null);
                PieceJointeViewModel newPjVM = new PieceJointeViewModel(Model, newPj);
                this.Model.AddPieceJointe(newPj);
                Photos.Add(newPjVM);
            }
        }

        public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }

        /// <summary>
        /// Removes only after the user confirms, and only items that are PieceJointeViewModel;
        /// other IGalleryPhoto items are left in place.
        /// </summary>
        protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
        {
            if (await Messager.MessageAsync(Wording.Skeleton.imageCancelTitle, Wording.Skeleton.imageCancelMsg,
                Wording.Skeleton.ok, Wording.Skeleton.cancel) && item is PieceJointeViewModel itemPJ)
            {
                Model.RemovePieceJointe(itemPJ.PJ);
                Photos.Remove(item);
            }
        }

        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }

        /// <summary>
        /// Stores the annotated image as a new attachment, swaps it for the old one in the model,
        /// then puts it at the same position in Photos and selects it. Items whose Pjvm is not a
        /// PieceJointeViewModel are ignored.
        /// </summary>
        protected virtual async Task AnnotateEnclosure(UpdateEnclosuresInfos item)
        {
            using (item)
            {
                var itemPJ = item.Pjvm as PieceJointeViewModel;
                if (itemPJ != null)
                {
                    string newFileName = Guid.NewGuid().ToString() + ".jpg";
                    PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, this.Model.GetAttachmentKey(newFileName), null);
                    PieceJointeViewModel newPjVM = new PieceJointeViewModel(Model, newPj);
                        Model.ReplacePieceJointe(itemPJ.PJ, newPj);
                    // Matches by attachment reference, since the gallery holds a different view
                    // model instance than item.Pjvm.
                    IGalleryPhoto oldItem = this.Photos.FirstOrDefault((p) => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
                    int index = Photos.IndexOf(oldItem);
                    Photos[index] = newPjVM;
                    this.CurrentItemGallery = newPjVM;
                }
            }
        }

        /// <summary>
        /// Editing rights come from the reserve-modification permission for the GDC module on this
        /// site.
        /// </summary>
        public async Task LoadAsync()
        {
            IsEditable = await PermissionsController.CanModifyReserveAsync(_site, ApplicationModule.GDC, _moduleContext);

            // Clearing first means repeated calls rebuild the list instead of appending
            // duplicates.
            Photos.Clear();
            this.Photos.AddRange(this.Model.GetPieceJointes().Select((pj) => new PieceJointeViewModel(this.Model, pj)));
        }

        #endregion Constructeurs

        #region Commands

        /// <summary>
        /// Hands the viewer the command parameter, the current item and the whole photo list.
        /// </summary>
        private async Task upr(object param)
        {
            await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentItemGallery, this.Photos);
        }

        public MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

        private WeakEventHandler<NotifyCollectionChangedEventArgs> _photosCollectionChangedHandler;

        #endregion
    }
}
