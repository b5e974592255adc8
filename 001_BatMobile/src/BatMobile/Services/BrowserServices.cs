/*
 * Opens a link in the device browser through the SDK tool, as an async method and as one shared
 * command that runs it.
 */
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Essentials;

using SdkTools = SolbeRia.XForms.SDK.Utils.Tools;

namespace BatMobile.Services
{
    public static class BrowserServices
    {
        public static async Task OpenBrowserLinkAsync(string link) => await SdkTools.OpenInBrowser(link);

        /// <summary>
        /// A single static command instance, built on OpenBrowserLinkAsync, serves every binding
        /// that uses it.
        /// </summary>
        public static MutexAsyncCommand<string> OpenBrowserLinkCommand = new MutexAsyncCommand<string>(OpenBrowserLinkAsync);
    }
}
