/*
 * Adapts an SKCanvasView to the annotation library's canvas helper. The view is fetched through
 * the stored delegate on every call, so sizes and invalidation always reach whatever view the
 * delegate currently returns.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SolbeRia.Annotations.Helpers;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    public class AnnotationSKCanvasViewHelper : AnnotationsSkiaCanvasHelper
    {
        private readonly Func<SKCanvasView> _getCanvasView;

        public AnnotationSKCanvasViewHelper(Func<SKCanvasView> canvasView)
        {
            _getCanvasView = canvasView;
        }
        
        public override SKSize GetCanvasSize() => _getCanvasView.Invoke().CanvasSize;

        public override SKSize GetSize() => new((float)_getCanvasView.Invoke().Width, (float)_getCanvasView.Invoke().Height);

        public override void InvalidateCanvas() => _getCanvasView.Invoke().InvalidateSurface();
    }
}
