/*
 * Holds a titled piece of extra information (Intitule, Description) that can be cloned, copied,
 * tested for emptiness and matched by title, plus an equality comparer that compares both fields.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using BatMobile.SDK.Utils;

namespace BatMobile.Site.Obvobex.Livraison
{
    [Serializable]
    public class InfoComplementaire: ICloneable<InfoComplementaire>, ICopyable<InfoComplementaire>
    {
        public string Intitule { get; set; }
        public string Description { get; set; }


        public InfoComplementaire()
        {
        }

        /// <summary>
        /// Clone builds a blank instance and delegates to Copy, so the field list is kept in one
        /// place.
        /// </summary>
        public InfoComplementaire Clone()
        {
            InfoComplementaire clone = new InfoComplementaire();
            clone.Copy(this);
            return clone;
        }

        public void Copy(InfoComplementaire otherInfoComplementaire)
        {
            Intitule = otherInfoComplementaire.Intitule;
            Description = otherInfoComplementaire.Description;
        }

        public bool IsEmpty()
        {
            // Empty only when both fields are null or whitespace; Intitule " " with Description
            // null counts as empty.
            return string.IsNullOrWhiteSpace(Intitule)
                && string.IsNullOrWhiteSpace(Description);
        }

        public bool HasSameKey(InfoComplementaire otherInfoComplementaire)
        {
            // This instance's Intitule must be non-null because Equals is called on it; the key
            // compares titles only, ordinally.
            return Intitule.Equals(otherInfoComplementaire.Intitule);
        }

    }

    public class InfoComplementaireComparer : EqualityComparer<InfoComplementaire>
    {
        public override bool Equals(InfoComplementaire x, InfoComplementaire y)
        {
            return string.Equals(x.Intitule, y.Intitule) &&
                string.Equals(x.Description, y.Description);
        }

        public override int GetHashCode(InfoComplementaire obj)
        {
            // Hash is the title length, which stays consistent with Equals; "Code" and "Type" both
            // give 4 and are then told apart by Equals.
            return obj.Intitule?.Length ?? 0;
        }
    }
}
