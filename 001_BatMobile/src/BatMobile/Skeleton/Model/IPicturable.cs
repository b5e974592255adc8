namespace BatMobile.Skeleton.Model
{
	/// <summary>
	/// An object that can report the id of its ancestor.
	/// </summary>
	public interface IAncestorChild
	{
		string GetAncestorId();
	}

	/// <summary>
	/// A picturable document.
	/// </summary>
	public interface IPicturable
	{
		/// <summary>
		/// Gets the corresponding database attachment key.
		/// </summary>
		string GetAttachmentKey(string attachmentId);

		/// <summary>
		/// Gets the URL of the attachment on the persistence service server.
		/// </summary>
		string GetAttachmentWebServiceRelativeURI(string attachmentId);
	}
}
