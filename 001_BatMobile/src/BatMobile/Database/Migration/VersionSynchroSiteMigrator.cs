/*
 * Resets synchro versions by deleting the stored SerializedSynchroSequences record if one exists;
 * with none stored it does nothing. Several rules in Migrator use it as their action.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Database.Migration
{
    public static class VersionSynchroSiteMigrator
    {
        public static async Task InitSynchroVersions()
        {
            var synchroSequences = await LazySerialization.GetAsync<SerializedSynchroSequences>(SerializedSynchroSequences.ID);
            if (synchroSequences != null)
            {
                await GenericSaver.Delete(synchroSequences).NoSync();
            }
        }
    }
}
