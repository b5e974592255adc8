using BatMobile.Skeleton.Save;

namespace BatMobile.Site.Numerotations
{
	/// <summary>
	/// Object that represents with a number (and possibly a suffix) a single data.
	/// </summary>
	public interface IUniqueNumber : ISavable
    {
	    /// <summary>
	    /// The number before the suffix.
	    /// </summary>
	    int Number { get; set; }

	    /// <summary>
	    /// The suffix..
	    /// </summary>
	    string Suffixe { get; set; }
	}
}
