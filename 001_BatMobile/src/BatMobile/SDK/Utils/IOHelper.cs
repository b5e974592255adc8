/*
 * Wraps PCLStorage and System.IO to work with files and folders by path: it creates nested
 * directories, creates, copies, moves, renames, reads, writes and deletes files, and copies files
 * into the app cache directory. SplitPath breaks a path into its root and its segments.
 * ParseFilePath then turns those into a parent folder and a last name, and CreateFile, CheckExists
 * and the directory builder all depend on that split. CreateDirectoryStructureIfNeeded records
 * each folder it prepares in a shared static cache keyed by path, and only DeleteFolder and
 * ClearCache remove entries from it. Reads and copies go through OpenReadAsync, which resolves the
 * path to an IFile before opening it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BatMobile.Utils;
using BatMobile.Wording;
using PCLStorage;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using FileAccess = PCLStorage.FileAccess;

namespace BatMobile.SDK.Utils
{
    public static class IOHelper
    {
        /// <summary>
        /// Copies everything inside src into target, recursively. Each subfolder is opened or
        /// created under target and copied first. Then each file is recreated by name, replacing an
        /// existing file or failing on it according to overwriteExisting, and its bytes are
        /// streamed over. If src does not exist, nothing is copied.
        /// </summary>
        private static async Task CopyFolderContent(IFolder src, IFolder target, bool overwriteExisting = true)
        {
            if (await CheckFolderExists(src.Path).NoSync())
            {
                var folders = await src.GetFoldersAsync().NoSync();

                foreach (var folder in folders)
                {
                    var newFolder = await target.CreateFolderAsync(folder.Name, CreationCollisionOption.OpenIfExists)
                                                .NoSync();
                    await CopyFolderContent(folder, newFolder, overwriteExisting).NoSync();
                }

                var files = await src.GetFilesAsync().NoSync();

                foreach (var file in files)
                {
                    var filePath = file.Path;
                    var newFile = await target.CreateFileAsync(Path.GetFileName(filePath),
                                                              overwriteExisting
                                                                  ? CreationCollisionOption.ReplaceExisting
                                                                  : CreationCollisionOption.FailIfExists)
                                              .NoSync();

                    using (var srcStream = await OpenReadAsync(filePath).NoSync())
                    using (var targetStream = await newFile.OpenAsync(FileAccess.ReadAndWrite).NoSync())
                    {
                        await srcStream.CopyToAsync(targetStream).NoSync();
                        await targetStream.FlushAsync().NoSync();
                        await srcStream.FlushAsync().NoSync();
                    }
                }
            }
        }

        /// <summary>
        /// Absolute path of the PCLStorage local storage folder.
        /// </summary>
        public static string StorageRootPath => FileSystem.Current.LocalStorage.Path;

        /// <summary>
        /// Maps trimmed directory paths to folders that CreateDirectoryStructureIfNeeded has
        /// already prepared. A hit is returned without touching the file system, so a folder
        /// removed by other means stays cached until DeleteFolder or ClearCache drops it.
        /// </summary>
        private static ConcurrentDictionary<string, IFolder> _directoriesPreparedCache = new();

        /// <summary>
        /// Returns the folder at dirRelPath and creates any missing levels. It finds the deepest
        /// prefix that already exists and creates the remaining segments below it.
        /// </summary>
        public static async Task<IFolder> CreateDirectoryStructureIfNeeded(string dirRelPath)
        {
            // A trailing slash is dropped, except for "/" itself, so "/a/b/" and "/a/b" share one
            // cache key and SplitPath yields no empty last segment.
            if (!string.Equals(dirRelPath, "/") && dirRelPath.EndsWith("/"))
            {
                dirRelPath = dirRelPath.Remove(dirRelPath.Length - 1);
            }

            if (_directoriesPreparedCache.TryGetValue(dirRelPath, out var currentFolder))
                return currentFolder;

            var folders = SplitPath(dirRelPath);
            int i = folders.Count;
            // Walks back from the full path. For "/data/x/y" with only "/data" present, it checks
            // "/data/x/y", then "/data/x", then "/data", and stops with i = 2.
            while (i > 0 && !await CheckFolderExists(Path.Combine(folders.Take(i).ToArray())).NoSync())
                i--;
            // Not even the root segment was found, so there is nothing to build on.
            if (i == 0) throw new ArgumentException("Path not rooted.");
            currentFolder =
                await FileSystem.Current.GetFolderFromPathAsync(Path.Combine(folders.Take(i).ToArray())).NoSync();
            // In the example, this creates "x" and then "y". OpenIfExists keeps a level that
            // already exists instead of failing on it.
            for (; i < folders.Count; i++)
                currentFolder =
                    await currentFolder.CreateFolderAsync(folders[i],
                                                          CreationCollisionOption.OpenIfExists).NoSync();
            if (dirRelPath != null)
                _directoriesPreparedCache[dirRelPath] = currentFolder;
            return currentFolder;
        }

        /// <summary>
        /// Builds the parent directories first, then creates the file. With overwriteExisting true
        /// an existing file is replaced; otherwise FailIfExists is passed. ParseFilePath rejects
        /// paths with fewer than two segments.
        /// </summary>
        public static async Task<IFile> CreateFile(string fullPath, bool overwriteExisting = true)
        {
            ParseFilePath(fullPath, out var parentFolderPath, out var fileName);
            var parentFolder = await CreateDirectoryStructureIfNeeded(parentFolderPath).NoSync();

            if (parentFolder is null)
                throw new ArgumentException("Can't resolve folder from file path.");

            if (fileName is null)
                throw new ArgumentException("Can't resolve file name.");

            return await parentFolder.CreateFileAsync(fileName,
                                                      overwriteExisting
                                                          ? CreationCollisionOption.ReplaceExisting
                                                          : CreationCollisionOption.FailIfExists).NoSync();
        }

        /// <summary>
        /// Recreates the source folder under its own name inside targetPath, creating targetPath if
        /// needed, so copying "/a/src" to "/b" fills "/b/src". A missing source is only traced.
        /// </summary>
        public static async Task CopyFolder(string srcFolderPath, string targetPath, bool overwriteExisting = true)
        {
            var srcFolder = await FileSystem.Current.GetFolderFromPathAsync(srcFolderPath).NoSync();

            if (srcFolder is null)
            {
                DebugHelper.ConsoleTrace("Source folder does not exist");
                return;
            }

            var targetContainer = await CreateDirectoryStructureIfNeeded(targetPath).NoSync();

            var newFolder = await targetContainer.CreateFolderAsync(Path.GetFileName(srcFolderPath),
                                                                    CreationCollisionOption.OpenIfExists).NoSync();

            await CopyFolderContent(srcFolder, newFolder, overwriteExisting).NoSync();
        }

        /// <summary>
        /// Copies a file into folderPath under a new name, creating folders as needed and replacing
        /// any file already there, then returns the new file's path.
        /// </summary>
        public static async Task<string> CopyFileAsync(string srcFilePath, string folderPath, string filename)
        {
            var newFile = await CreateFile(Path.Combine(folderPath, filename)).NoSync();
            using (var srcStream = await OpenReadAsync(srcFilePath).NoSync())
            using (var targetStream = await newFile.OpenAsync(FileAccess.ReadAndWrite).NoSync())
            {
                await srcStream.CopyToAsync(targetStream).NoSync();
                await targetStream.FlushAsync().NoSync();
                await srcStream.FlushAsync().NoSync();
            }

            return newFile.Path;
        }

        /// <summary>
        /// Renames the file in place and refuses to replace an existing file of that name. Any
        /// exception becomes false, including the one raised when a null path leaves file null.
        /// </summary>
        public static async Task<bool> RenameFileAsync(string sourceFilePath, string newFilename)
        {
            try
            {
                var file = await GetFile(sourceFilePath);
                await file.RenameAsync(newFilename, NameCollisionOption.FailIfExists);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves the file to newFullPath, replacing a file already there. Any failure yields false
        /// instead of an exception.
        /// </summary>
        public static async Task<bool> MoveFileAsync(string sourceFilePath, string newFullPath)
        {
            try
            {
                var file = await GetFile(sourceFilePath).NoSync();
                await file.MoveAsync(newFullPath, NameCollisionOption.ReplaceExisting).NoSync();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the whole stream to targetPath, replacing any existing file.
        /// </summary>
        public static async Task Save(Stream src, string targetPath)
        {
            // Creating or replacing the file first ensures it exists for OpenAsync, which resolves
            // the path through GetFile.
            var _ = await CreateFile(targetPath).NoSync();
            // Rewinds a seekable stream so content already read is still written. A non-seekable
            // stream is copied from its current position.
            if (src.CanSeek && src.Position > 0)
                src.Seek(0, SeekOrigin.Begin);
            using (var tgt = await OpenAsync(targetPath, FileAccess.ReadAndWrite).NoSync())
            {
                await src.CopyToAsync(tgt).NoSync();
                await src.FlushAsync().NoSync();
                await tgt.FlushAsync().NoSync();
            }
        }

        /// <summary>
        /// Copies a file into the Xamarin.Essentials cache directory under its own file name,
        /// replacing a cached file of that name, and returns the copy's path.
        /// </summary>
        public static async Task<string> SaveFileToTemp(string path)
        {
            var pathTemp = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, Path.GetFileName(path));
            // If the file already is that cached copy, opening the target with FileMode.Create
            // would truncate the source, so the path is returned unchanged.
            if (pathTemp.Equals(path))
                return path;
            using var st = new FileStream(path, FileMode.OpenOrCreate, System.IO.FileAccess.Read);
            using var writeStream = new FileStream(pathTemp, FileMode.Create, System.IO.FileAccess.Write);
            await st.CopyToAsync(writeStream);

            return pathTemp;
        }

        /// <summary>
        /// Writes the stream, from its current position, to a cache-directory file named fileName,
        /// replacing any existing one. A null or empty name throws.
        /// </summary>
        public static async Task<string> SaveFileToTemp(Stream stream, string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException();
            var pathTemp = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, fileName);
            using var writeStream = new FileStream(pathTemp, FileMode.Create, System.IO.FileAccess.Write);
            await stream.CopyToAsync(writeStream);
            return pathTemp;
        }

        /// <summary>
        /// Lists subfolders whose names match the regex pattern anywhere in the name. The match is
        /// unanchored, so "log" matches "oldlogs". A null pattern matches all names, and a missing
        /// folder gives an empty list.
        /// </summary>
        public static async Task<List<IFolder>> GetFolders(string folderPath, string pattern = null)
        {
            var folder = await FileSystem.Current.GetFolderFromPathAsync(folderPath).NoSync();
            if (folder == null)
            {
                return new List<IFolder>();
            }

            var allSubFolders = await folder.GetFoldersAsync().NoSync();

            return allSubFolders.Where(f => Regex.Match(f.Name, pattern ?? ".*").Success).ToList();
        }

        /// <summary>
        /// Filters files the same way GetFolders filters folders. The result is filtered lazily, so
        /// the regex runs only when the caller enumerates it.
        /// </summary>
        public static async Task<IEnumerable<IFile>> GetFiles(string folderPath, string pattern = null)
        {
            var folder = await FileSystem.Current.GetFolderFromPathAsync(folderPath).NoSync();
            if (folder == null)
            {
                DebugHelper.ConsoleTrace("Folder null", DebugHelper.TraceType.Error);
                return new List<IFile>();
            }

            var allFiles = await folder.GetFilesAsync().NoSync();

            return allFiles.Where(f => Regex.Match(f.Name, pattern ?? ".*").Success);
        }

        /// <summary>
        /// A null path gives null without asking the file system.
        /// </summary>
        public static async Task<IFile> GetFile(string path) => path != null
              ? await FileSystem.Current.GetFileFromPathAsync(path).NoSync()
              : null;

        /// <summary>
        /// Splits the path into its parent folder and last name, then asks the parent whether that
        /// name exists as the expected kind of item.
        /// </summary>
        private static async Task<bool> CheckExists(string filePath, ExistenceCheckResult expected)
        {
            if (filePath == null) return false;
            IFolder folder;
            string fileName;

            try
            {
                ParseFilePath(filePath, out var folderPath, out fileName);
                folder = await FileSystem.Current.GetFolderFromPathAsync(folderPath).NoSync();
            }
            catch (AggregateException e)
            {
                // An AggregateException whose inner exception is UnauthorizedAccessException
                // reports true and any other AggregateException reports false, while every other
                // exception reports true.
                if (e.InnerException.GetType() == typeof(UnauthorizedAccessException))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return true;
            }

            // A missing parent folder reports false.
            return folder != null && await Task.Run(() => folder.CheckExistsAsync(fileName)).NoSync() == expected;
        }

        public static async Task<bool> CheckFileExists(string filePath)
        {
            return await CheckExists(filePath, ExistenceCheckResult.FileExists).NoSync();
        }

        public static async Task<bool> CheckFolderExists(string folderPath)
        {
            // Trimming the trailing slash makes "/a/b/" split into parent "/a" and name "b"
            // instead of an empty last name.
            if (!String.Equals(folderPath, "/") && folderPath.EndsWith("/"))
            {
                folderPath = folderPath.Remove(folderPath.Length - 1);
            }

            return await CheckExists(folderPath, ExistenceCheckResult.FolderExists).NoSync();
        }

        /// <summary>
        /// Deletes the file if GetFile finds it and does nothing otherwise.
        /// </summary>
        public static async Task DeleteFile(string targetPath)
        {
            var fileToDelete = await GetFile(targetPath).NoSync();
            if (fileToDelete is null) return;
            await fileToDelete.DeleteAsync().NoSync();
        }

        /// <summary>
        /// Drops cached directory entries at or under the path before deleting the folder, so
        /// CreateDirectoryStructureIfNeeded will not return a deleted folder. A missing folder is
        /// ignored.
        /// </summary>
        public static async Task DeleteFolder(string targetPath)
        {
            var keyPath = !string.Equals(targetPath, "/") && targetPath.EndsWith("/")
                              ? targetPath.Remove(targetPath.Length - 1)
                              : targetPath;
            var keys = _directoriesPreparedCache.Keys.ToList();
            foreach (string key in keys)
            {
                // The substring match also removes descendants: deleting "/a/b/" removes the keys
                // "/a/b" and "/a/b/c".
                if (key is not null && (string.Equals(keyPath, key) || key.Contains(keyPath)))
                {
                    _directoriesPreparedCache.TryRemove(key, out var tmp);
                    tmp = null;
                }
            }

            if (_directoriesPreparedCache.Keys.Any(k => k == null))
            {
                // clear concurrent dictionnary
                _directoriesPreparedCache.Clear();

                // sert a supprimer les clé null du concurrent dictionnary (si ca arrive)
                foreach (var kv in _directoriesPreparedCache.Where(kv => kv.Key is not null))
                {
                    _directoriesPreparedCache[kv.Key.Trim()] = kv.Value;
                }

            }

            var toDelete = await FileSystem.Current.GetFolderFromPathAsync(targetPath).NoSync();
            if (toDelete is null) return;

            await toDelete.DeleteAsync().NoSync();

        }

        /// <summary>
        /// Writes text to an existing file. If the file is missing and createIfNotExists is true,
        /// it first creates the file along with its parent folders; otherwise it throws
        /// FileNotFoundException.
        /// </summary>
        public static async Task WriteFile(string filePath, string text, bool createIfNotExists = true)
        {
            var file = await GetFile(filePath).NoSync();

            if (file is null)
            {
                if (createIfNotExists)
                {
                    file = await CreateFile(filePath).NoSync();
                }
                else
                {
                    throw new FileNotFoundException("Target file does not exist (WriteFile1).");
                }
            }

            await file.WriteAllTextAsync(text).NoSync();
        }

        public static async Task<string> ReadFile(string filePath)
        {
            var file = await GetFile(filePath).NoSync();
            if (file == null)
                throw new FileNotFoundException("Target file does not exist (ReadFile).");

            return await ReadFile(file).NoSync();
        }

        /// <summary>
        /// Resolves the file again by its path through OpenReadAsync and reads its whole content as
        /// text.
        /// </summary>
        public static async Task<string> ReadFile(IFile file)
        {
            string content;
            using (var stream = await OpenReadAsync(file.Path).NoSync())
            using (var reader = new StreamReader(stream))
            {
                content = await reader.ReadToEndAsync().NoSync();
                reader.DiscardBufferedData();
                await stream.FlushAsync().NoSync();
            }

            return content;
        }

        /// <summary>
        /// Reads the whole file into one array sized from the stream length. A missing file throws
        /// FileNotFoundException.
        /// </summary>
        public static async Task<byte[]> ReadFileBytes(string filePath)
        {
            var file = await GetFile(filePath).NoSync();
            if (file == null)
                throw new FileNotFoundException("Target file does not exist (ReadFileBytes).");

            byte[] content;
            using (var stream = await OpenReadAsync(file.Path).NoSync())
            using (var reader = new BinaryReader(stream))
            {
                content = reader.ReadBytes((int)reader.BaseStream.Length);
                await stream.FlushAsync().NoSync();
            }

            return content;
        }

        private static async Task<Stream> Open(IFile file, FileAccess fa) =>
            await file.OpenAsync(fa).NoSync();

        /// <summary>
        /// Resolves the path to an IFile with GetFile and opens it with the given access.
        /// </summary>
        public static async Task<Stream> OpenAsync(string filePath, FileAccess fa) =>
            await Open(await GetFile(filePath).NoSync(), fa).NoSync();

        public static async Task<Stream> OpenReadAsync(string filePath) =>
            await OpenAsync(filePath, FileAccess.Read).NoSync();

        /// <summary>
        /// For "/a/b/c.txt", SplitPath gives ["/", "a", "b", "c.txt"], so parentFolder is "/a/b"
        /// and targetName is "c.txt". Fewer than two segments throw ArgumentException.
        /// </summary>
        private static void ParseFilePath(string targetPath, out string parentFolder, out string targetName)
        {
            var path = SplitPath(targetPath);
            if (path.Count() < 2)
                throw new ArgumentException("Invalid target path");

            parentFolder = Path.Combine(path.Take(path.Count() - 1).ToArray());
            targetName = path.Last();
        }

        /// <summary>
        /// Keeps the root as the first element so that Path.Combine over any prefix rebuilds an
        /// absolute path. The rest is split on the PCLStorage separator.
        /// </summary>
        private static List<string> SplitPath(string fullPath)
        {
            var folders = new List<string> { Path.GetPathRoot(fullPath) };
            folders.AddRange(fullPath.Substring(folders.First().Length, fullPath.Length - folders.First().Length)
                                     .Split(PortablePath.DirectorySeparatorChar));

            return folders;
        }

        /// <summary>
        /// Formats a byte count, starting with the first label in formats. The count is divided by
        /// 1024, then divided again at each step while the value is at least 1024 and another label
        /// remains. For 5242880 this gives 5120, then 5, printed with at most one decimal followed
        /// by Ged.MB.
        /// </summary>
        public static string GetReadableFromSize(this long length)
        {
            List<string> formats = new() { Ged.KB, Ged.MB, Ged.GB };
            double value = length / 1024;
            int idxFormat = 0;
            while (value >= 1024 && idxFormat < formats.Count - 1)
            {
                idxFormat++;
                value /= 1024;
            }

            return $"{value:0.#} {formats[idxFormat]}";
        }

        /// <summary>
        /// Clears the cache of directories that were officially created (throught CreateDirectoryStructureIfNeeded
        /// Add this method in your own DependencySourceClearer if you need to clears any remain from the Cache
        /// </summary>
        public static void ClearCache()
        {
            _directoriesPreparedCache.Clear();
        }
    }
}
