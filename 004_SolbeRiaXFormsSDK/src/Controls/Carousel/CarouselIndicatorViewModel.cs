namespace SolbeRia.XForms.SDK.Controls.Carousel
{
    using SolbeRia.XForms.SDK.Utils;

    /// <summary>
    /// The <see cref="CarouselIndicatorViewModel"/> class
    /// </summary>
    public class CarouselIndicatorViewModel : ObservableObject
    {
        #region --ATTRIBUTES--
        private int _currentPosition;
        #endregion
        
        #region --ACCESSORS--
        /// <summary>
        /// Gets or sets the position that is currently selected
        /// </summary>
        /// <value>The position.</value>
        public int CurrentPosition
        {
            get => _currentPosition;
            set
            {
                // No equality check, so assigning the same value still raises both notifications.
                _currentPosition = value;
                this.OnPropertyChanged(nameof(CurrentPosition));
                // IsSelected is computed with no setter, so this is the only notice bound views
                // get of a selection change.
                this.OnPropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected => Position == CurrentPosition;
        #endregion

        #region --CONSTRUCTORS--
        /// <summary>
        /// Initializes a new instance of the <see cref="CarouselIndicatorViewModel"/> class.
        /// </summary>
        /// <param name="position">Position.</param>
        public CarouselIndicatorViewModel(int position)
        {
            // CurrentPosition starts at 0, so only the dot at position 0 reports selected until it
            // is set.
            Position = position;
        }
        #endregion
    }
}
