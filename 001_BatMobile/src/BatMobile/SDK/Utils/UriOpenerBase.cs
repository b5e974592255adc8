/*
 * Base for platform URI openers: the default OpenUri asks the Launcher to open the path as a local
 * file. Market and multi-path opening are left to subclasses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BatMobile.SDK.Utils
{
    public abstract class UriOpenerBase : IUriOpener
    {
        public virtual async Task OpenUri(string path)
        {
            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(path)
            });
        }

        public abstract void OpenMarket();

        public abstract Task OpenUris(IEnumerable<string> paths, int index = 0);
    }
}
