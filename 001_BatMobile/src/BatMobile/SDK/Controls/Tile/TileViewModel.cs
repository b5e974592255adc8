using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.Tile
{
    /// <summary>
    /// Represents a tile.
    /// </summary>
    public abstract class TileViewModel : ObservableObject
    {
        /// <summary>
        /// In error indicates that the file retrieval failed
        /// </summary>
        private bool _inError;

        /// <summary>
        /// If no photo can be retrieved, set to false to avoid spamming with async reloading little icons
        /// </summary>
        protected bool _photoCanBeRetrieved = true;

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public abstract string Title { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public abstract string Description { get; }

        /// <summary>
        /// Gets the photo.
        /// </summary>
        /// <value>The photo.</value>
        public abstract string Photo { get; }

        /// <summary>
        /// Gets or sets the open command.
        /// </summary>
        /// <value>The open command.</value>
        public virtual MutexAsyncCommand OpenCommand { get; set; }
      
        /// <summary>
        /// Gets or sets the open command parameter.
        /// </summary>
        /// <value>The open command parameter.</value>
        public virtual object OpenCommandParameter { get; set; }

        private string _searchingWord;

        /// <summary>
        /// Gets or sets the searching word.
        /// </summary>
        /// <value>The searching word.</value>
        public string SearchingWord
        {
            get => _searchingWord;
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _searchingWord = value;
                OnPropertyChanged("SearchingWord");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in error.
        /// </summary>
        /// <value><c>true</c> if this instance is in error; otherwise, <c>false</c>.</value>
        public bool InError
        {
            get => _inError;
            set
            {
                // PhotoTileViewModelBase.Photo reads this flag, but setting it raises only
                // InError, not Photo.
                _inError = value;
                OnPropertyChanged("InError");
            }
        }

        /// <summary>
        /// Refresh the photo.
        /// </summary>
        public virtual void RefreshPhoto()
        {
            // Re-enables retrieval, then raises Photo so bindings re-read it. In
            // PhotoTileViewModelBase that read starts a new download only when no path is held,
            // none is running and InError is false.
            _photoCanBeRetrieved = true;
            OnPropertyChanged("Photo");
        }

        /// <summary>
        /// Releases what the tile holds when its page is unloaded. Nothing by default.
        /// </summary>
        public virtual Task UnloadAsync() => Task.CompletedTask;

        /// <summary>
        /// Gets the global description of the tile. Used for search purpose.
        /// </summary>
        /// <returns>The global description.</returns>
        public virtual string GetGlobalDescription() => Title + " " + Description;
    }
}
