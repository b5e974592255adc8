/*
 * Receives link intents, forwards them to MainActivity and finishes at once; NoHistory keeps it
 * off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using BatMobile;
using System;

namespace BatMobile.Droid
{
    [Activity(NoHistory = true, Name = "syvolor.openurlactivity")]
    public class OpenUrlActivity
        : Activity
    {
        void InitNewIntentData(Intent newIntent, Android.Net.Uri data)
        {
            // Only when clicked link, Scheme is not empty.
            // Scheme: syvolor, SchemeSpecificPart: //url/private/page, Query: ?sellVid=XXX
            if (!string.IsNullOrEmpty(data.Scheme) && !string.IsNullOrEmpty(data.SchemeSpecificPart))
            {
                newIntent.PutExtra("resourceUrl", $"{data.Scheme}:{data.SchemeSpecificPart}");
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var newIntent = new Intent(this, typeof(MainActivity));
            // ClearTop brings an existing MainActivity to the top instead of stacking another one.
            newIntent.AddFlags(ActivityFlags.ClearTop);

            // Links without an authority start MainActivity with no URL.
            if (Intent.Data != null && !string.IsNullOrEmpty(Intent.Data.EncodedAuthority))
            {
                InitNewIntentData(newIntent, Intent.Data);
            }

            StartActivity(newIntent);

            Finish();
        }
    }
}
