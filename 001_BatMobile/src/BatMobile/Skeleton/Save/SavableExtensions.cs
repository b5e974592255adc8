using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Save
{
    public static class SavableExtensions
    {
        public static async Task SaveAsync(this ISavable savable)
        {
            // Null, empty or whitespace Id makes the save a silent no-op; no error is raised.
            if (!string.IsNullOrWhiteSpace(savable.Id))
            {
                await GenericSaver.Save(savable).NoSync();
            }
        }

        public static async Task SaveForImportAsync(this ISavable savable)
        {
            if (!string.IsNullOrWhiteSpace(savable.Id))
            {
                // The second argument is always null here.
                await GenericSaver.SaveForImport(savable, null).NoSync();
            }
        }
    }
}
