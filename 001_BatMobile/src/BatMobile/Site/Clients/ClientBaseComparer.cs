/*
 * Gives value equality over every client field except Id, for collections or lookups that take an
 * IEqualityComparer.
 */
using System.Collections.Generic;

namespace BatMobile.Site.Clients
{
    public class ClientBaseComparer : EqualityComparer<ClientBase>
    {
        public override bool Equals(ClientBase x, ClientBase y)
        {
            return x.Civilite == y.Civilite && x.CiviliteString == y.CiviliteString &&
                   string.Equals(x.Nom, y.Nom) && string.Equals(x.Prenom, y.Prenom) &&
                   string.Equals(x.Telephone, y.Telephone) && string.Equals(x.Email, y.Email) &&
                   string.Equals(x.Adresse, y.Adresse) && x.DateEntree.Equals(y.DateEntree) &&
                   x.DateSortie.Equals(y.DateSortie) && string.Equals(x.Observations, y.Observations);
        }

        public override int GetHashCode(ClientBase obj)
        {
            // Equal clients have equal Nom and so equal length, which keeps hashes consistent with
            // Equals; a null Nom hashes to 0.
            return obj.Nom?.Length ?? 0;
        }
    }
}
