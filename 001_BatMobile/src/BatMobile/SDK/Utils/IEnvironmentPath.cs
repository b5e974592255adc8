/*
 * Resolves the external storage path for a named folder.
 */
namespace BatMobile.SDK.Utils
{
    public interface IEnvironmentPath
    {
        string GetExternalFolderPath(string folderName);
    }
}
