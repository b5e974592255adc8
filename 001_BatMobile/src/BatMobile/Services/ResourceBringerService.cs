/*
 * Wraps one shared ResourceBringer behind a lazily created singleton, which fetches files into a
 * local cache and manages that cache. Every member after initialization dereferences
 * _resourceBringer, so InitializeResourceBringerAsync must complete first.
 * UpdateServicesCredentials and UpdateServicesQueryParameters also reuse the config that
 * InitServicesCredentials stores. BringResourceFileAsync turns the bringer's status into a
 * BringResourceResult and, depending on the chosen error handling, also shows a message or throws.
 * On a 401 it refreshes the OAuth2 tokens, shares that refresh with concurrent callers through a
 * TaskCompletionSource, and retries the fetch a single time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.ResourceBringer.ResourceDownloader;
using SolbeRia.PCL.SDK.Authentication.Exceptions;

namespace BatMobile.Services
{
    public class ResourceBringerService
    {
        private ResourceBringer _resourceBringer;
        private DefaultOAuth2ClientConfig _oAuth2Config;
        /// <summary>
        /// _isRefreshRunning and _refreshTcs together mark a token refresh in progress. While the
        /// flag is true, _refreshTcs holds the task that later 401 callers await instead of
        /// starting a second refresh.
        /// </summary>
        private bool _isRefreshRunning = false;
        private TaskCompletionSource<bool> _refreshTcs;

        /// <summary>
        /// Read outside the lock in Instance, and volatile makes that unlocked read see the
        /// instance written inside the lock.
        /// </summary>
        private static volatile ResourceBringerService _instance;
        private static object _instanceLock = new object();

        public static ResourceBringerService Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResourceBringerService();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keeps config for later token updates, passes it and the optional query parameters to the
        /// bringer, then hands uri to InitUrlDelegateWithRoot. Throws if
        /// InitializeResourceBringerAsync has not run yet.
        /// </summary>
        public void InitServicesCredentials(DefaultOAuth2ClientConfig config, string uri, List<KeyValuePair<string, string>> queryParameters = null)
        {
            _oAuth2Config = config;
            _resourceBringer.InitHttpCredentials(_oAuth2Config, queryParameters);
            _resourceBringer.InitUrlDelegateWithRoot(uri);
        }

        public async Task InitializeResourceBringerAsync(string urlRoot, string cachePath)
        {
            // Replaces any previous bringer, and urlRoot and cachePath go straight to the library
            // factory.
            _resourceBringer = await ResourceBringer.InitializeNewResourceBringerAsync(urlRoot, cachePath);
        }

        /// <summary>
        /// Writes the new token into the stored config's authentication header and re-sends the
        /// config to the bringer. Throws a NullReferenceException if InitServicesCredentials has
        /// not stored a config yet.
        /// </summary>
        public void UpdateServicesCredentials(string token)
        {
            _oAuth2Config.UpdateAuthenticationHeader(token);
            _resourceBringer.InitHttpCredentials(_oAuth2Config);
        }

        public void UpdateServicesQueryParameters(List<KeyValuePair<string, string>> queryParameters)
        {
            _resourceBringer.InitHttpCredentials(_oAuth2Config, queryParameters);
        }

        /// <summary>
        /// Public entry point, which always allows one token refresh on a 401. With the default
        /// Nothing handling, failures are reported only through the returned Status.
        /// </summary>
        public Task<BringResourceResult> BringResourceFileAsync(string filename, string relativeUri, ResourceOutputFormat format, BringResourceErrorHandling errorHandling = BringResourceErrorHandling.Nothing)
        {
            return BringResourceFileAsync(filename, relativeUri, format, errorHandling, true);
        }

        private async Task<BringResourceResult> BringResourceFileAsync(string filename, string relativeUri, ResourceOutputFormat format, BringResourceErrorHandling errorHandling, bool allowRefresh)
        {
            ResourceBringerResult result = await _resourceBringer.BringResourceFileAsync(filename, relativeUri, format);

            // A null result counts as an unknown error, and the message is shown whatever
            // errorHandling says.
            if (result == null)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, Wording.Skeleton.errorResourceRecovery, Wording.Skeleton.ok);
                return BringResourceResult.BuildError(ResourceBringerStatus.UnknownError);
            }

            // Every non-Available status ends in BuildError with that same status, unless an
            // exception is thrown or the 401 retry returns first. Statuses not named in the switch
            // reach it with no message or exception. Example: NoConnection with errorHandling
            // Nothing returns BuildError(NoConnection) silently.
            if (result.ResourceStatus != ResourceBringerStatus.Available)
            {
                switch (result.ResourceStatus)
                {
                    case ResourceBringerStatus.NoConnection:
                        // ThrowsException maps each status to its own exception:
                        // ConnectionFailedException here, OperationCanceledException for
                        // Cancelled, and a plain Exception for server and unknown errors.
                        if (errorHandling == BringResourceErrorHandling.ThrowsException)
                        {
                            throw new ConnectionFailedException();
                        }

                        if (errorHandling == BringResourceErrorHandling.ShowsMessages)
                        {
                            await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, Wording.Skeleton.errorResourceRecovery + " " + Wording.Skeleton.verifyConnectionRetry, Wording.Skeleton.ok);
                        }
    
                        break;
                    case ResourceBringerStatus.ServerError:
                        // Only a 401 with allowRefresh true enters the refresh logic. Any other
                        // server error code goes straight to the handling below.
                        if (result.RequestError.ErrorStatusCode == System.Net.HttpStatusCode.Unauthorized && allowRefresh)
                        {
                            if (_isRefreshRunning)
                            {
                                // Another call is already refreshing, so wait for its outcome. On
                                // false this call does not retry and falls through to report the
                                // 401 as an ordinary server error.
                                bool success = await _refreshTcs.Task;
                                if (success)
                                {
                                    return await BringResourceFileAsync(filename, relativeUri, format, errorHandling, false);
                                }
                            }
                            else
                            {
                                // The flag and a fresh TaskCompletionSource are set before
                                // UpdateTokens is awaited, so calls that hit a 401 during the
                                // refresh find them and wait.
                                _isRefreshRunning = true;
                                _refreshTcs = new TaskCompletionSource<bool>();
                                try
                                {
                                    await OAuth2Helper.UpdateTokens(true).NoSync();
                                }
                                catch (Exception)
                                {
                                    // The flag is cleared before SetResult because waiters may
                                    // resume inline. They must find no refresh running. The
                                    // exception still reaches this caller, while waiters
                                    // receive false.
                                    _isRefreshRunning = false;
                                    _refreshTcs.SetResult(false);
                                    throw;
                                }

                                _isRefreshRunning = false;
                                _refreshTcs.SetResult(true);
                                // The retry does not refresh again, so a further 401 is handled
                                // as an ordinary server error.
                                return await BringResourceFileAsync(filename, relativeUri, format, errorHandling, false);
                            }
                        }

                        // Reached for server errors other than 401, for a 401 when allowRefresh is
                        // false, and when a concurrent refresh reported failure.
                        if (errorHandling == BringResourceErrorHandling.ThrowsException)
                        {
                            throw new Exception($"ServerError with error code {result.RequestError?.ErrorStatusCode}");
                        }

                        if (errorHandling == BringResourceErrorHandling.ShowsMessages)
                        {
                            await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, $"{Wording.Skeleton.errorResourceRecovery} {Wording.Skeleton.error} : {result.RequestError?.ErrorStatusCode}", Wording.Skeleton.ok);
                        }

                        break;
                    case ResourceBringerStatus.Cancelled:
                        if (errorHandling == BringResourceErrorHandling.ThrowsException)
                        {
                            throw new OperationCanceledException();
                        }

                        if (errorHandling == BringResourceErrorHandling.ShowsMessages)
                        {
                            await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, Wording.Skeleton.resourceRecoveryCancelled, Wording.Skeleton.ok);
                        }

                        break;
                    case ResourceBringerStatus.UnknownError:
                        if (errorHandling == BringResourceErrorHandling.ThrowsException)
                        {
                            throw new Exception("Unknown error during resource recovery");
                        }

                        if (errorHandling == BringResourceErrorHandling.ShowsMessages)
                        {
                            await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.impossibleRecovery, Wording.Skeleton.errorResourceRecovery, Wording.Skeleton.ok);
                        }

                        break;
                }

                return BringResourceResult.BuildError(result.ResourceStatus);
            }

            return BringResourceResult.BuildSuccess(result.Path);

        }

        /// <summary>
        /// By default the file as it was brought is removed, not its converted copies;
        /// DeleteFileFromCacheAllFormatsAsync covers them.
        /// </summary>
        public Task DeleteFileFromCacheAsync(string filename, ResourceFormat format = ResourceFormat.NONE)
        {
            return _resourceBringer.DeleteFileFromCacheAsync(filename, format);
        }

        /// <summary>
        /// Clears the entry for the library's default format, then the PDF and PNG conversions, one
        /// after another.
        /// </summary>
        public async Task DeleteFileFromCacheAllFormatsAsync(string filename)
        {
            await _resourceBringer.DeleteFileFromCacheAsync(filename);
            await _resourceBringer.DeleteFileFromCacheAsync(filename, ResourceFormat.PDF);
            await _resourceBringer.DeleteFileFromCacheAsync(filename, ResourceFormat.PNG);
        }

        /// <summary>
        /// Looks up the data ids that belong to the site, collects their attachment names, and
        /// clears each one from the cache in all three formats, one file at a time. A site with no
        /// attachments deletes nothing.
        /// </summary>
        public async Task DeleteSiteAttachmentsAsync(string siteId)
        {
            var siteDataIds = await SitesAccessor.GetFullSiteDataIds(siteId);
            var attachments = await Database.Accessors.AttachmentsAccessor.GetDocsAttachmentsAsync(siteDataIds).NoSync();

            foreach (string attachment in attachments) {
                await Instance.DeleteFileFromCacheAllFormatsAsync(attachment);
            }
        }

        public Task ResetCacheAsync()
        {
            return _resourceBringer.ResetCacheAsync();
        }

        public Task<bool> CheckFileInCacheAsync(string filename, ResourceFormat format)
        {
            return _resourceBringer.CheckFileInCacheAsync(filename, format);
        }

        public void CancelCurrentTasks()
        {
            _resourceBringer.CancelCurrentTasks();
        }

        /// <summary>
        /// Writes the stream into the bringer's cache under filename and returns the string the
        /// bringer gives back.
        /// </summary>
        public Task<string> SaveDataToCacheAsync(string filename, Stream source)
        {
            return _resourceBringer.SaveDataToCacheAsync(filename, source);
        }
    }
}
