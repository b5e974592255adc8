using BatMobile.SDK.Serialization;

namespace BatMobile.Skeleton.Save
{
	/// <summary>
	/// Provides an ISerializer.
	/// </summary>
    public interface ISerializerProvider
    {
	    /// <summary>
	    /// Getter for an ISerializer that can be used in the application.
	    /// </summary>
	    /// <returns></returns>
	    ISerializer GetSerializer();
    }
}
