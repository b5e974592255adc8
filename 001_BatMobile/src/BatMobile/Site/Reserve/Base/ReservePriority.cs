namespace BatMobile.Site.Reserve.Base
{
	/// <summary>
	/// Reserve priority.
	/// </summary>
	public enum ReservePriority
    {
	    /// <summary>
	    /// Low priority.
	    /// </summary>
	    Low,

	    /// <summary>
	    /// Average priority.
	    /// </summary>
	    Average,

	    /// <summary>
	    /// High priority.
	    /// </summary>
	    High
	}
}
