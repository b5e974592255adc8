using BatMobile.Site.Reserve.Export.Options;

namespace BatMobile.Export.Options
{
	/// <summary>
	/// Per-column settings for an exported table; the constructor takes the header name first but
	/// stores it last.
	/// </summary>
	[System.Serializable]
	public class ColumnOption
	{
		public string Id { get; set; }

		/// <summary>
		/// Represents if a column should be taken into account when generating report.
		/// </summary>
		public bool IsNeeded { get; set; }

		/// <summary>
        /// The width of the column
		/// </summary>
		public ReportGridLength Width { get; set; }
		
		public string HeaderName { get; set; } 

		public string HeaderFont { get; set; }

        public double HeaderFontSize { get; set; }

        public bool HeaderIsBold { get; set; }

		/// <summary>
        /// Cells HorizontalAlignment
		/// </summary>
		public string CellsHorizontalAlignment { get; set; }

		/// <summary>
		/// A null headerFont and a headerFontSize of 0 are kept as given, so the renderer must
		/// handle them; headers default to bold and cells to "Center".
		/// </summary>
		public ColumnOption (string name, string id, ReportGridLength width, bool isNeeded, string headerFont = null, double headerFontSize = 0, bool headerIsBold = true, string cellsHorizontalAlignment = "Center")
		{
			Id = id;
            Width = width;
			IsNeeded = isNeeded;
			HeaderName = name;
			HeaderFont = headerFont;
            HeaderFontSize = headerFontSize;
            HeaderIsBold = headerIsBold;
            CellsHorizontalAlignment = cellsHorizontalAlignment;
        }
	}
}
