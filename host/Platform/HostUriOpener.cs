// Stand-in for the Android head's UriOpener (002 Droid/SDK): no viewer or store app here, so what
// would be opened is printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostUriOpener : IUriOpener
    {
        public Task OpenUri(string path)
        {
            Console.WriteLine($"open: {path}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing, as on Android.
        /// </summary>
        public Task OpenUris(IEnumerable<string> paths, int index = 0) => Task.CompletedTask;

        public void OpenMarket() => Console.WriteLine("open: the app's store page");
    }
}
