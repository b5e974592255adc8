/*
 * Holds an Android context from the engine setup call until the license call uses it once to
 * initialize the global engine.
 */
using Android.Content;
using SelmeRia.Droid;
using System;

namespace SelmeRia
{
    public static class Lormevik
    {


        /// <summary>
        /// Set by InitalizeEngine and cleared after one license initialization, so each
        /// InitializeLicense call needs a fresh engine call first.
        /// </summary>
        private static Context licenseCtx = null;
        public static void InitializeLicense(int licenseType, string company, string email, string licenseKey)
        {
            if (licenseCtx == null)
            {
                throw new InvalidOperationException("Engine not initialized. Call InitializeEngine from within the Android project.");
            }
            Global.Init(new ContextWrapper(licenseCtx), licenseType, company, email, licenseKey);
            licenseCtx = null;
        }

        public static void InitalizeEngine(Context ctx)
        {
            licenseCtx = ctx;
        }
    }
}
