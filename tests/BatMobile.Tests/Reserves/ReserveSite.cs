using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BatMobile.FormTemplates;
using SolbeRia.Forms.Core.Fields.Custom;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Tests.Reserves
{
    /// <summary>
    /// A signed-in user of a space with its own database (as the sign-in opens it), and a site whose root zone holds one plan.
    /// </summary>
    public class ReserveSite
    {
        public UserDto User;
        public SiteModel Site;
        public PlanModel Plan;
        public OprReserveAccessService Service;

        public static async Task<ReserveSite> CreateAsync(ApplicationStatus status = ApplicationStatus.Administrator)
        {
            var s = new ReserveSite();
            string id = Guid.NewGuid().ToString("N");
            s.User = Newtonsoft.Json.JsonConvert.DeserializeObject<UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','firstName':'Jean','lastName':'Test','enabled':true,'typeBySpace':{{'space':{(int)status}}}}}");
            await AppTestHost.SignInAsync(s.User, new SpaceDto { SourceId = "space", Organization = new OrganizationDto { Id = "org" } }, async () =>
            {
                s.Site = new SiteModel("site" + id);
                ZoneModel root = await s.Site.GetRootZoneAsync();
                s.Plan = new PlanModel(s.Site.Id, "plan" + id) { Label = "P1", Predecessor = root, PlanScales = new PlanScales() };
                await s.Site.SaveForImport();
                await root.SaveForImport();
                await s.Plan.SaveForImport();
                // The space's reserve form, as the reference data sync brings it.
                var form = new ReserveFormTemplate { Id = "ReserveFormTemplate_Reserve" };
                typeof(ReserveFormTemplate).GetProperty("Fields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form,
                    new[] { "IntituleFieldId", "ObservationFieldId", "PriorityFieldId" }.Select(f => new CustomField { Id = f, IsEnabled = true }).ToArray());
                await form.SaveForImport();
            });
            AppTestHost.Alerts.Clear();
            s.Service = new OprReserveAccessService(new ModuleContext());
            return s;
        }

        /// <summary>A reserve on the plan, saved with its first history as AddQuickCreation saves it.</summary>
        public async Task<ReserveOprModel> AddReserveAsync(string title, Point? position)
        {
            var reserve = await Service.CreateTypedReserveAsync(Site, Plan.Id);
            reserve.Intitule = title;
            await reserve.SetPositionAsync(position);
            reserve.AddFirstHistoElements();
            await reserve.Save();
            return reserve;
        }

        /// <summary>The questions asked since the last <see cref="Answer"/>.</summary>
        public static IEnumerable<string> Asked => AppTestHost.Alerts.Select(a => a.Message);

        public static void Answer(bool reply, string choice = null)
        {
            AppTestHost.AlertAnswer = reply;
            AppTestHost.ActionSheetChoice = choice;
            AppTestHost.Alerts.Clear();
        }

        /// <summary>What the database holds (not the loaded copy).</summary>
        public static Task<T> StoredAsync<T>(string id) where T : class, ISavable, new()
        {
            SerializationCache.Instance.RemoveObject(id);
            return LazySerialization.GetAsync<T>(id);
        }
    }
}
