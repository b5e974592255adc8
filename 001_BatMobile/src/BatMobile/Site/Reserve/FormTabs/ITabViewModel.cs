namespace BatMobile.Site.Reserve.FormTabs
{
	/// <summary>
	/// A view model for a plan info tab on the defect creation/edition view
	/// </summary>
	public interface ITabViewModel
	{
		/// <summary>
		/// The tab content has been loaded for the first time and its not required to reload the data form the disk.
		/// </summary>
		bool IsLoaded { get; set; }
	}
}
