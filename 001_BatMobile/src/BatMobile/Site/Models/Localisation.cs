/*
 * Holds a place name and keeps it non-null after construction and deserialization. Instances
 * compare by name, and equal names give equal hashes.
 */
using System;
using System.Runtime.Serialization;

namespace BatMobile.Site.Models
{
    [Serializable]
    public class Localisation
    {
        public string Nom { get; set; }

        public Localisation()
        {
            Nom = string.Empty;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            return obj != null && obj.GetType() == GetType() && Nom == (obj as Localisation).Nom;
        }

        public override int GetHashCode()
        {
            return Nom?.GetHashCode() ?? 0;
        }
    }
}
