namespace BatMobile.Site.Reserve.ReservesList
{
	/// <summary>
	/// Sort state for reserves list column.
	/// </summary>
	public enum ReservesListColumnSortState
	{
		/// <summary>
		/// NONE is value 0, so an unset column is unsorted.
		/// </summary>
		NONE,
		ASCENDING,
		DESCENDING
	}
}
