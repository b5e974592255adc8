// Stand-in for the Microsoft.AppCenter package. App Center is not reached from here: Start only
// records that the SDK was configured, and nothing is sent.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }
    }
}
