/*
 * Loads contacts through LazySerialization: one by id, one only when enabled, or every contact of
 * an entreprise, found by querying their ids from the user-space database and then bulk-loading
 * them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;

namespace BatMobile.Referentiel.Contact
{
    public static class ContactAccessor
    {
        public static async Task<Contact> GetEnabledContactAsync(string contactId)
        {
            var contact = await LazySerialization.GetAsync<Contact>(contactId);
            // A missing contact and a disabled one both give null.
            return (contact != null && contact.IsEnabled) ? contact : null;
        }

        public static async Task<Contact> GetContactAsync(string contactId)
        {
            return await LazySerialization.GetAsync<Contact>(contactId);
        }

        public static async Task<IEnumerable<Contact>> GetContactsByEntrepriseAsync(string entrepriseId)
        {
            // Single quotes are doubled so the id stays inside the SQL string literal; a null id
            // interpolates as nothing, giving EntrepriseId = ''.
            var escapedEntrepriseId = entrepriseId?.Replace("'", "''");
            var contactsIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM Contact WHERE EntrepriseId = '{escapedEntrepriseId}'");
            return await LazySerialization.GetBulkAsync<Contact>(contactsIds);
        }
    }
}
