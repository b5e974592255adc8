/*
 * Renders a captured signature to a fixed-size JPEG stamped with a timestamp and returns it as
 * base64. Also maps each QuitusSignatureMode to its title, subtitle and button labels. The two
 * shared paints define the on-screen stroke and timestamp style, with sizes scaled by screen
 * density.
 */
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public static class QuitusSignatureHelper
    {
        #region canvas
        /// <summary>
        /// On-screen stroke: black, 4 units times display density, rounded ends and joins;
        /// GetFinalSignature clones it before rescaling the width.
        /// </summary>
        public static readonly SKPaint Paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 4 * DensityHelper.DensityAsFloat,
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round
        };

        /// <summary>
        /// Bold Arial timestamp text, right-aligned so the draw point marks the text's right edge.
        /// </summary>
        public static readonly SKPaint HorodatagePaint = new SKPaint()
        {
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round,
            TextAlign = SKTextAlign.Right,
            TextSize = 10 * DensityHelper.DensityAsFloat,
            BlendMode = SKBlendMode.SrcOver,
            IsAntialias = true,
            Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold)
        };

        /// <summary>
        /// Draws on a white 500x375 bitmap, keeping the bottom 30 pixels for the timestamp. Paths
        /// are scaled from drawingSize: for example 250x200 gives factors 2 and 345/200 = 1.725,
        /// and the stroke width follows the horizontal factor only. Each path is transformed in
        /// place, so the caller's paths stay scaled, and the result is a quality-100 JPEG as
        /// base64.
        /// </summary>
        public static string GetFinalSignature(SKSize drawingSize, IEnumerable<SKPath> paths, string horodatage)
        {
            using (var finalBitmap = new SKBitmap(500, 375, false))
            {
                finalBitmap.Erase(SKColors.White);

                var scaleWidth = finalBitmap.Width / drawingSize.Width;
                var scaleHeight = (finalBitmap.Height - 30) / drawingSize.Height;

                var paint = Paint.Clone();
                paint.StrokeWidth *= scaleWidth;

                using (var canvas = new SKCanvas(finalBitmap))
                {
                    foreach (var p in paths)
                    {
                        p.Transform(SKMatrix.MakeScale(scaleWidth, scaleHeight));
                        canvas.DrawPath(p, paint);
                    }

                    // Anchored 2 pixels in from the bottom-right corner, at (498, 373).
                    canvas.DrawText(horodatage, new SKPoint(finalBitmap.Width - 2, finalBitmap.Height - 2), HorodatagePaint);

                    using (var image = SKImage.FromBitmap(finalBitmap))
                    {
                        var data = finalBitmap.Encode(SKEncodedImageFormat.Jpeg, 100);

                        return Convert.ToBase64String(data.ToArray());
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Each method returns an empty string for a mode other than Subcontractor or Client.
    /// </summary>
    public static class QuitusSignatureModeExtensions
    {
        public static string GetTitleFromMode(this QuitusSignatureMode mode)
        {
            switch (mode)
            {
                case QuitusSignatureMode.Subcontractor:
                    return Business.signatureEntreprise;
                case QuitusSignatureMode.Client:
                    return Business.signatureClient;
                default:
                    return string.Empty;
            }
        }

        public static string GetSubTitleFromMode(this QuitusSignatureMode mode)
        {
            switch (mode)
            {
                case QuitusSignatureMode.Subcontractor:
                    return Business.quitusSubcontractorTitle;
                case QuitusSignatureMode.Client:
                    return Business.quitusClientTitle;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The subcontractor's confirm button reads "next" and the client's reads "validate".
        /// </summary>
        public static string GetConfirmationLabel(this QuitusSignatureMode mode)
        {
            switch (mode)
            {
                case QuitusSignatureMode.Subcontractor:
                    return Wording.Skeleton.next;
                case QuitusSignatureMode.Client:
                    return Wording.Skeleton.validate;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Declining the client step uses the no-client-quitus wording rather than a plain cancel.
        /// </summary>
        public static string GetCancellationLabel(this QuitusSignatureMode mode)
        {
            switch (mode)
            {
                case QuitusSignatureMode.Subcontractor:
                    return Wording.Skeleton.cancel;
                case QuitusSignatureMode.Client:
                    return Business.noClientQuitus;
                default:
                    return string.Empty;
            }
        }
    }
}
