/*
 * Base for GED tiles, both folders and documents. It holds the item flag and its inverse, download
 * state fields shared with subclasses, and overridable defaults for the image, label, icon and
 * action flags.
 */
using BatMobile.SDK.Controls.Tile;

namespace BatMobile.Site.GED.Views
{
    public abstract class GedTileViewModelBase : TileViewModel
    {
        private bool _isItem;
        /// <summary>
        /// Written directly by subclasses, which raise the related notifications themselves.
        /// </summary>
        protected bool _docDownloaded = false;
        protected bool _downloadRunning;

        public bool IsItem
        {
            get => _isItem;
            set
            {
                _isItem = value;
                OnPropertyChanged(nameof(IsItem));
                OnPropertyChanged(nameof(IsntItem));
            }
        }

        public override string Photo => string.Empty;

        public bool IsntItem => !IsItem;

        public virtual bool ActionRunning { get; set; }
        
        public virtual bool ImageVisible { get; set; }
        
        public virtual string FileIconText { get; }

        public virtual bool LabelVisible { get; set; }
        
        public virtual bool DownloadRunning { get; set; }
        
        public virtual bool DocumentDownloaded { get; set; }

        public virtual bool IsSigned => false;

        /// <summary>
        /// This value has no notification of its own, so subclasses must raise it whenever
        /// DocumentDownloaded changes.
        /// </summary>
        public bool DocumentNotDownloaded => !DocumentDownloaded;
    }
}
