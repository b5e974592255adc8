using System.Threading.Tasks;

namespace BatMobile.Synchronization.Services.Referentiel
{
    /// <summary>
    /// Downloads one collection of the space's reference data into the local database.
    /// </summary>
    public interface IReferentielService
    {
        Task SynchronizeAsync();
    }
}
