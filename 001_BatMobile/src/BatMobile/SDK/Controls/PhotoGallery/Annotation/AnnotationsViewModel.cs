/*
 * Annotation view model that reports its outcome through a task that callers await with
 * GetResultAsync. Cancelling, after a confirmation when there are edits, completes it with the
 * enclosure marked Cancelled. Validating completes it with FinalSource set to the computed image
 * stream. The five canvas helpers go unchanged to the base class.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton;
using SolbeRia.Annotations;
using SolbeRia.Annotations.Helpers;
using System.Linq;
using Xamarin.Essentials;
using BatMobile.Wording;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public class AnnotationsViewModel : AnnotationsViewModelBase
    {
        /// <summary>
        /// TrySetResult is used, so only the first completion counts and later cancel or validate
        /// calls leave the result unchanged.
        /// </summary>
        private readonly TaskCompletionSource<UpdateEnclosuresInfos> _tcsAnnotation;
        private readonly UpdateEnclosuresInfos _enclosureInfos;


        public AnnotationsViewModel(UpdateEnclosuresInfos enclosuresInfos, 
                                    AnnotationsSkiaCanvasHelper progressHelper,
                                    AnnotationsSkiaCanvasHelper completedHelper,
                                    AnnotationsSkiaCanvasHelper backgroundHelper, 
                                    AnnotationsSkiaCanvasHelper cropHelper, 
                                    AnnotationsSkiaCanvasHelper maskHelper) :  base(progressHelper: progressHelper,
                                                                                    completedHelper: completedHelper,
                                                                                    backgroundHelper: backgroundHelper, 
                                                                                    maskHelper: maskHelper,
                                                                                    cropHelper: cropHelper)
        {
            _enclosureInfos = enclosuresInfos;
            _tcsAnnotation = new TaskCompletionSource<UpdateEnclosuresInfos>();
        }

        /// <summary>
        /// Even when base.CanValidate is false, an enclosure whose Action is Added can be validated
        /// as long as IsLoading is false.
        /// </summary>
        protected override bool CanValidate() => base.CanValidate() || (!IsLoading && _enclosureInfos.Action == GalleryPossibleAction.Added);

        protected override async Task Cancel()
        {
            // IsLoading stays true while the confirmation dialog is open, which also blocks the
            // Added case in CanValidate.
            IsLoading = true;
            
            var result = true;
            // With an empty History, result stays true and the cancellation happens without
            // asking.
            if (History.Any())
            {
                result = await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.annotationCancelTitle, Wording.Skeleton.annotationCancelMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel);
            }

            if(result)
            {
                _enclosureInfos.Action = GalleryPossibleAction.Cancelled;
                _tcsAnnotation.TrySetResult(_enclosureInfos);
            }

            IsLoading = false;
        }

        protected override async Task ValidationAsync()
        {
            var result = ComputeFinalData();

            var data = result?.Data;
            if (data != null)
            {
                // When ComputeFinalData or its Data is null, the task is not completed, and the
                // error message is shown instead.
                _enclosureInfos.FinalSource = data.AsStream(true);
                _tcsAnnotation.TrySetResult(_enclosureInfos);
            }
            else
            {
                await ApplicationServices.Messager.MessageAsync(string.Empty, Wording.Business.annotationValidationError, Wording.Skeleton.ok);
            }
        }

        /// <summary>
        /// Every call returns the same task, which completes once.
        /// </summary>
        public Task<UpdateEnclosuresInfos> GetResultAsync() => _tcsAnnotation.Task;
    }
}
