namespace BatMobile.SDK.Controls
{
    using Xamarin.Forms;
    using DLToolkit.Forms.Controls;
    using System.Timers;

    /// <summary>
    /// This is an immutable record of one grid layout pass. Values are set only through the
    /// constructor.
    /// </summary>
    public struct LayoutData
    {
        /// <summary>
        /// Contains info about how cells were layout.
        /// </summary>
        /// <value>The count of the visible child.</value>
        public int VisibleChildCount { get; private set; }
        /// <summary>
        /// Cell size
        /// </summary>
        /// <value>The size of the cell.</value>
        public Size CellSize { get; private set; }
        /// <summary>
        /// Amount of rows in layout
        /// </summary>
        /// <value>The rows.</value>
        public int Rows { get; private set; }
        /// <summary>
        /// Amount of columns in layout
        /// </summary>
        /// <value>The columns.</value>
        public int Columns { get; private set; }

        public LayoutData(int visibleChildCount, Size cellSize, int rows, int columns)
        {
            // The whole struct must be assigned before the auto-property setters can be called in
            // this constructor.
            this = default(LayoutData);
            VisibleChildCount = visibleChildCount;
            CellSize = cellSize;
            Rows = rows;
            Columns = columns;
        }
    }
}
