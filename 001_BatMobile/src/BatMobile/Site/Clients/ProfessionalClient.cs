/*
 * Abstract client for contacts that belong to a company. It adds the company name, a display
 * identity that includes it, and an emptiness check and copy that take it into account, along with
 * an equality comparer that also checks the company.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    [System.Serializable]
    public abstract class ProfessionalClient : ClientBase, ICopyable<ProfessionalClient>
    {
        public string Societe { get; set; }

        [JsonIgnore, Ignore]
        public override string Identite
        {
            // Appends the company in brackets when present. For example, a base identity "A" with
            // Societe "B" gives "A (B)", while an empty Societe gives just "A". The attributes
            // keep this computed value out of JSON and SQLite storage.
            get { return base.Identite + (string.IsNullOrEmpty(Societe) ? string.Empty : " (" + Societe + ")"); }
        }

        /// <summary>
        /// The identity without the company suffix, for places that show the company separately.
        /// </summary>
        [JsonIgnore, Ignore]
        public string SimpleIdentite
        {
            get { return base.Identite; }
        }

        public ProfessionalClient() { }

        /// <summary>
        /// Only the Id constructor sets Societe to empty; the parameterless one leaves it null.
        /// </summary>
        public ProfessionalClient(string id) : base(id)
        {
            Societe = string.Empty;
        }

        public void Clone(ProfessionalClient client)
        {
            base.Clone(client);
            Copy(client);
        }

        public void Copy(ProfessionalClient otherGestionnaire)
        {

            base.Copy(otherGestionnaire);
            Societe = otherGestionnaire.Societe;
        }

        /// <summary>
        /// Empty only when the base fields are empty and the company is null, empty or whitespace.
        /// </summary>
        public override bool IsEmpty() => base.IsEmpty() && string.IsNullOrWhiteSpace(Societe);
    }

    public class ProfessionalClientComparer : EqualityComparer<ProfessionalClient>
    {

        public override bool Equals(ProfessionalClient x, ProfessionalClient y)
        {

            ClientBaseComparer ownerListComparer = new ClientBaseComparer();
            // Equal only when the base client comparison holds and Societe matches by exact
            // ordinal comparison.
            return ownerListComparer.Equals(x, y) && string.Equals(x.Societe, y.Societe);

        }
        public override int GetHashCode(ProfessionalClient obj)
        {

            // Hashes by the length of Nom, or 0 when Nom is null, so clients with names of the
            // same length share a bucket.
            return obj.Nom?.Length ?? 0;

        }
    }
}
