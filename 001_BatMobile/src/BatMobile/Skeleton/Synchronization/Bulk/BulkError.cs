using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Synchronization.Exceptions;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Synchronization.Bulk
{
	/// <summary>
	/// Per-document error categories for a bulk commit.
	/// </summary>
	public enum BulkError
	{
		/// <summary>
		/// A referenced stub is missing.
		/// </summary>
		MissingStub,
		Conflict, //Update is not a descendant of the current revision
		Forbidden,
		NotFound,
		Unknown
	}

}
