/*
 * Holds one item as four strings and supports duplicating it, matching it by key and checking
 * whether it is empty. Clone builds a default instance and then Copy overwrites all four fields on
 * it. HasSameKey compares only Intitule, while ElementRemisComparer requires all four fields to
 * match.
 */
using System;
using System.Collections.Generic;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    [Serializable]
    public class ElementRemis : ICloneable<ElementRemis>, ICopyable<ElementRemis>
    {
        public string Intitule { get; set; }
        public string Nombre { get; set; }
        public string Reference { get; set; }
        public string Commentaire { get; set; }

        public ElementRemis()
        {
            Intitule = string.Empty;
            // Nombre defaults to "0" rather than empty, so IsEmpty reports false for a freshly
            // built instance, because "0" is not whitespace.
            Nombre = "0";
            Reference = string.Empty;
            Commentaire = string.Empty;
        }

        public ElementRemis Clone()
        {
            var elementRemis = new ElementRemis();
            elementRemis.Copy(this);
            return elementRemis;
        }

        public void Copy(ElementRemis otherElementRemis)
        {
            Intitule = otherElementRemis.Intitule;
            Nombre = otherElementRemis.Nombre;
            Reference = otherElementRemis.Reference;
            Commentaire = otherElementRemis.Commentaire;
        }

        public bool HasSameKey(ElementRemis otherElementRemis)
        {
            return Intitule.Equals(otherElementRemis.Intitule);
        }

        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Intitule) &&
                   string.IsNullOrWhiteSpace(Nombre) &&
                   string.IsNullOrWhiteSpace(Reference) &&
                   string.IsNullOrWhiteSpace(Commentaire);
        }
    }

    public class ElementRemisComparer : EqualityComparer<ElementRemis>
    {
        public override bool Equals(ElementRemis x, ElementRemis y)
        {
            return string.Equals(x.Intitule, y.Intitule) &&
                   string.Equals(x.Nombre, y.Nombre) &&
                   string.Equals(x.Reference, y.Reference) &&
                   string.Equals(x.Commentaire, y.Commentaire);
        }

        public override int GetHashCode(ElementRemis obj)
        {
            // Hashes by the length of Intitule, which stays consistent with Equals because equal
            // items share Intitule and so its length; a null Intitule hashes to 0.
            return obj.Intitule?.Length ?? 0;
        }
    }
}
