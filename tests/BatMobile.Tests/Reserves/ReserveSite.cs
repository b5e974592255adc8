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
using BatMobile.Host.Platform;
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
using BatMobile.Modules;
using ApplicationModuleTileViewModel = BatMobile.Modules.Tiles.ApplicationModuleTileViewModel;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Model;
using SolbeRia.XForms.SDK.Utils;
using UglyToad.PdfPig.Writer;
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

        /// <param name="spaceForm">false: the space has no reserve form yet, the app's default form is used</param>
        /// <param name="formFields">the ids of the space form's fields (by default its title, observations and priority)</param>
        public static async Task<ReserveSite> CreateAsync(ApplicationStatus status = ApplicationStatus.Administrator, bool spaceForm = true, string[] formFields = null)
        {
            var s = new ReserveSite();
            string id = Guid.NewGuid().ToString("N");
            s.User = Newtonsoft.Json.JsonConvert.DeserializeObject<UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','firstName':'Jean','lastName':'Test','enabled':true,'typeBySpace':{{'space':{(int)status}}}}}");
            await AppTestHost.SignInAsync(s.User, new SpaceDto { SourceId = "space", Organization = new OrganizationDto { Id = "org" } }, async () =>
            {
                s.Site = new SiteModel("site" + id);
                ZoneModel root = await s.Site.GetRootZoneAsync();
                s.Plan = new PlanModel(s.Site.Id, IdFactory.CreateId(typeof(PlanModel))) { Label = "P1", Predecessor = root, PlanScales = new PlanScales() };
                await s.Site.SaveForImport();
                await root.SaveForImport();
                await s.Plan.SaveForImport();
                // The space's reserve form, as the reference data sync brings it.
                var form = new ReserveFormTemplate { Id = "ReserveFormTemplate_Reserve" };
                typeof(ReserveFormTemplate).GetProperty("Fields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form,
                    (formFields ?? new[] { "IntituleFieldId", "ObservationFieldId", "PriorityFieldId" }).Select(f => new CustomField { Id = f, IsEnabled = true }).ToArray());
                if (spaceForm)
                    await form.SaveForImport();
            });
            // The plan's PDF (one 200 x 300 page, shown whole in the laid-out view) as the sync leaves it.
            var pdf = new PdfDocumentBuilder();
            pdf.AddPage(200, 300);
            s.Plan.ReservesPlan = new ReservesPlan(s.Site.Id, s.Plan.Id);
            s.Plan.ReservesPlan.Photo = await PieceJointe.Create(new MemoryStream(pdf.Build()), "plan.pdf", s.Plan.GetAttachmentKey("plan.pdf"));
            await s.Plan.SaveForImport();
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

        public static Page CurrentPage => BatMobile.AppViewModel.Instance.Nav.CurrentPage;

        /// <summary>The reserve form that the app shows (a row's chevron, a pin, the wizard's pencil), once it has loaded.</summary>
        public static async Task<BatMobile.Site.Reserve.ReserveFormViewModel> ShownFormAsync()
        {
            await AppTestHost.Until(() => CurrentPage is BatMobile.Site.Reserve.ReserveFormPage);
            var form = (BatMobile.Site.Reserve.ReserveFormViewModel)((BatMobile.Site.Reserve.ReserveFormPage)CurrentPage).ViewModel;
            await AppTestHost.Until(() => !form.IsLoading);
            return form;
        }

        /// <summary>The plan page, opened as the user does: site tile, reserves module tile, then the plan's tile.</summary>
        public async Task<PlanPage> OpenPlanAsync()
        {
            var section = await OpenSectionAsync();
            await AppTestHost.Until(() => section.ElementsVisualizationManager.Elements.Any());
            await section.ElementsVisualizationManager.Elements.OfType<PlanTileVM>().Single(t => t.Title == Plan.Label).OpenCommand.ExecuteAsync();
            var page = (PlanPage)CurrentPage;
            var vm = (PlanViewModel)page.ViewModel;
            await AppTestHost.Until(() => vm.IsPdfLoaded && !vm.IsLoading);
            return page;
        }

        /// <summary>The reserve list, opened from the section page's toolbar.</summary>
        public async Task<ReservesListViewModel> OpenListAsync(ApplicationModule module = ApplicationModule.OPR)
        {
            await OpenSectionAsync(module);
            return (ReservesListViewModel)await ShownListAsync(Wording.Business.goToList);
        }

        /// <summary>The list of all sites' reserves, opened from the sites page's toolbar.</summary>
        public static Task<ReservesListViewModelBase> OpenAllSitesListAsync() => ShownListAsync(Wording.Business.reserveList);

        private static async Task<ReservesListViewModelBase> ShownListAsync(string toolbarItem)
        {
            Tap(toolbarItem, "tool");
            await AppTestHost.Until(() => CurrentPage is ReservesListPage);
            // The platform lays the shown page out (a tablet's width: the list shows its large template).
            CurrentPage.Layout(new Rectangle(0, 0, 1280, 800));
            var list = (ReservesListViewModelBase)((ReservesListPage)CurrentPage).ViewModel;
            await AppTestHost.Until(() => !list.IsLoading);
            return list;
        }

        private async Task<ReservesSectionViewModel> OpenSectionAsync(ApplicationModule module = ApplicationModule.OPR)
        {
            await new SiteTileViewModel(Site).OpenSiteAsync();
            if (CurrentPage is MultiModulesPage home)
            {
                var modules = (MultiModulesViewModel)home.ViewModel;
                await AppTestHost.Until(() => !modules.IsLoading);
                await ((ApplicationModuleTileViewModel)modules.Modules.Single(m => m.Model.Module == module)).OpenCommand.ExecuteAsync();
            }
            var section = (ReservesSectionViewModel)((SectionPage)CurrentPage).ViewModel;
            await AppTestHost.Until(() => !section.IsLoading);
            return section;
        }

        /// <summary>
        /// The views of type <typeparamref name="T"/> under <paramref name="root"/>, the current page by default: the views
        /// that the platform's renderers drive (the PDF view, the pins, the drop targets), which the screen lists none of.
        /// </summary>
        public static IEnumerable<T> Views<T>(Element root = null) => Descendants(root ?? CurrentPage).OfType<T>();

        private static IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>A tap on the screen's first line of <paramref name="kind"/> that shows <paramref name="text"/>.</summary>
        public static void Tap(string text, string kind = null) => HostScreen.Tap(HostScreen.Find(text, kind));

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
