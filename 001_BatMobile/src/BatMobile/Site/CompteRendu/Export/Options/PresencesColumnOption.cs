/*
 * Columns that the attendance table of a minute export can show, from contact details to
 * convocations and penalties.
 */
using BatMobile.Site.CompteRendu.Export.Options;

namespace BatMobile.Site.CompteRendu.Export.Options
{
	public enum PresencesColumnOption
	{
		Number,
		Name,
		Entreprise,
		Adresse,
		Contact,
		Telephone,
		Convocation,
		Presence,
		NextConvocation,
		Diffusion,
		Penalite,
		Effectif,
		PenaliteEntreprise
	}
}
