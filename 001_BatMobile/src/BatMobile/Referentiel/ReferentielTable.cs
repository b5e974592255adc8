/*
 * Declares an attribute with no data, usable only as a marker.
 */
using System;

namespace BatMobile.Referentiel
{
    public class ReferentielTable : Attribute
    {
        public ReferentielTable()
        {
        }
    }
}
