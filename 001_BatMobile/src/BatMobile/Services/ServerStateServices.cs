/*
 * Keeps the locally saved server state in step with the server and invalidates local
 * synchronization sequences when the server's sequence hash changes. UpdateServerStateAsync reads
 * the stored local state first, then fetches and saves the current server state, then compares the
 * two sequence hashes. When both hashes are present and differ, the synchro sequences and the
 * users' synchro sequences are both reset. When offline, or when the token or database is missing,
 * nothing is fetched or saved and a state with Status Other is returned instead. Instance lazily
 * creates one shared service.
 */
using BatMobile.CouchDB.Connection;
using BatMobile.Database;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Services
{
    public class ServerStateServices
    {
        /// <summary>
        /// Preventing problems when using static field with multiple threads
        /// </summary>
        private static volatile ServerStateServices _instance;

        /// <summary>
        /// The Lock object to be used when creating the instance of the service
        /// </summary>
        private static object _instanceLock = new object();

        private async Task CheckSequenceHashesAsync(string serverSequenceHash, string localServerSequenceHash)
        {
            // A missing, empty or whitespace hash on either side skips the reset. For example, on
            // a first run with no stored local state the caller passes null here, so nothing is
            // reset.
            if(!string.IsNullOrWhiteSpace(localServerSequenceHash) &&
                !string.IsNullOrWhiteSpace(serverSequenceHash))
            {
                // string.Equals compares ordinally and case-sensitively, so hashes that differ
                // only in letter case still trigger a reset.
                if (!string.Equals(localServerSequenceHash, serverSequenceHash))
                {
                    var synchroSequences = await SerializedSynchroSequences.GetInstanceAsync();
                    await synchroSequences.ResetSynchroSequencesAsync();

                    var synchroUsersSequences = await SerializedSynchroUsersSequences.GetInstanceAsync();
                    await synchroUsersSequences.ResetSynchroSequencesAsync();
                }
            }
        }

        private async Task<SerializedServerState> GetServerStateAsync(string accessToken, string database)
        {
            // This fallback is returned unchanged and is never saved, so the stored local state
            // stays as it was.
            var serverState = new SerializedServerState { Status = ServerStateStatus.Other};
            if (ConnectionHelper.HasInternetConnection && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(database))
            {
                var serverStateService = new ServerStateService(database, new OAuth2ClientConfig(accessToken));
                serverState = await serverStateService.GetServerStateAsync(database);
                // Saving here stores the newly fetched state, which is why UpdateServerStateAsync
                // must read the local state before this method runs.
                await serverState.Save();
            }
            return serverState;
        }

        public async Task<SerializedServerState> UpdateServerStateAsync(string accessToken, string database)
        {
            Debug.WriteLine("serverStateService Before GetLocalStatus");
            // Must run before GetServerStateAsync, which saves the fetched state.
            var localServerState = await GetLocalServerStateAsync().NoSync();
            Debug.WriteLine("serverStateService After GetLocalStatus");
            Debug.WriteLine("serverStateService Before GetServerState");
            var serverState = await GetServerStateAsync(accessToken, database).NoSync();
            Debug.WriteLine("serverStateService After GetServerState");
            Debug.WriteLine("serverStateService Before Check");
            // The null-conditional access covers a missing local state. The hash check then sees
            // null and does no reset.
            await CheckSequenceHashesAsync(serverState?.SequenceHash, localServerState?.SequenceHash);
            Debug.WriteLine("serverStateService After Check");
            Debug.WriteLine("serverStateService Before Return");
            return serverState;
        }

        public async Task<SerializedServerState> GetLocalServerStateAsync()
        {
            // Returns whatever LazySerialization holds under SerializedServerState.ID. This may be
            // null, which UpdateServerStateAsync allows for.
            return await LazySerialization.GetAsync<SerializedServerState>(SerializedServerState.ID, null).NoSync();
        }

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static ServerStateServices Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance after the first check.
                        if (_instance == null)
                        {
                            _instance = new ServerStateServices();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
