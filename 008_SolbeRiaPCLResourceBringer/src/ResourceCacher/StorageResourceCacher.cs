/*
 * Stores and reads cached resource files through PCLStorage under one root folder given to the
 * constructor, with a fixed RBTemp subfolder for temporary files. Static helpers split absolute
 * paths into a root plus segments. CreateDirectoryStructureIfNeededAsync uses these helpers and
 * the existence checks to find the deepest folder already present and create the rest.
 * InitResourceCacherAsync, or GetCacheRootPath(true), builds the root and temp folders. The write,
 * existence and delete methods work only in the root folder, while the read methods can target
 * either folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using FileAccess = PCLStorage.FileAccess;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace SolbeRia.PCL.ResourceBringer.ResourceCacher {
    public class StorageResourceCacher : IResourceCacher {

        /// <summary>
        /// Subfolder of CacheDirPath that receives files when a caller passes the temp-directory
        /// flag.
        /// </summary>
        static readonly string RB_TEMPFOLDERNAME = "RBTemp";
        /// <summary>
        /// Root folder for every path this class builds; it is set only by the constructor.
        /// </summary>
        private string CacheDirPath { get; set; }

        public StorageResourceCacher(string path) {
            CacheDirPath = path;
        }

        /// <summary>
        /// Keeps the path root as the first element and splits the remainder on the portable
        /// separator. For example, "/data/cache/a.pdf" gives ["/", "data", "cache", "a.pdf"]. A
        /// trailing separator would add an empty last segment, which is why callers trim it first.
        /// </summary>
        static List<string> SplitPath(string fullPath) {
            List<string> path = new List<string>() { Path.GetPathRoot(fullPath) };
            path.AddRange(fullPath.Substring(path.First().Length, fullPath.Length - path.First().Length).Split(new[] { PortablePath.DirectorySeparatorChar }));
            return path;
        }

        /// <summary>
        /// Splits a path into its parent and its last segment: "/data/cache" gives parent "/data"
        /// and name "cache". Fewer than two segments cannot form a parent/name pair, so it throws.
        /// </summary>
        static void ParseFilePath(string targetPath, out string parentFolder, out string targetName) {
            IEnumerable<string> path = SplitPath(targetPath);

            if (path.Count() < 2) {
                throw new ArgumentException("Invalid target path");
            }

            parentFolder = Path.Combine(path.Take(path.Count() - 1).ToArray());
            targetName = path.Last();
        }

        /// <summary>
        /// Walks back from the full path to the deepest folder that already exists, then creates
        /// each missing segment below it in order.
        /// </summary>
        private static async Task<IFolder> CreateDirectoryStructureIfNeededAsync(string dirRelPath, CancellationToken token = new CancellationToken()) {
            // Trimming keeps SplitPath from producing an empty final segment; the root "/" is left
            // alone so it stays a valid root.
            if (!string.Equals(dirRelPath, "/") && dirRelPath.EndsWith("/"))
                dirRelPath = dirRelPath.Remove(dirRelPath.Length - 1); // Gérer les chemins terminés ou non par /

            IFolder targetFolder = null;

            // Trouver Folder existant
            List<string> folders = SplitPath(dirRelPath);
            int folderIndex = folders.Count;

            // The folderIndex > 0 test runs first, so an empty prefix is never checked. For
            // "/a/b/c" where only "/a" exists, the index falls 4 → 3 → 2 and stops at "/a".
            while (folderIndex > 0 && !await CheckFolderExistsAsync(Path.Combine(folders.Take(folderIndex).ToArray()), token).ConfigureAwait(false)) { folderIndex--; }

            // No prefix exists, not even the root, so there is no folder to create from.
            if (folderIndex == 0)
                throw new System.ArgumentException("Path not rooted.");

            targetFolder = await FileSystem.Current.GetFolderFromPathAsync(Path.Combine(folders.Take(folderIndex).ToArray()), token).ConfigureAwait(false);

            // CreateFolders
            while (folderIndex < folders.Count) {
                // OpenIfExists means a folder created concurrently between the check and this call
                // is reused instead of failing.
                targetFolder = await targetFolder.CreateFolderAsync(folders[folderIndex], CreationCollisionOption.OpenIfExists, token).ConfigureAwait(false);
                folderIndex++;
            }

            return targetFolder;
        }

        /// <summary>
        /// Also creates CacheDirPath itself when it is missing, since the whole chain up to an
        /// existing ancestor is built.
        /// </summary>
        private async Task CreateTempDirAsync() {
            await CreateDirectoryStructureIfNeededAsync(Path.Combine(CacheDirPath, RB_TEMPFOLDERNAME)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the file is absent, as IResourceCacher promises; the caller owns and
        /// must dispose the returned stream.
        /// </summary>
        private async Task<Stream> ReadFileBytesAsync(string filename, bool InTempDirectory, CancellationToken token) {
            IFile targetFile = (await GetFileAsync(filename, InTempDirectory, token).ConfigureAwait(false));
            if (targetFile == null)
                return null;

            return await targetFile.OpenAsync(FileAccess.Read, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the path with GetCompletePath; the callers' null checks treat a null result as an
        /// absent file.
        /// </summary>
        private async Task<IFile> GetFileAsync(string filename, bool InTempDirectory, CancellationToken token) {
            return await FileSystem.Current.GetFileFromPathAsync(GetCompletePath(filename, InTempDirectory), token).ConfigureAwait(false);
        }

        /// <summary>
        /// The result is true only when the entry exists with the expected kind, so a file does not
        /// satisfy a folder check.
        /// </summary>
        public static async Task<bool> CheckExistsAsync(string filePath, ExistenceCheckResult expected, CancellationToken token) {
            if (filePath == null)
                return false;
            string path;
            string filename;
            IFolder folder;

            try {
                ParseFilePath(filePath, out path, out filename);
                folder = await FileSystem.Current.GetFolderFromPathAsync(path, token).ConfigureAwait(false);
            }
            catch (AggregateException ae) {
                if (ae.InnerException.GetType() == typeof(System.UnauthorizedAccessException)) {
                    return true;
                }
                else {
                    return false;
                }
            }
            catch (Exception) {
                return true;
            }

            return folder != null && await Task.Run(() => folder.CheckExistsAsync(filename, token)).ConfigureAwait(false) == expected;
        }

        /// <summary>
        /// Without the trim, "/a/b/" would parse to an empty name; after it, the path parses to
        /// parent "/a" and name "b".
        /// </summary>
        public static async Task<bool> CheckFolderExistsAsync(string folderPath, CancellationToken token) {
            if (!string.Equals(folderPath, "/") && folderPath.EndsWith("/"))
                folderPath = folderPath.Remove(folderPath.Length - 1); // Gérer les chemins terminés ou non par /

            return await CheckExistsAsync(folderPath, ExistenceCheckResult.FolderExists, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Call this before using the temp directory, since the temp read paths assume RBTemp
        /// exists.
        /// </summary>
        public async Task InitResourceCacherAsync() {
            await CreateTempDirAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Looks only in the root folder, not RBTemp. A null filename or an unset root gives false
        /// without touching storage.
        /// </summary>
        public async Task<bool> CheckFileExistsAsync(string filename, CancellationToken token) {
            bool exists = false;

            if (filename != null && CacheDirPath != null) {
                var folder = await FileSystem.Current.GetFolderFromPathAsync(CacheDirPath, token).ConfigureAwait(false);
                exists = folder != null && await folder.CheckExistsAsync(filename, token).ConfigureAwait(false) == ExistenceCheckResult.FileExists;
            }
            return exists;
        }

        /// <summary>
        /// For example, root "/c" and "a.pdf" give "/c/RBTemp/a.pdf" when the flag is set and
        /// "/c/a.pdf" otherwise.
        /// </summary>
        public string GetCompletePath(string filename, bool InTempDirectory) {
            return InTempDirectory ? Path.Combine(CacheDirPath, RB_TEMPFOLDERNAME, filename) : Path.Combine(CacheDirPath, filename);
        }

        public async Task<bool> CacheFileAsync(byte[] data, string filename, CancellationToken token) {

            IFolder folder = await FileSystem.Current.GetFolderFromPathAsync(CacheDirPath, token).ConfigureAwait(false);
            if (folder == null) {
                throw new Exception("Le dossier " + CacheDirPath + " n'existe pas !");
            }

            // ReplaceExisting discards any previous file, so a shorter new payload cannot leave
            // stale trailing bytes.
            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting, token).ConfigureAwait(false);
            // Writing happens only if the new file is found in the root folder. The using block
            // disposes the stream before the method returns.
            if (await CheckFileExistsAsync(filename, token).ConfigureAwait(false)) {

                using (Stream stream = await file.OpenAsync(FileAccess.ReadAndWrite, token).ConfigureAwait(false)) {
                    await stream.WriteAsync(data, 0, data.Length, token).ConfigureAwait(false);
                }
            }

            return false;
        }

        public async Task<bool> CacheFileAsync(Stream source, string filename, CancellationToken token) {

            IFolder folder = await FileSystem.Current.GetFolderFromPathAsync(CacheDirPath, token).ConfigureAwait(false);
            if (folder == null)
                throw new Exception("Le dossier " + CacheDirPath + " n'existe pas !");

            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting, token).ConfigureAwait(false);
            if (await CheckFileExistsAsync(filename, token).ConfigureAwait(false)) {
                using (Stream stream = await file.OpenAsync(FileAccess.ReadAndWrite, token).ConfigureAwait(false)) {
                    // Copies from the source's current position; the source stays open and belongs
                    // to the caller. The copy call is not given the token.
                    await source.CopyToAsync(stream).ConfigureAwait(false);
                }
            }

            return false;
        }

        public async Task<bool> CacheFileAsync(HttpResponseMessage response, string filename, CancellationToken token) {

            IFolder folder = await FileSystem.Current.GetFolderFromPathAsync(CacheDirPath, token).ConfigureAwait(false);
            if (folder == null) {
                throw new Exception("Le dossier " + CacheDirPath + " n'existe pas !");
            }

            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting, token).ConfigureAwait(false);
            if (await CheckFileExistsAsync(filename, token).ConfigureAwait(false)) {
                using (Stream targetStream = await file.OpenAsync(FileAccess.ReadAndWrite, token).ConfigureAwait(false)) {
                    // Copies the response body into the file; the response itself is not disposed
                    // here.
                    await response.Content.CopyToAsync(targetStream);
                }
            }

            return false;
        }

        public async Task<Stream> RetrieveFileStreamAsync(string filename, bool InTempDirectory, CancellationToken token) {

            return await ReadFileBytesAsync(filename, InTempDirectory, token).ConfigureAwait(false);
        }

        public async Task<byte[]> RetrieveFileBytesAsync(string filename, bool InTempDirectory, CancellationToken token) {
            byte[] ret = null;
            // Disposing a null stream in using is allowed, so the early null return for a missing
            // file is fine.
            using (Stream stream = await RetrieveFileStreamAsync(filename, InTempDirectory, token).ConfigureAwait(false)) {
                if (stream == null)
                    return null;
                using (var ms = new System.IO.MemoryStream()) {
                    await stream.CopyToAsync(ms).ConfigureAwait(false);     // On copie une première fois pour libérer le stream le plus rapidement possible
                    if (stream.CanWrite)
                        await stream.FlushAsync(token).ConfigureAwait(false);

                    ret = ms.ToArray();
                }
            }

            return ret;
        }

        public string GetCacheRootPath(bool TempDirectory) {
            // Blocks until RBTemp exists, so the returned temp path can be used immediately.
            if (TempDirectory)
                CreateTempDirAsync().Wait();

            return (TempDirectory) ? Path.Combine(CacheDirPath, RB_TEMPFOLDERNAME) : CacheDirPath;
        }

        public async Task DeleteCacheFileAsync(string filename, CancellationToken token = default(CancellationToken)) {

            // Looks only in the root folder; a missing file makes the call a no-op.
            IFile file = await GetFileAsync(filename, false, token).ConfigureAwait(false);
            if (file == null) {
                return;
            }

            //On le supprime
            await file.DeleteAsync(token).ConfigureAwait(false);
        }
    }
}
