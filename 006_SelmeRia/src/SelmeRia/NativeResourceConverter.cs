/*
 * Converts between PDFs and raster images on Android through the Document engine: it renders one
 * PDF page to a white-backed bitmap that fits given bounds and returns the encoded bytes, builds a
 * one-page PDF from an image stream, and counts pages. Each method opens and disposes its own
 * Document, so calls share no state. Cancellation is checked between steps, not inside engine
 * calls.
 */
using Android.Graphics;
using Java.Lang;
using SelmeRia.Droid;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Matrix = SelmeRia.Droid.Matrix;

namespace SelmeRia
{
    public class NativeResourceConverter
    {
        /// <summary>
        /// Opens the file through a PDFFileStream, scales the page to fit the bounds, renders it
        /// and returns the encoded bytes, or null when the page cannot be loaded.
        /// </summary>
        public async Task<byte[]> ConvertPageToPNGAsync(string pdfPath, int maxWidth, int maxHeight, int pageNo = 0, CancellationToken token = default)
        {
            using (var doc = new Document())
            {
                using (var pdfSrc = new PDFFileStream())
                {
                    pdfSrc.Open(pdfPath);
                    token.ThrowIfCancellationRequested();

                    doc.OpenStream(pdfSrc, null);
                    var pageWidth = doc.GetPageWidth(pageNo);
                    var pageHeight = doc.GetPageHeight(pageNo);

                    var scaleW = maxWidth / pageWidth;
                    var scaleH = maxHeight / pageHeight;
                    // A zero bound means no limit on that axis. With both bounds zero the page
                    // keeps its size, and with one zero the other axis decides. Otherwise the
                    // smaller factor keeps the whole page inside both bounds.
                    var scale = maxWidth == 0 ? (maxHeight == 0 ? 1 : scaleH) : (maxHeight == 0 ? scaleW : System.Math.Min(scaleW, scaleH));
                    var width = pageWidth * scale;
                    var height = pageHeight * scale;

                    token.ThrowIfCancellationRequested();
                    using (var bmp = Bitmap.CreateBitmap((int)width, (int)height, Bitmap.Config.Argb8888))
                    {
                        // Filled first so any area the page does not paint stays white.
                        bmp.EraseColor(Android.Graphics.Color.White);
                        var page = doc.GetPage(pageNo);
                        if (page == null)
                            return null;

                        token.ThrowIfCancellationRequested();
                        // The same factor is used for both axes, negated for the second, with the
                        // bitmap height as the last argument, mapping page coordinates into the
                        // bitmap.
                        page.RenderToBmp(bmp, new Matrix(width / pageWidth, -width / pageWidth, 0, height));
                        token.ThrowIfCancellationRequested();

                        //Save bitmap to stream
                        using (var stream = new MemoryStream())
                        {
                            // Encoded as JPEG at quality 80.
                            bmp.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
                            return stream.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders only the first page.
        /// </summary>
        public async Task<byte[]> ConvertToPNGAsync(string pdfPath, int maxWidth, int maxHeight, CancellationToken token = default)
        {
            return await ConvertPageToPNGAsync(pdfPath, maxWidth, maxHeight, 0, token);
        }

        public async Task<string> ConvertToPDFAsync(System.IO.Stream source, string savingPath, string imagePath = "", CancellationToken token = default)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                //Decode stream to bitmap
                var bitmap = await BitmapFactory.DecodeStreamAsync(source).ConfigureAwait(false);

                // For paths ending in gif.pdf, the decoded bitmap is round-tripped through an
                // in-memory JPEG at quality 90, and the result replaces it before the PDF is
                // built.
                if(savingPath.ToLower().EndsWith("gif.pdf"))
                {
                    using var stream = new MemoryStream();
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg,90, stream);
                    stream.Seek(0, SeekOrigin.Begin);
                    bitmap = await BitmapFactory.DecodeStreamAsync(stream);
                }

                // Runs with the application context on every call, before any Document is created.
                Global.Init(Android.App.Application.Context);
                using (var doc = new Document())
                {
                    token.ThrowIfCancellationRequested();
                    doc.Create(savingPath);
                    // The engine's cache file sits beside the output, with .dat appended to its
                    // path.
                    doc.SetCache(savingPath + ".dat");

                    var page_No = 0;
                    // The single page takes the bitmap's pixel dimensions as its size.
                    using (var page = doc.NewPage(page_No, bitmap.Width, bitmap.Height))
                    {
                        token.ThrowIfCancellationRequested();
                        using (var pageContent = new PageContent())
                        {
                            pageContent.Create();
                            // The graphics state is saved here and restored after drawing, so the
                            // image matrix applies only to this image.
                            pageContent.GSSave();
                            token.ThrowIfCancellationRequested();
                            // Stretches the image over the whole page, since the page has the
                            // bitmap's size.
                            using (var matrix = new Matrix(bitmap.Width, bitmap.Height, 0, 0))
                            {
                                using (var img = doc.NewImage(bitmap, true))
                                {
                                    pageContent.GSSetMatrix(matrix);
                                    token.ThrowIfCancellationRequested();

                                    using (var rimg = page.AddResImage(img))
                                    {
                                        token.ThrowIfCancellationRequested();
                                        pageContent.DrawImage(rimg);
                                        pageContent.GSRestore();
                                        token.ThrowIfCancellationRequested();
                                        // Content is attached to the page before doc.Save writes
                                        // the file, and the returned path comes from the document
                                        // itself.
                                        page.AddContent(pageContent, true); //Flush
                                        token.ThrowIfCancellationRequested();
                                        doc.Save();
                                        bitmap.Dispose();
                                        return doc.DocPath;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Opens the file the same way as the renderer and returns the page count without rendering
        /// anything.
        /// </summary>
        public int PageCount(string pdfPath)
        {
            using (var doc = new Document())
            {
                using (var pdfSrc = new PDFFileStream())
                {
                    pdfSrc.Open(pdfPath);
                    doc.OpenStream(pdfSrc, null);
                    return doc.PageCount;
                }
            }
        }
    }
}
