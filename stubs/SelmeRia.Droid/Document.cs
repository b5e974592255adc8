// Stand-in for the Lormevik PDF engine's Java classes Document, PDFFileStream and Matrix (SelmeRia.Droid.*),
// whose binding is in no file: PDFtoImage reads the pages, SkiaSharp writes new documents.
using System.Collections.Generic;
using System.IO;
using Android.Graphics;
using SkiaSharp;

namespace SelmeRia.Droid
{
    /// <summary>
    /// A PDF file opened for reading.
    /// </summary>
    public class PDFFileStream : Java.Lang.Object
    {
        internal string Path { get; private set; }

        public bool Open(string path)
        {
            Path = path;
            return File.Exists(path);
        }
    }

    /// <summary>
    /// Maps page units to output units: x' = ScaleX * x + X, y' = ScaleY * y + Y.
    /// </summary>
    public class Matrix : Java.Lang.Object
    {
        internal readonly float ScaleX, ScaleY, X, Y;

        public Matrix(float scaleX, float scaleY, float x, float y)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A PDF document: opened from a file to read its pages, or created to be written.
    /// </summary>
    public class Document : Java.Lang.Object
    {
        internal byte[] Data;
        readonly List<Page> _newPages = new List<Page>();

        public string DocPath { get; private set; }

        public int PageCount => PDFtoImage.Conversion.GetPageCount(Data);

        /// <summary>Opens the file for reading; gives 0, or -10 when the engine is not activated.</summary>
        public int OpenStream(PDFFileStream stream, string password)
        {
            if (!Global.Activated)
                return -10;
            Data = File.ReadAllBytes(stream.Path);
            return 0;
        }

        public float GetPageWidth(int pageNo) => PDFtoImage.Conversion.GetPageSize(Data, pageNo).Width;

        public float GetPageHeight(int pageNo) => PDFtoImage.Conversion.GetPageSize(Data, pageNo).Height;

        /// <summary>The page, or null when the document has no such page.</summary>
        public Page GetPage(int pageNo)
        {
            return pageNo < PageCount ? new Page(this, pageNo, GetPageWidth(pageNo), GetPageHeight(pageNo)) : null;
        }

        /// <summary>Starts a new document to be saved at that path; gives 0, or -10 when the engine is not activated.</summary>
        public int Create(string path)
        {
            if (!Global.Activated)
                return -10;
            DocPath = path;
            return 0;
        }

        /// <summary>Sets the engine's working file; this stand-in keeps its work in memory.</summary>
        public bool SetCache(string path)
        {
            return DocPath != null;
        }

        public Page NewPage(int pageNo, float width, float height)
        {
            var page = new Page(this, pageNo, width, height);
            _newPages.Insert(pageNo, page);
            return page;
        }

        public DocImage NewImage(Bitmap bitmap, bool hasAlpha)
        {
            return new DocImage(SKImage.FromBitmap(bitmap.SKBitmap));
        }

        /// <summary>Writes the created document to its path.</summary>
        public bool Save()
        {
            if (DocPath == null)
                return false;
            using (var stream = File.Create(DocPath))
            using (var pdf = SKDocument.CreatePdf(stream))
            {
                foreach (var page in _newPages)
                {
                    page.Draw(pdf.BeginPage(page.Width, page.Height));
                    pdf.EndPage();
                }
                pdf.Close();
            }
            return true;
        }
    }
}
