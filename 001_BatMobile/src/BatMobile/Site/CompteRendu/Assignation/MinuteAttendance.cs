namespace BatMobile.Site.CompteRendu.Assignation
{
	/// <summary>
	/// States of attendances.
	/// </summary>
	public enum MinuteAttendance
	{
		/// <summary>
		/// None is value 0, so an unset attendance reads as None.
		/// </summary>
		None,
		Present,
		Absent,
		Excused
	}
}
