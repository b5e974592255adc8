/*
 * Public entry point that wraps a ResourceBringerManager. The static async factory builds an
 * instance and awaits the manager's cache initialisation before returning it, so callers only get
 * objects whose cacher has been initialised. Every cache and fetch call passes the token of one
 * shared CancellationTokenSource. CancelCurrentTasks cancels that source and then replaces it, so
 * operations started afterwards run under a fresh token.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.PCL.ResourceBringer.ResourceDownloader;

namespace SolbeRia.PCL.ResourceBringer
{
    public class ResourceBringer
    {
        private ResourceBringerManager _resourceBringerManager;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Private so that instances come only from InitializeNewResourceBringerAsync, which also
        /// runs the cacher initialisation. A null cachePath falls back to the relative folder
        /// ./TempBSL.
        /// </summary>
        private ResourceBringer(string urlRoot, string cachePath = null, HttpMessageHandler handler = null)
        {
            string defaultPath = "./TempBSL";
            _resourceBringerManager = new ResourceBringerManager(cachePath ?? defaultPath, urlRoot, handler);
            _cancellationTokenSource = new CancellationTokenSource();
        }

        private async Task InitResourceBringerAsync()
        {
            await _resourceBringerManager.InitResourceManager().ConfigureAwait(false);
        }

        /// <summary>
        /// The returned object is ready to use because InitResourceBringerAsync has completed. If
        /// that initialisation throws, the exception reaches the caller and no instance is
        /// returned.
        /// </summary>
        public static async Task<ResourceBringer> InitializeNewResourceBringerAsync(string urlRoot, string cachePath = null, HttpMessageHandler handler = null)
        {
            var resourceBringer = new ResourceBringer(urlRoot, cachePath, handler);
            await resourceBringer.InitResourceBringerAsync().ConfigureAwait(false);
            return resourceBringer;
        }

        /// <summary>
        /// Forwards to the downloader through the manager. A null queryParameters list keeps any
        /// parameters set by an earlier call.
        /// </summary>
        public void InitHttpCredentials(ICredentials credentials, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> queryParameters = null)
        {
            _resourceBringerManager.InitHTTPCredentialsForDownloader(credentials, queryParameters);
        }

        public void InitUrlDelegateWithRoot(string urlRoot)
        {
            _resourceBringerManager.InitURLDelegateWithRoot(urlRoot);
        }

        /// <summary>
        /// The name checked is the one GetConsistentFilename derives, so format must match the one
        /// used when the file was saved.
        /// </summary>
        public async Task<Boolean> CheckFileInCacheAsync(string filename, ResourceFormat format)
        {
            return await _resourceBringerManager.CheckCacheAsync(filename, format, _cancellationTokenSource.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// With the default NONE, no extension is appended and the name is used as given, apart
        /// from '/' becoming '_'.
        /// </summary>
        public async Task DeleteFileFromCacheAsync(string filename, ResourceFormat inputFormat = ResourceFormat.NONE)
        {
            await _resourceBringerManager.DeleteCacheFileAsync(filename, inputFormat, _cancellationTokenSource.Token).ConfigureAwait(false);
        }

        public async Task<string> SaveDataToCacheAsync(string filename, byte[] data)
        {
            // Saved with format NONE, so the cache name is filename with slashes turned into
            // underscores. The returned value is the full cache path of that name.
            return await _resourceBringerManager.SaveFileToCacheAsync(data, filename, ResourceFormat.NONE, _cancellationTokenSource.Token).ConfigureAwait(false);
        }

        public async Task<string> SaveDataToCacheAsync(string filename, System.IO.Stream source)
        {
            return await _resourceBringerManager.SaveFileToCacheAsync(source, filename, ResourceFormat.NONE, _cancellationTokenSource.Token).ConfigureAwait(false);
        }

        public async Task<ResourceBringerResult> BringResourceFileAsync(string filename, string relativeUri, ResourceOutputFormat desiredFormat, int maxWidth = 0, int maxHeight = 0)
        {
            try
            {
                // ORIGINAL maps to NONE, PDF to PDF, and every other desired format to PNG. For
                // example, "report.pdf" with PNG desired gives input PDF and output PNG, so
                // needConversion is true. "photo.jpg" with ORIGINAL gives output NONE, so
                // needConversion is false.
                ResourceFormat output = (desiredFormat == ResourceOutputFormat.ORIGINAL) ? ResourceFormat.NONE : ((desiredFormat == ResourceOutputFormat.PDF) ? ResourceFormat.PDF : ResourceFormat.PNG);
                ResourceFormat input = ResourceFormatExtensions.GetResourceFormatFromStringExtension(System.IO.Path.GetExtension(filename));
                bool needConversion = input.ResourceFormatsDifferentType(output);
                return await _resourceBringerManager.BringResourceFilePathAsync(filename, relativeUri, input, output, needConversion, _cancellationTokenSource.Token, maxWidth, maxHeight).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Exceptions that escape the manager become a result instead of propagating; an
                // AggregateException is reduced to a single result.
                return _resourceBringerManager.HandleException(e);
            }
        }

        public void CancelCurrentTasks()
        {
            // Cancels every operation holding the old token. The source is then replaced so that
            // calls made afterwards do not start out already cancelled.
            _cancellationTokenSource.Cancel(true);
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public async Task ResetCacheAsync()
        {
            // Reruns the same cacher initialisation that the factory awaited.
            await _resourceBringerManager.InitResourceManager();
        }
    }
}
