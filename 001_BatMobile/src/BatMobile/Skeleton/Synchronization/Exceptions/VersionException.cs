/*
 * Exception carrying a VersionError and deriving its message from it.
 */
using System;

namespace BatMobile.Skeleton.Synchronization.Exceptions
{
    public class VersionException : Exception
    {

        public VersionError Error { get; set; }

        /// <summary>
        /// Computed on each read, so changing Error changes Message.
        /// </summary>
        public override string Message => Error.ToMessage();
        public VersionException(VersionError error)
        {
            Error = error;
        }
    }
}
