using System.Threading.Tasks;
using BatMobile.Site.Clients.SharedAreas;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    /// <summary>
    /// Pushes the changes of one kind of shared areas contacts of a site.
    /// </summary>
    public interface ISharedAreasContactsService
    {
        Task CommitChangesAsync(SharedAreasContactsChanges sharedAreasContactsChanges);
    }
}
