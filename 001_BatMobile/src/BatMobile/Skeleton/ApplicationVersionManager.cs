using BatMobile.Database.Accessors;
using BatMobile.Database.Accessors.Download;
using BatMobile.Services;
using BatMobile.Site.Reserve;
using BatMobile.SkeletonImpl.Entities;
using BatMobile.SkeletonImpl.Reserve;
using BatMobile.Utils;
using ICSharpCode.SharpZipLib.Checksum;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.AppConfig;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton.Exceptions;
using BatMobile.Skeleton.ListGroupings;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Exceptions;
using BatMobile.Skeleton.Synchronization.Http;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.GrillesCotation.Models;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.SiteManagement;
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
                switch (await VersionController.SynchronizationVersionController.CanISynchronize(AppInfo.Version))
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

                throw new VersionException(exceptionMessage);
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
