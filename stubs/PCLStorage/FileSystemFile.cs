// Stand-in for PCLStorage's IFile, FileSystemFile, FileExtensions and their option enums (package not served here), over System.IO.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess { Read, ReadAndWrite }

    /// <summary>
    /// PCLStorage's NameCollisionOption also has GenerateUniqueName, which gives a renamed or moved
    /// file a new, unused name when the target exists; this stub has only ReplaceExisting and
    /// FailIfExists, so a collision is either replaced or refused.
    /// </summary>
    public enum NameCollisionOption { ReplaceExisting, FailIfExists }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
        Task DeleteAsync(CancellationToken cancellationToken = default);
        Task RenameAsync(string newName, NameCollisionOption collisionOption = NameCollisionOption.FailIfExists, CancellationToken cancellationToken = default);
        Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// A file of the disk.
    /// </summary>
    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult<Stream>(fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite));
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task RenameAsync(string newName, NameCollisionOption collisionOption = NameCollisionOption.FailIfExists, CancellationToken cancellationToken = default)
        {
            return MoveAsync(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), newName), collisionOption, cancellationToken);
        }

        /// <summary>
        /// Moves the file; an existing target is replaced (ReplaceExisting) or refused with an
        /// IOException (FailIfExists).
        /// </summary>
        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            File.Move(Path, newPath, collisionOption == NameCollisionOption.ReplaceExisting);
            Path = newPath;
            return Task.CompletedTask;
        }
    }

    public static class FileExtensions
    {
        /// <summary>Replaces the whole content of the file with the text.</summary>
        public static async Task WriteAllTextAsync(this IFile file, string contents)
        {
            using (var stream = await file.OpenAsync(FileAccess.ReadAndWrite).ConfigureAwait(false))
            using (var writer = new StreamWriter(stream))
            {
                stream.SetLength(0);
                await writer.WriteAsync(contents).ConfigureAwait(false);
            }
        }
    }
}
