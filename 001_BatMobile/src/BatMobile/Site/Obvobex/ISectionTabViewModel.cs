using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Obvobex
{
	/// <summary>
	/// A tab view model having sections and plans properties
	/// </summary>
	public interface ISectionTabViewModel
	{
		/// <summary>
		/// Initialize matches with plans informations.
		/// </summary>
		/// <param name="plansInfos">Plans informations.</param>
		void InitializeMatches(IEnumerable<PlanInfos> plansInfos);

		/// <summary>
		/// Apply changes into databases with each plan informations editors.
		/// </summary>
		/// <param name="planInfosEditors">Plans informations editors.</param>
		Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors);

		/// <summary>
		/// Apply changes into database with specified plan informations editor.
		/// </summary>
		/// <param name="planInfosEditor">Plan informations editor.</param>
		/// <returns></returns>
		Task ApplyChangesAsync(PlanInfosEditor planInfosEditor);
	}
}
