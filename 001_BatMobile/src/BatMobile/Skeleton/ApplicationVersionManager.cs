/*
 * Asks the synchronization version controller whether this app version may synchronize, and turns
 * a refusal into an Exception that is returned, not thrown. A null result means synchronization
 * can go ahead.
 */
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.Site.Reserve;
using BatMobile.Utils;
using ICSharpCode.SharpZipLib.Checksum;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Exceptions;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Copy;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BatMobile.Skeleton
{
    public class ApplicationVersionManager
    {
        public async Task<Exception> CheckServerVersion()
        {
            try
            {
                string exceptionMessage = null;
                // The controller's result is an integer code: -1 means the app is too old, 1 too
                // recent and 2 malformed, and any other value means synchronization is allowed.
                switch (await Synchronization.VersionController.SynchronizationVersionController.CanISynchronize(AppInfo.Version))
                {
                    case -1:
                        exceptionMessage = Wording.Skeleton.syncVersionTooOld;
                        break;

                    case 1:
                        exceptionMessage = Wording.Skeleton.syncVersionTooRecent;
                        break;

                    case 2:
                        exceptionMessage = Wording.Skeleton.syncVersionMalformed;
                        break;

                    default:
                        //setup okay
                        return null;
                }

                // Thrown only to be caught just below, so that refusals and errors from the
                // controller call all come back as the return value.
                throw new Exception(exceptionMessage);
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
