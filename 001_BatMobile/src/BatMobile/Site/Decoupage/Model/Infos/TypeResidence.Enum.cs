/*
 * Serializable five-member enum; ResidencePrincipale is 0 and the default value.
 */
using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    [Serializable]
    public enum TypeResidence
    {
        ResidencePrincipale,
		ResidenceSecondaire,
		Location,
		Psla,
        ActiviteProfessionnelle,
	}
}
