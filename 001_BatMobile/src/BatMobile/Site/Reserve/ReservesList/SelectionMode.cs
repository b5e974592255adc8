
namespace BatMobile.Site.Reserve.ReservesList
{
	/// <summary>
	/// Selection mode for the liste.
	/// </summary>
	public enum SelectionMode
	{
		/// <summary>
		/// Relance selection mode: reserves selection will allow to generate the relance pdf.
		/// </summary>
		Relance,

		/// <summary>
		/// Edition selection mode: reserves selection will allow to edit a reserve.
		/// </summary>
		Edition
	}
}
