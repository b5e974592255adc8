/*
 * Keys a reserve report can be sorted by, from site and module through state and lot to the
 * various dates.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	/// <summary>
	/// Sorts reports.
	/// </summary>
	public enum ReserveSort
    {
	    Chantier,
	    Module,
	    Num,
	    State,
	    Step,
	    Localisation,
	    Lot,
	    Company,
	    DateCreation,
	    DateCorrection,
	    DateValidation,
	    DateButoir
	}
}
