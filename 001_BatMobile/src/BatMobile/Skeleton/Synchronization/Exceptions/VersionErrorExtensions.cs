/*
 * Turns a VersionError into its user-facing wording: one message for a version too old, one for
 * too recent.
 */
using System;
using BatMobile.Wording;

namespace BatMobile.Skeleton.Synchronization.Exceptions
{
    public static class VersionErrorExtensions
    {
        public static string ToMessage(this VersionError versionError)
        {
            switch (versionError)
            {
                case VersionError.TooOld:
                    return Wording.Skeleton.syncVersionTooOld;
                case VersionError.TooRecent:
                    return Wording.Skeleton.syncVersionTooRecent;
                // Any other value, including undefined enum numbers, yields an empty string.
                default:
                    return String.Empty;

            }
        }
    }
}
