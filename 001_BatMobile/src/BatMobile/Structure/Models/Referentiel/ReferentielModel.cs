using System;

namespace BatMobile.Structure.Models.Referentiel
{
    /// <summary>
    /// One entry of the space's reference data, as answered by the referentiel routes.
    /// </summary>
    [Serializable]
    public class ReferentielModel
    {
    }
}
