/*
 * Tracks whether the device has internet access. Start reads the current access and subscribes to
 * Xamarin.Essentials connectivity changes. Each change that flips HasInternetConnection raises
 * ConnectionChanged with the new value. Before Start is called, HasInternetConnection stays false
 * and no event is raised.
 */
using System;
using Xamarin.Essentials;

namespace SolbeRia.XForms.SDK.Services
{
    public class ConnectionChangedEventArgs : EventArgs
    {
        public ConnectionChangedEventArgs(bool hasInternetConnection)
        {
            HasInternetConnection = hasInternetConnection;
        }

        public bool HasInternetConnection { get; }
    }

    /// <summary>
    /// Follows the device's internet access once started, and tells when it changes.
    /// </summary>
    public class ConnectivityService
    {
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        public bool HasInternetConnection { get; private set; }

        public void Start()
        {
            HasInternetConnection = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var hasInternetConnection = e.NetworkAccess == NetworkAccess.Internet;
            // Only Internet access counts as connected, so a move between other levels, such as
            // Local to None, leaves the flag alone and raises nothing.
            if (hasInternetConnection == HasInternetConnection)
                return;
            HasInternetConnection = hasInternetConnection;
            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(hasInternetConnection));
        }
    }
}
