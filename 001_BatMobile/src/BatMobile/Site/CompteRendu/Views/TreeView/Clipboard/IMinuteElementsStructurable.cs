using BatMobile.Site.CompteRendu.Elements;
using System.Collections.Generic;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
	/// <summary>
	/// A flat list of minute elements plus a map describing how they nest.
	/// </summary>
	public interface IMinuteElementsStructurable
	{
		/// <summary>
		/// Elements are referred to by id from the lists held in Structure.
		/// </summary>
		List<MinuteElementBase> Elements { get; set; }

		/// <summary>
		/// structureId => structure (list of structures or notes)
		/// </summary>
		Dictionary<string, List<string>> Structure { get; set; }
	}
}
