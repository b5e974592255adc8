using System;

namespace SolbeRia.PCL.ResourceBringer.Exceptions {
    /// <summary>
    /// Raised when a request fails for network reasons; IsTimeout tells a timeout apart from other
    /// failures.
    /// </summary>
    public class ConnectionException : Exception {
        /// <summary>
        /// Requête en raison d'un problème réseau (No Internet_Connection...)
        /// </summary>
        public bool IsTimeout { get; private set; }

        public ConnectionException(string message, bool isTimeout = false) : base(message) {
            IsTimeout = isTimeout;
        }
    }
}
