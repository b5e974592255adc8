using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host;
using BatMobile.Licenses;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Tests.Site
{
    /// <summary>
    /// A user signed in on a space with its own database (as the sign-in opens it), on the sites page, with a site and its
    /// root zone stored as a sync leaves them. The alerts the app shows are kept and answered "yes".
    /// </summary>
    public class SiteData
    {
        public static List<string> Alerts => AppTestHost.Alerts.Select(a => a.Message).ToList();

        public UserDto User;
        public SiteModel Site;
        public ZoneModel Root;

        public static Page CurrentPage => AppViewModel.Instance.Nav.CurrentPage;


        /// <param name="licencesJson">the organisation's licences as the licences service sends them (SITE: the site's id), or null (legacy)</param>
        public static async Task<SiteData> CreateAsync(ApplicationStatus status = ApplicationStatus.Administrator, string licencesJson = null)
        {
            var d = new SiteData();
            string id = Guid.NewGuid().ToString("N");
            d.User = JsonConvert.DeserializeObject<UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','enabled':true,'typeBySpace':{{'space':{(int)status}}}}}");
            var space = new SpaceDto { SourceId = "space", Organization = new OrganizationDto { Id = "org" } };
            await AppTestHost.SignInAsync(d.User, space, async () =>
            {
                if (licencesJson != null)
                {
                    await GenericSaver.SaveOrUpdateBulkForImport(JsonConvert.DeserializeObject<List<OrganizationLicencesDto>>(licencesJson.Replace("SITE", "site" + id)));
                }
                d.Site = new SiteModel("site" + id);
                d.Site.SiteInfos.Name = "Site A";
                d.Root = await d.Site.GetRootZoneAsync();
                await d.Site.SaveForImport();
                await d.Site.SiteInfos.SaveForImport();
                await d.Root.SaveForImport();
            });
            AppTestHost.Alerts.Clear();
            return d;
        }

        /// <summary>Stores a part of the site's breakdown under <paramref name="parent"/>, as a sync leaves it.</summary>
        public async Task<T> AddPartAsync<T>(SectionBaseModel parent, string label) where T : PartBaseModel
        {
            var part = (T)Activator.CreateInstance(typeof(T), Site.Id, IdFactory.CreateId(typeof(T)));
            part.Label = label;
            part.Predecessor = parent;
            if (part is PlanModel plan)
            {
                // A plan from the server comes with its reserves plan (the picture and scale).
                plan.ReservesPlan = new ReservesPlan(Site.Id, plan.Id);
                plan.PlanScales = new PlanScales();
            }
            await part.SaveForImport();
            return part;
        }
    }
}
