/*
 * Describes a step by number and name. Label joins the two for display, and equality compares
 * labels.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BatMobile.Site.Models
{
    [Serializable]
    public class Etape
    {
        public string Nom { get; set; }
        public string Num { get; set; }

        [JsonIgnore]
        public string Label
        {
            get
            {
                // Num "2" with Nom "Pose" gives "2 Pose". With only one of them set, that one is
                // used alone. With both empty, the result is null.
                return string.IsNullOrEmpty(Nom) && string.IsNullOrEmpty(Num) ? null : $"{ Num }{ (!string.IsNullOrEmpty(Nom) && !string.IsNullOrEmpty(Num) ? " " : "")}{ Nom }";
            }
        }

        public Etape()
        {
            Num = string.Empty;
            Nom = string.Empty;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Num = Num ?? string.Empty;
            Nom = Nom ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            // Equality goes through Label, while GetHashCode below hashes Num alone.
            return obj != null && GetType() == obj.GetType() && Label == (obj as Etape).Label;
        }

        public override int GetHashCode()
        {
            return Num?.GetHashCode() ?? 0;
        }
    }
}
