// Stand-in for PCLStorage's FileSystem, IFileSystem and PortablePath (package not served here), over System.IO.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Entry point to the file system of the app.
    /// </summary>
    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DesktopFileSystem();
    }

    public interface IFileSystem
    {
        /// <summary>
        /// Root of all the app's storage: the folder named by the environment variable
        /// PCLSTORAGE_LOCALSTORAGE, else a BatMobile folder under the user's local app data.
        /// </summary>
        IFolder LocalStorage { get; }

        /// <summary>Gives the folder at that path, or null when there is none.</summary>
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>Gives the file at that path, or null when there is none.</summary>
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    class DesktopFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BatMobile");
                Directory.CreateDirectory(path);
                return new FileSystemFolder(path);
            }
        }

        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path) : null);
        }

        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
        }
    }

    public static class PortablePath
    {
        public static char DirectorySeparatorChar => Path.DirectorySeparatorChar;
    }
}
