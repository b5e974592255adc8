namespace BatMobile.Site.Obvobex
{
	/// <summary>
	/// A view model for a plan info tab on the GEPI edition view
	/// </summary>
	public interface ITabViewModel
	{
		/// <summary>
		/// The tab content has been loaded for the first time and its not required to reload the data form the disk.
		/// </summary>
		bool IsLoaded { get; set; }

		/// <summary>
		/// True if the current authentication user can edit this data.
		/// </summary>
		bool IsEditable { get; set; }
	}
}
