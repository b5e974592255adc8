/*
 * Fetches a resource into a local cache and optionally converts it between PDF and PNG.
 * BringResourceFilePathAsync first looks for an already converted copy, then for the original. A
 * missing original is downloaded by a task handed to the download task manager, and a needed
 * conversion runs as a second task on the conversion task manager. Every cache name is derived by
 * GetConsistentFilename, so check, save, delete and path lookups agree on one name per filename
 * and format. Failures are folded into ResourceBringerResult values by HandleException rather than
 * propagated to the caller.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.PCL.ResourceBringer.Exceptions;
using SolbeRia.PCL.ResourceBringer.ResourceCacher;
using SolbeRia.PCL.ResourceBringer.ResourceDownloader;
using SolbeRia.PCL.ResourceBringer.ResourceTaskScheduler;
using SelmeRia;

namespace SolbeRia.PCL.ResourceBringer
{
    public class ResourceBringerManager
    {
        private IResourceDownloader _resourceDownloader;
        private IResourceCacher _resourceCacher;
        private IResourceTaskManager _resourceTaskManagerDownload;
        private IResourceTaskManager _resourceTaskManagerConversion;
        private NativeResourceConverter _resourcePdfPngConverter;
        /// <summary>
        /// Turns the relative URI passed to BringResourceFilePathAsync into the URL the downloader
        /// requests.
        /// </summary>
        private Func<string, string> _urlDownloadDelegate;

        public ResourceBringerManager(string cachePath, string urlRoot, HttpMessageHandler handler = null)
        {
            _resourceCacher = new StorageResourceCacher(cachePath);
            // Downloads are managed with a scheduler built with 4, conversions with one built with
            // 1. Both key their tasks by filename.
            _resourceTaskManagerDownload = new ResourceTaskManager(4);
            _resourceTaskManagerConversion = new ResourceTaskManager(1);
            _resourceDownloader = new ResourceHttpDownloader(handler);
            _resourcePdfPngConverter = new NativeResourceConverter();
            InitURLDelegateWithRoot(urlRoot);
        }

        public void InitURLDelegateWithRoot(string urlRoot)
        {
            // Plain concatenation with no separator handling: root "R/" and name "a.pdf" give
            // "R/a.pdf", while root "R" gives "Ra.pdf". The lambda captures urlRoot, so each call
            // installs an independent delegate.
            _urlDownloadDelegate = new Func<string, string>((name) => { return urlRoot + name; });
        }

        public async Task InitResourceManager()
        {
            await _resourceCacher.InitResourceCacherAsync().ConfigureAwait(false);
        }

        public void InitHTTPCredentialsForDownloader(ICredentials credentials, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> queryParameters = null)
        {
            _resourceDownloader.InitHttpCredentials(credentials, queryParameters);
        }

        /// <summary>
        /// Maps one exception to a result whose path is null. OperationCanceledException (and
        /// subclasses such as TaskCanceledException) gives Cancelled, ConnectionException gives
        /// NoConnection, RequestException gives ServerError, and anything else gives UnknownError.
        /// </summary>
        private ResourceBringerResult HandleKnownException(Exception x)
        {
            if (x is OperationCanceledException)
            {
                return new ResourceBringerResult(null, ResourceBringerStatus.Cancelled);
            }
            else if (x is Exceptions.ConnectionException connectionException)
            {
                return new ResourceBringerResult(null, connectionException);
            }
            else if (x is Exceptions.RequestException requestException)
            {
                return new ResourceBringerResult(null, requestException);
            }
            return new ResourceBringerResult(null, x);
        }

        private async Task DownloadAndCacheAsync(string relativeUri, string filename, ResourceFormat format, CancellationToken token)
        {
            if (_urlDownloadDelegate != null)
            {
                // The delegate is set in the constructor, so in practice the relative URI always
                // becomes the full URL here.
                relativeUri = _urlDownloadDelegate(relativeUri);
            }
            token.ThrowIfCancellationRequested();
            var httpResponseStream = await _resourceDownloader.DownloadResourceStream(relativeUri, token).ConfigureAwait(false);

            // The response is disposed once its content has been cached, whether caching succeeds
            // or throws.
            using (httpResponseStream)
            {
                await SaveFileToCacheAsync(httpResponseStream, filename, format, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Example: "docs/report" with PDF becomes "docs/report.pdf" and then "docs_report.pdf".
        /// "Scan.PDF" with PDF is kept as "Scan.PDF" because the comparison lowercases the name.
        /// With NONE, only the slash replacement applies.
        /// </summary>
        private string GetConsistentFilename(string filename, ResourceFormat outputFormat)
        {
            string filenameConsistent = filename;
            if (outputFormat != ResourceFormat.NONE)
            {
                if (!filename.ToLower().EndsWith(outputFormat.GetStringFormatExtension()))
                {
                    filenameConsistent = filename + outputFormat.GetStringFormatExtension();
                }
            }

            // Slashes become underscores, so "a/b.pdf" maps to the single file name "a_b.pdf"
            // under the cache root.
            return filenameConsistent.Replace('/', '_');
        }
        /// <summary>
        /// Every inner exception of an AggregateException is mapped, and the predicate returns
        /// true, so nothing is rethrown. Cancelled wins over NoConnection, which wins over the
        /// first mapped result. An AggregateException with no inner exceptions yields null.
        /// </summary>
        public ResourceBringerResult HandleException(Exception e)
        {
            if (e is AggregateException aggregateException)
            {
                var handledExceptions = new List<ResourceBringerResult>();
                aggregateException.Handle(x =>
                {
                    handledExceptions.Add(HandleKnownException(x));
                    return true;
                });
                var result = handledExceptions.FirstOrDefault(x => x.ResourceStatus == ResourceBringerStatus.Cancelled);
                if (result == null)
                {
                    result = handledExceptions.FirstOrDefault(x => x.ResourceStatus == ResourceBringerStatus.NoConnection);
                    if (result == null)
                    {
                        result = handledExceptions.FirstOrDefault();
                    }
                }

                return result;
            }
            else
            {
                return HandleKnownException(e);
            }
        }

        /// <summary>
        /// Throws OperationCanceledException before touching the cacher if the token is already
        /// cancelled. The same holds for the delete and save methods below.
        /// </summary>
        public async Task<bool> CheckCacheAsync(string filename, ResourceFormat format, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            string filenameConsistent = GetConsistentFilename(filename, format);
            return await _resourceCacher.CheckFileExistsAsync(filenameConsistent, token).ConfigureAwait(false);
        }

        public async Task DeleteCacheFileAsync(string filename, ResourceFormat format, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();
            string filenameConsistent = GetConsistentFilename(filename, format);
            await _resourceCacher.DeleteCacheFileAsync(filenameConsistent, token).ConfigureAwait(false);
        }

        public async Task<string> SaveFileToCacheAsync(HttpResponseMessage response, string filename, ResourceFormat format, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();
            string filenameConsistent = GetConsistentFilename(filename, format);
            await _resourceCacher.CacheFileAsync(response, filenameConsistent, token).ConfigureAwait(false);
            // The path is recomputed from the original filename. It resolves to the same
            // consistent name just written, in the main (non-temp) cache root.
            return GetFileCachePath(filename, format, false);
        }

        public async Task<string> SaveFileToCacheAsync(byte[] data, string filename, ResourceFormat format, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();
            string filenameConsistent = GetConsistentFilename(filename, format);
            await _resourceCacher.CacheFileAsync(data, filenameConsistent, token).ConfigureAwait(false);
            return GetFileCachePath(filename, format, false);
        }

        public async Task<string> SaveFileToCacheAsync(Stream source, string filename, ResourceFormat format, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();
            string filenameConsistent = GetConsistentFilename(filename, format);
            await _resourceCacher.CacheFileAsync(source, filenameConsistent, token).ConfigureAwait(false);
            return GetFileCachePath(filename, format, false);
        }

        /// <summary>
        /// InTempDirectory selects which cacher root is combined with the consistent name. The
        /// conversion code uses true only for the intermediate PDF output.
        /// </summary>
        public string GetFileCachePath(string filename, ResourceFormat format, bool InTempDirectory)
        {
            return Path.Combine(_resourceCacher.GetCacheRootPath(InTempDirectory), GetConsistentFilename(filename, format));
        }

        /// <summary>
        /// For PDF output, the cached input is opened as a stream and handed to the converter
        /// together with a temp-directory output path and the main-cache input path. The resulting
        /// PDF bytes are then read back from the temp directory. Any other output goes through
        /// ConvertToPNGAsync, which reads the cached input by path, applies maxWidth and maxHeight,
        /// and returns bytes. The bytes are saved into the main cache under the output name. Null
        /// bytes yield a null return, which the caller turns into an exception.
        /// </summary>
        public async Task<string> ConvertFileAndCacheAsync(string filename, ResourceFormat input, ResourceFormat output, CancellationToken token, int maxWidth, int maxHeight)
        {
            token.ThrowIfCancellationRequested();
            byte[] cacheResult = null;
            if (output == ResourceFormat.PDF)
            {
                var data = await _resourceCacher.RetrieveFileStreamAsync(GetConsistentFilename(filename, input), false, token).ConfigureAwait(false);
                using (data)
                {
                    await _resourcePdfPngConverter.ConvertToPDFAsync(data, GetFileCachePath(filename, output, true), GetFileCachePath(filename, input, false), token).ConfigureAwait(false);
                    cacheResult = await _resourceCacher.RetrieveFileBytesAsync(GetConsistentFilename(filename, output), true, token).ConfigureAwait(false);
                }
            }
            else
            {
                cacheResult = await _resourcePdfPngConverter.ConvertToPNGAsync(GetFileCachePath(filename, input, false), maxWidth, maxHeight, token);
            }

            if (cacheResult != null)
            {
                // The name passed is already consistent, and passing it again with the same format
                // changes nothing. For example, "a/b" with PNG gives "a_b.png" both times, so the
                // file lands where GetFileCachePath(filename, output, false) points.
                await SaveFileToCacheAsync(cacheResult, GetConsistentFilename(filename, output), output, token).ConfigureAwait(false);
            }
            else
            {
                return null;
            }

            return GetFileCachePath(filename, output, false);
        }

        public async Task<ResourceBringerResult> BringResourceFilePathAsync(string filename, string relativeUri, ResourceFormat inputFormat, ResourceFormat outputFormat, bool needConversion, CancellationToken token, int maxWidth, int maxHeight)
        {
            Boolean isOutputCachedResult = false;
            Boolean isInputCachedResult = false;
            token.ThrowIfCancellationRequested();

            if (needConversion)
            {
                // Checked only when converting, because without conversion there is no separate
                // output copy to look for.
                isOutputCachedResult = await CheckCacheAsync(filename, outputFormat, token).ConfigureAwait(false);
            }

            if (isOutputCachedResult)
            {
                return (new ResourceBringerResult(GetFileCachePath(filename, outputFormat, false), ResourceBringerStatus.Available));
            }
            // Reached when no converted copy exists. A cached original skips the download and goes
            // straight to conversion, if one is needed.
            isInputCachedResult = await CheckCacheAsync(filename, inputFormat, token).ConfigureAwait(false);
            try
            {
                if (!isInputCachedResult)
                {
                    token.ThrowIfCancellationRequested();
                    // Created cold so the task manager can start it on its own scheduler, or drop
                    // it and join a running task with the same filename. Wait() blocks a scheduler
                    // thread until the download finishes, and its failures surface as an
                    // AggregateException that HandleException unwraps.
                    Task downloadTask = new Task(() =>
                    {
                        token.ThrowIfCancellationRequested();
                        Task.Run(() => DownloadAndCacheAsync(relativeUri, filename, inputFormat, token)).Wait();
                    });
                    await _resourceTaskManagerDownload.ManageTaskAsync(filename, downloadTask, token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // Both cache names are removed so that a partially written input is not found as
                // cached next time. The default token means these deletions still run when the
                // request's token is cancelled.
                await DeleteCacheFileAsync(filename, inputFormat).ConfigureAwait(false);
                await DeleteCacheFileAsync(filename, outputFormat).ConfigureAwait(false);
                return HandleException(e);
            }
            if (needConversion)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    Task conversionTask = new Task(() =>
                    {
                        token.ThrowIfCancellationRequested();
                        // Result blocks this scheduler thread until conversion ends. A null path
                        // is turned into an exception so the failure is reported instead of an
                        // Available status.
                        var convertedPath = Task.Run(() => ConvertFileAndCacheAsync(filename, inputFormat, outputFormat, token, maxWidth, maxHeight)).Result;
                        if (convertedPath == null)
                        {
                            throw new InvalidOperationException("Conversion produced no data.");
                        }
                    });
                    await _resourceTaskManagerConversion.ManageTaskAsync(filename, conversionTask, token).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    return HandleException(e);
                }
            }

            // Without conversion, the original's cache path is returned. With conversion, the
            // converted file's path is returned.
            return new ResourceBringerResult(needConversion ? GetFileCachePath(filename, outputFormat, false) : GetFileCachePath(filename, inputFormat, false), ResourceBringerStatus.Available);
        }
    }
}
