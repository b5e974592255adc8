/*
 * Opens one URI, a list of URIs starting at an index (default 0), or the app market.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.SDK.Utils
{
    public interface IUriOpener
    {
        Task OpenUri(string path);

        Task OpenUris(IEnumerable<string> paths, int index = 0);

        void OpenMarket();
    }
}
