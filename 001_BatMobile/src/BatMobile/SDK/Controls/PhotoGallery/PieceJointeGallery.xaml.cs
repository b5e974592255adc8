/*
 * Lets the user attach photos to a gallery by taking a picture, picking one from the device,
 * drawing on a blank sketch or cropping a plan, and lets them annotate the selected photo. Every
 * capture path runs through an AnnotationPopup, and its result is handed to the bound
 * AddItemCommand or AnnotateItemCommand. The _latestPhotoMode field and the IsAnnotating bindable
 * flag are shared state across these async steps. They block a second capture from starting and
 * decide whether a cancelled annotation reopens the camera or the picker. Command availability is
 * recomputed whenever the items, the enabled flag or the annotating flag change.
 */
using BatMobile.Services;
using BatMobile.SDK.Controls.PhotoGallery.Annotation;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls.PhotoGallery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceJointeGallery : ContentView
    {
        /// <summary>
        /// Creates the camera and picker calls. It is built once in the constructor and used by
        /// TakePhotoAsync and PickPhotoAsync.
        /// </summary>
        private readonly CameraFactory _cameraOps;

        /// <summary>
        /// Records which capture is in progress. It is None when idle, and TakePhotoAsync,
        /// PickPhotoAsync and AnnotateSelectedItemAsync only start from None. HandleAnnotation
        /// reads it to reopen the same source after a cancel.
        /// </summary>
        private PhotoMode _latestPhotoMode;
        #region Annotation

        public MutexAsyncCommand TakePhotoCommand { get; set; }
        public MutexAsyncCommand PickPhotoCommand { get; set; }
        public MutexAsyncCommand AnnotItemCommand { get; set; }
        public MutexAsyncCommand WhiteAnnotCommand { get; set; }
        /// <summary>
        /// Unlike the other capture commands, this one also requires IsPlanCropEnabled.
        /// OnIsPlanCropEnabledChanged refreshes it when that flag changes.
        /// </summary>
        public MutexAsyncCommand PlanCropCommand { get; set; }

        public IDisplayPopupService PopupMessageService
        {
            get { return (IDisplayPopupService)GetValue(PopupMessageServiceProperty); }
            set { SetValue(PopupMessageServiceProperty, value); }
        }

        public GalleryMode GalleryMode
        {
            get { return (GalleryMode)GetValue(GalleryModeProperty); }
            set { SetValue(GalleryModeProperty, value); }
        }
        public double HorizontalScrollHeight
        {
            get { return (double)GetValue(HorizontalScrollHeightProperty); }
            set { SetValue(HorizontalScrollHeightProperty, value); }
        }
        public Color ImageLoaderColor
        {
            get { return (Color)GetValue(ImageLoaderColorProperty); }
            set { SetValue(ImageLoaderColorProperty, value); }
        }


        /// <summary>
        /// Supplies a plan file name and a position for PlanCropAsync. A null file name, or no
        /// delegate at all, makes PlanCropAsync stop without opening a popup.
        /// </summary>
        public Func<Task<(string Filename, Point topLeftPosition)>> GetPlanCropInfosAction
        {
            get { return (Func<Task<(string, Point)>>)GetValue(GetPlanCropInfosActionProperty); }
            set { SetValue(GetPlanCropInfosActionProperty, value); }
        }

        public bool IsPlanCropEnabled
        {
            get { return (bool)GetValue(IsPlanCropEnabledProperty); }
            set { SetValue(IsPlanCropEnabledProperty, value); }
        }

        public MutexAsyncCommand OpenItemCommand
        {
            get { return (MutexAsyncCommand)GetValue(OpenItemCommandProperty); }
            set { SetValue(OpenItemCommandProperty, value); }
        }

        public MutexAsyncCommand SelectedItemCommand
        {
            get { return (MutexAsyncCommand)GetValue(SelectedItemCommandProperty); }
            set { SetValue(SelectedItemCommandProperty, value); }
        }
        public MutexAsyncCommand<IGalleryPhoto> DeleteItemCommand
        {
            get { return (MutexAsyncCommand<IGalleryPhoto>)GetValue(DeleteItemCommandProperty); }
            set { SetValue(DeleteItemCommandProperty, value); }
        }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotateItemCommand
        {
            get { return (MutexAsyncCommand<UpdateEnclosuresInfos>)GetValue(AnnotateItemCommandProperty); }
            set { SetValue(AnnotateItemCommandProperty, value); }
        }

        public MutexAsyncCommand<UpdateEnclosuresInfos> AddItemCommand
        {
            get { return (MutexAsyncCommand<UpdateEnclosuresInfos>)GetValue(AddItemCommandProperty); }
            set { SetValue(AddItemCommandProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<IGalleryPhoto> Items
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<IGalleryPhoto>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IGalleryPhoto ItemSelected
        {
            get { return (IGalleryPhoto)GetValue(ItemSelectedProperty); }
            set { SetValue(ItemSelectedProperty, value); }
        }

        public bool IsGalleryEnabled
        {
            get { return (bool)GetValue(IsGalleryEnabledProperty); }
            set { SetValue(IsGalleryEnabledProperty, value); }
        }

        /// <summary>
        /// Caps how many attachments CommandCanExecute allows. The value DEFAULT_MAX_PJ switches
        /// the cap off.
        /// </summary>
        public int MaxPJCount
        {
            get { return (int)GetValue(MaxPJCountProperty); }
            set { SetValue(MaxPJCountProperty, value); }
        }

        /// <summary>
        /// Set while a capture or annotation is in progress. It disables every capture command
        /// through CommandCanExecute.
        /// </summary>
        public bool IsAnnotating
        {
            get { return (bool)GetValue(IsAnnotatingProperty); }
            set { SetValue(IsAnnotatingProperty, value); }
        }

        private static void OnIsPlanCropEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PieceJointeGallery obj) obj.PlanCropCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one. Adding
        /// or removing items then re-evaluates the count limit in CommandCanExecute. The old
        /// collection no longer triggers refreshes on this control.
        /// </summary>
        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PieceJointeGallery pieceJointeGallery)
            {
                if (oldValue is System.Collections.Specialized.INotifyCollectionChanged oc)
                    oc.CollectionChanged -= pieceJointeGallery.Items_CollectionChanged;

                if (newValue is System.Collections.Specialized.INotifyCollectionChanged nc)
                    nc.CollectionChanged += pieceJointeGallery.Items_CollectionChanged;

                pieceJointeGallery?.RefreshCommands();
            }
        }

        private static void OnIsAnnotingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Mirrors the flag into the shared ApplicationServices.IsAnnotating, so code outside
            // this control sees the same state.
            ApplicationServices.IsAnnotating = (bool)newValue; //Singleton quick fix
            if (bindable is PieceJointeGallery pieceJointeGallery)
            {
                pieceJointeGallery.TakePhotoCommand?.ChangeCanExecute();
                pieceJointeGallery.PickPhotoCommand?.ChangeCanExecute();
                pieceJointeGallery.WhiteAnnotCommand?.ChangeCanExecute();
                pieceJointeGallery.PlanCropCommand?.ChangeCanExecute();

                // CommandCanExecute is computed and has no bindable property of its own, so
                // bindings to it are notified by hand.
                pieceJointeGallery.OnPropertyChanged(nameof(CommandCanExecute));
            }
        }

        private static void IsGalleryEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PieceJointeGallery pieceJointeGallery)
            {
                pieceJointeGallery.RefreshCommands();
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshCommands();
        }

        /// <summary>
        /// Re-queries CanExecute on the four capture commands and notifies CommandCanExecute.
        /// AnnotItemCommand has no CanExecute predicate, so it is not refreshed here.
        /// </summary>
        private void RefreshCommands()
        {
            PickPhotoCommand?.ChangeCanExecute();
            TakePhotoCommand?.ChangeCanExecute();
            WhiteAnnotCommand?.ChangeCanExecute();
            PlanCropCommand?.ChangeCanExecute();

            OnPropertyChanged(nameof(CommandCanExecute));
        }

        private async Task StartAnnotation(UpdateEnclosuresInfos infos, string filename, Point? centerPosition = null)
        {
            AnnotationPopup popup = new AnnotationPopup(infos, filename, centerPosition);
            await LaunchAnnotationPopup(popup);
        }

        private async Task StartAnnotation(UpdateEnclosuresInfos infos, Stream source)
        {
            AnnotationPopup popup = new AnnotationPopup(infos, source);
            await LaunchAnnotationPopup(popup);
        }

        private async Task StartWhiteAnnotation(UpdateEnclosuresInfos infos)
        {
            AnnotationPopup popup = new AnnotationPopup(infos, new SKSizeI(DEFAULT_WHITE_ANNOT_SIZE, DEFAULT_WHITE_ANNOT_SIZE));
            await LaunchAnnotationPopup(popup);
        }

        /// <summary>
        /// Shows the popup and waits for its view model to produce a result. The popup is closed
        /// before HandleAnnotation runs, so a cancel that reopens the camera or picker does so with
        /// the popup already gone.
        /// </summary>
        private async Task LaunchAnnotationPopup(AnnotationPopup popup)
        {
            IsAnnotating = true;
            await PopupMessageService.PushPopupAsync(popup);
            UpdateEnclosuresInfos res = await popup.ViewModel.GetResultAsync();
            await PopupMessageService.ClosePopupAsync(popup);
            await HandleAnnotation(res);
        }

        /// <summary>
        /// Reads the mode and resets it to None first, so the retry below can pass the None guard
        /// in TakePhotoAsync or PickPhotoAsync.
        /// </summary>
        private async Task HandleAnnotation(UpdateEnclosuresInfos result)
        {
            PhotoMode photoMode = _latestPhotoMode;
            _latestPhotoMode = PhotoMode.None;
            if (result != null)
            {
                if (result.Action == GalleryPossibleAction.NoModification)
                {
                }
                else if (result.Action == GalleryPossibleAction.Cancelled)
                {
                    // On a cancel, a photo that was taken or picked sends the user back to the
                    // same source. Annotation and sketch paths just end.
                    if (photoMode == PhotoMode.Take)
                    {
                        await TakePhotoAsync();
                    }
                    else if (photoMode == PhotoMode.Pick)
                    {
                        await PickPhotoAsync();
                    }
                }
                else if (result.FinalSource == null)
                {
                    await PopupMessageService.MessageAsync(Wording.Skeleton.error, Wording.Skeleton.photoError2, Wording.Skeleton.ok);
                }
                else
                {
                    if (result.Action == GalleryPossibleAction.Added)
                    {
                        // A new attachment clears the current selection on the control and on
                        // every item before it is handed to AddItemCommand.
                        ItemSelected = null;
                        foreach (IGalleryPhoto item in Items)
                        {
                            item.IsSelected = false;
                        }
                        AddItemCommand.Execute(result);
                    }
                    else if (result.Action == GalleryPossibleAction.Modified)
                    {
                        AnnotateItemCommand.Execute(result);
                    }
                }
            }
            // Runs on every path, including a null result. This re-enables the capture commands
            // once the outcome is handled.
            IsAnnotating = false;
        }

        /// <summary>
        /// There is no CanExecute predicate, so the None check is the only guard against opening
        /// two annotation popups at once. ItemSelected must be non-null when this runs.
        /// </summary>
        private async Task AnnotateSelectedItemAsync()
        {
            if (_latestPhotoMode == PhotoMode.None)
            {
                IsAnnotating = true;
                _latestPhotoMode = PhotoMode.Annotate;
                await StartAnnotation(new UpdateEnclosuresInfos(GalleryPossibleAction.Modified, ItemSelected), ItemSelected.Photo);
            }
        }

        private async Task PickPhotoAsync()
        {
            if (_latestPhotoMode == PhotoMode.None)
            {
                IsAnnotating = true;
                _latestPhotoMode = PhotoMode.Pick;

                SegmentAnalyticsService.TrackAddDefectAttachment(AttachmentType.PictureFromPicker);

                // The CameraResult is disposed only after HandleCameraresult returns, which is
                // after the annotation popup has finished. Its Source stays usable for the whole
                // annotation.
                using (CameraResult result = await _cameraOps.SelectPicture())
                {
                    await HandleCameraresult(result);
                }
            }
        }

        private async Task TakePhotoAsync()
        {
            if (_latestPhotoMode == PhotoMode.None)
            {
                IsAnnotating = true;
                _latestPhotoMode = PhotoMode.Take;

                SegmentAnalyticsService.TrackAddDefectAttachment(AttachmentType.PictureFromCamera);

                using (CameraResult result = await _cameraOps.TakePicture())
                {
                    await HandleCameraresult(result);
                }
            }
        }

        /// <summary>
        /// With a picture available, the mode stays set until HandleAnnotation resets it. On a
        /// fault or a cancel, the mode returns to None here, because no popup will reset it.
        /// </summary>
        private async Task HandleCameraresult(CameraResult result)
        {
            if (result.Status == PictureStatus.PictureAvailable)
            {
                await StartAnnotation(new UpdateEnclosuresInfos(GalleryPossibleAction.Added, null), result.Source);
            }
            else if (result.Status == PictureStatus.CameraFault || result.Status == PictureStatus.SelectionFault)
            {
                // The fault branch reads result.Exception.Message, so a fault status is expected
                // to carry an exception.
                await PopupMessageService.MessageAsync(Wording.Skeleton.photoErrorTitle, string.Format(Wording.Skeleton.photoError, result.Exception.Message), Wording.Skeleton.ok);
                _latestPhotoMode = PhotoMode.None;
            }
            else if (result.Status == PictureStatus.Canceled)
            {
                _latestPhotoMode = PhotoMode.None;
            }

            // This runs after any annotation has completed, because StartAnnotation is awaited
            // above. A nested retry started from HandleAnnotation therefore also finishes before
            // this clears the flag.
            IsAnnotating = false;
        }

        /// <summary>
        /// Opens a blank square canvas sized by DEFAULT_WHITE_ANNOT_SIZE. It sets no
        /// _latestPhotoMode, unlike the camera and picker paths.
        /// </summary>
        private async Task WhiteAnnotAsync()
        {
            IsAnnotating = true;

            SegmentAnalyticsService.TrackAddDefectAttachment(AttachmentType.Sketch);

            await StartWhiteAnnotation(new UpdateEnclosuresInfos(GalleryPossibleAction.Added, null));
        }

        /// <summary>
        /// The flag is raised before awaiting the caller's delegate, so the capture commands stay
        /// disabled while the plan crop info is fetched.
        /// </summary>
        private async Task PlanCropAsync()
        {
            IsAnnotating = true;
            (string filename, Point topLeftPosition)
                = GetPlanCropInfosAction != null
                ? await GetPlanCropInfosAction.Invoke()
                : (null, default(Point));

            if (filename != null)
            {
                SegmentAnalyticsService.TrackAddDefectAttachment(AttachmentType.PlanExtract);

                // The plan position is passed to the popup's optional position parameter.
                await StartAnnotation(new UpdateEnclosuresInfos(GalleryPossibleAction.Added, null), filename, topLeftPosition);
            }
            else
            {
                // No file name was supplied, so no popup will clear the flag. It is reset here to
                // re-enable the commands.
                IsAnnotating = false;
            }
        }
        #endregion

        /// <summary>
        /// True only when the gallery is enabled, no annotation is running and the count limit
        /// allows one more item. For example, with MaxPJCount 3, two items give 2 &lt; 3, which
        /// allows capture, and three items block it. A null Items collection counts as
        /// DEFAULT_MAX_PJ.
        /// </summary>
        public bool CommandCanExecute => IsGalleryEnabled && !IsAnnotating && (MaxPJCount == DEFAULT_MAX_PJ || (Items?.Count() ?? DEFAULT_MAX_PJ) < MaxPJCount);

        /// <summary>
        /// The commands are created before InitializeComponent, so XAML bindings resolved there
        /// find non-null command instances.
        /// </summary>
        public PieceJointeGallery()
        {
            _cameraOps = new CameraFactory();

            TakePhotoCommand = new MutexAsyncCommand(TakePhotoAsync, () => CommandCanExecute);
            PickPhotoCommand = new MutexAsyncCommand(PickPhotoAsync, () => CommandCanExecute);
            WhiteAnnotCommand = new MutexAsyncCommand(WhiteAnnotAsync, () => CommandCanExecute);
            // This predicate also requires IsPlanCropEnabled, on top of the shared gallery rules.
            PlanCropCommand = new MutexAsyncCommand(PlanCropAsync, () => CommandCanExecute && IsPlanCropEnabled);
            AnnotItemCommand = new MutexAsyncCommand(AnnotateSelectedItemAsync);

            InitializeComponent();
        }
    }
}
