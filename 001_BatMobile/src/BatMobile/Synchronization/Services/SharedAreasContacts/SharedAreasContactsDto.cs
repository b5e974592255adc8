/*
 * Generic wrapper that puts contacts of any client type into one Contacts list. The constructor
 * copies the sequence and throws on null.
 */
using System.Collections.Generic;
using BatMobile.Site.Clients;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    [System.Serializable]
    public class SharedAreasContactsDto<T> where T : ClientBase
    {
        public List<T> Contacts { get; set; }

        public SharedAreasContactsDto(IEnumerable<T> contacts)
        {
            Contacts = new List<T>(contacts);
        }
    }
}
