using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms
{
	/// <summary>
	/// An object that accepts suggestions values, usable as a temporaray solution for immediate use.
	/// </summary>
	public interface IAcceptTemporarySuggestions
	{
		/// <summary>
		/// Adds a suggested values, just for temporary purpose.
		/// </summary>
		/// <param name="values">The values to use.</param>
		void AddTemporarySuggestions(IEnumerable<string> values);
	}


}
