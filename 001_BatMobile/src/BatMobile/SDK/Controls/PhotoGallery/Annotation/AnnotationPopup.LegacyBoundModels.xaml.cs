/*
 * Finishes the annotation popup's closing: once the disappearing animation ends, it hands the
 * close parameters to an optional callback, and it holds the bound models and a cancellation flag.
 */
using Rg.Plugins.Popup.Pages;
using SolbeRia;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    using SolbeRia.Forms.Core;
    using System.Collections.Generic;
    using Utils;
    using Rg.Plugins.Popup.Services;
    using SolbeRia.Annotations.Tools;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AnnotationPopup : PopupPageBase
    {
        public override void OnDisappearingAnimationEnd(bool isAnimatingOut)
        {
            base.OnDisappearingAnimationEnd(isAnimatingOut);

            // This runs after the base handler, and is skipped silently when no callback is set.
            PopupDisappearedCallback?.Invoke(CloseParams);
        }

        /// <summary>
        /// Get-only, so it can be assigned only in a constructor or initializer of this class.
        /// </summary>
        public IScreenshotBoundPageModel ScreenshotBoundPageModel { get; }

        public AnnotationBoundModel ModelBoundToAnnotation { get; }

        public bool IsCancelled { get; set; }
    }
}
