/*
 * Android overrides of UriOpenerBase. OpenMarket opens this app's store listing, trying the
 * market: scheme first and falling back to the web store page. OpenUris does nothing and completes
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class UriOpener : UriOpenerBase
    {
        public override void OpenMarket()
        {
            var packageName = Android.App.Application.Context.PackageName;

            try
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // Reached only when no installed activity can handle the market: URI.
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + packageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override Task OpenUris(IEnumerable<string> paths, int index = 0)
        {
            // Returns an already completed task; paths and index are not used.
            return Task.FromResult(true);
        }
    }
}
