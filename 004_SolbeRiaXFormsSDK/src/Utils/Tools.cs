using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class Tools
    {
        /// <summary>
        /// Opens the address in the system's browser.
        /// </summary>
        public static async Task OpenInBrowser(string url)
        {
            await Browser.OpenAsync(url);
        }

        public static bool IndexInRange<T>(this IList<T> list, int index) => index >= 0 && index < list.Count;
    }
}
