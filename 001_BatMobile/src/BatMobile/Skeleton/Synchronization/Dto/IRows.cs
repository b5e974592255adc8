using BatMobile.Skeleton.Save;
using System.Collections.Generic;

namespace BatMobile.Skeleton.Synchronization.Dto
{
	/// <summary>
	/// A chanches or a select rows.
	/// </summary>
	public interface IRows
	{
		/// <summary>
		/// Gets the last sequence number.
		/// </summary>
		/// <returns>The last sequence number.</returns>
		int? GetLastSeq();

		/// <summary>
		/// Gets the result sets row documents of changes or select feeds of a list of objects.
		/// </summary>
		/// <returns>Row documents.</returns>
		System.Collections.IEnumerable GetDocuments();

		/// <summary>
		/// Gets the corresponding id result sets rows of changes or selcet feeds.
		/// </summary>
		/// <returns>An enumerable of ids.</returns>
		IEnumerable<string> GetRowIds();

		/// <summary>
		/// Add a result set rows object.
		/// </summary>
		/// <param name="rows">The rows to add.</param>
		void AddRows(IRows rows);

		/// <summary>
		/// Count results sets rows.
		/// </summary>
		/// <returns>The count of results ets rows.</returns>
		int Count();
	}

}
