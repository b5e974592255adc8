using PCLStorage;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRia.PCL.ResourceBringer.ResourceCacher {
    /// <summary>
    /// Contract for a local file cache: a root folder for cached resources and a temporary
    /// subfolder beneath it.
    /// </summary>
    public interface IResourceCacher {

        /// <summary>
        /// Prepares the cache folders and should run before the other members are used.
        /// </summary>
        Task InitResourceCacherAsync();

        /// <summary>
        /// Check if resource file exist in cache directory
        /// </summary>
        /// <param name="filename">Name of the file (with its extension) to check if exists</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        /// <returns><seealso cref="Task"/>(<see langword="true"/> if file exist, <see langword="false"/> otherwise)</returns>
        Task<bool> CheckFileExistsAsync(string filename, CancellationToken token);

        /// <summary>
        /// Copy the response content to cache directory
        /// </summary>
        /// <param name="response">A <see cref="HttpResponseMessage"/> that contain the stream to cache</param>
        /// <param name="filename">Name of the file (without its extension) to checks if exists</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        /// <returns><seealso cref="Task"/></returns>
        Task<bool> CacheFileAsync(HttpResponseMessage response, string filename, CancellationToken token);

        /// <summary>
        /// Copy the byte[] to cache directory
        /// </summary>
        /// <param name="data">A <see cref="byte[]"/> that contain the bytes to cache</param>
        /// <param name="filename">Name of the file (without its extension) to checks if exists</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        /// <returns><seealso cref="Task"/></returns>
        Task<bool> CacheFileAsync(byte[] data, string filename, CancellationToken token);

        /// <summary>
        /// Copy the source stream to cache directory
        /// </summary>
        /// <param name="source">A <see cref="Stream"/> that represent the stream to cache</param>
        /// <param name="filename">Name of the file (without its extension) to checks if exists</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the queue</param>
        /// <returns><seealso cref="Task"/></returns>
        Task<bool> CacheFileAsync(Stream source, string filename, CancellationToken token);

        /// <summary>
        /// Retrieves a file from cache as Stream
        /// </summary>
        /// <param name="filename">Name of the file (without its extension) to retrieve content</param>
        /// <param name="InTempDirectory"><see langword="true"/> If the file is in Temp Directory</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the task</param>
        /// <returns>The Content Stream of the file or <see langword="null"/> if the file doesn't exist</returns>
        Task<Stream> RetrieveFileStreamAsync(string filename, bool InTempDirectory, CancellationToken token);

        /// <summary>
        /// Retrieves a file from cache as byte[]
        /// </summary>
        /// <param name="filename">Name of the file (without its extension) to retrieve content</param>
        /// <param name="InTempDirectory"><see langword="true"/> If the file is in Temp Directory</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the task</param>
        /// <returns>The Content byte[] of the file or <see langword="null"/> if the file doesn't exist</returns>
        Task<byte[]> RetrieveFileBytesAsync(string filename, bool InTempDirectory, CancellationToken token);

        /// <summary>
        /// Deletes the file if it exists
        /// </summary>
        /// <param name="filename">Name of the file (with its extension) to delete</param>
        /// <param name="token">Optional <see cref="CancellationToken"/> object to cancel the request</param>
        /// <returns><seealso cref="Task"/></returns>
        Task DeleteCacheFileAsync(string filename, CancellationToken token);

        /// <summary>
        /// Returns The CacheDirPath (USE TO DELETE FILES MANUALLY)
        /// </summary>
        /// <param name="TempDirectory"><see langword="true"/> to get the <see cref="string"/> path of the ResourceBringer Temp Directory</param>
        /// <returns>A <see cref="string"/> that represents the path of the cache directory</returns>
        string GetCacheRootPath(bool TempDirectory);
    }
}
