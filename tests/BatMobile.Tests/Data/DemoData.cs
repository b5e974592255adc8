using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Demo;
using BatMobile.FormTemplates;
using BatMobile.FormTemplates.Audit;
using BatMobile.Modules;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Sites.Favorite;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Structure.Models;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using SkiaSharp;
using SolbeRia.Forms.Core.Fields.Custom;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Data
{
    /// <summary>
    /// Makes host/Assets/demo_db.zip, the demo's data, with the app's own classes as a sync stores them (SaveForImport), the
    /// way the tests build their sites: the demo user signed in on the demo space (as the tests sign in), then its database
    /// and the plan's PDF in the resource cache zipped under the app data folder. Not run by CI:
    /// <c>MAKE_DEMO_DB=1 dotnet test tests/BatMobile.Tests/BatMobile.Tests.csproj --filter FullyQualifiedName=BatMobile.Tests.Data.DemoData.Make</c>.
    /// </summary>
    public class DemoData : SignedInTests
    {
        public sealed class MakeFactAttribute : FactAttribute
        {
            public MakeFactAttribute()
            {
                if (Environment.GetEnvironmentVariable("MAKE_DEMO_DB") == null)
                    Skip = "makes host/Assets/demo_db.zip (MAKE_DEMO_DB=1)";
            }
        }

        static async Task<T> PartAsync<T>(SiteModel site, SectionBaseModel parent, string label) where T : PartBaseModel
        {
            var part = (T)Activator.CreateInstance(typeof(T), site.Id, IdFactory.CreateId(typeof(T)));
            part.Label = label;
            part.Predecessor = parent;
            await part.SaveForImport();
            return part;
        }

        [MakeFact]
        public void Make() => AppTestHost.Run(async () =>
        {
            var user = JsonConvert.DeserializeObject<UserDto>($"{{'id':'{Session.DEMO_USERID}','username':'{Session.DEMO_USERID}','userKey':'{Session.DEMO_USERID}',"
                + $"'firstName':'Demo','lastName':'User','enabled':true,'typeBySpace':{{'{Session.DEMO_SPACE}':{(int)ApplicationStatus.Administrator}}}}}");
            SiteModel site = null;
            PlanModel plan = null;
            string formId = null;
            LotChantierModel lot = null;
            EntrepriseModel company = null;
            await AppTestHost.SignInAsync(user, new SpaceDto { SourceId = Session.DEMO_SPACE }, async () =>
            {
                // The space's reference data: its modules as the reference data sync brings them (all enabled), no licence record.
                await new ApplicationModules(ApplicationModules.ApplicationModulesId).SaveForImport();
                var form = new ReserveFormTemplate { Id = "ReserveFormTemplate_Reserve" };
                typeof(ReserveFormTemplate).GetProperty("Fields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form,
                    new[] { "IntituleFieldId", "ObservationFieldId", "LotFieldId", "EntrepriseFieldId", "EtapeFieldId", "PriorityFieldId" }
                        .Select(f => new CustomField { Id = f, IsEnabled = true }).ToArray());
                await form.SaveForImport();
                company = new EntrepriseModel(null, IdFactory.CreateId(typeof(EntrepriseModel))) { Nom = "Martin Masonry", Telephone = "0102030405", Email = "contact@martin-masonry.example" };
                await company.SaveForImport();

                // One group holding two sites, the first a favourite of the user, both synchronized.
                var group = new SiteGroup(SiteGroup.Prefix + "_demo") { Name = "Demo projects" };
                await group.SaveForImport();
                site = new SiteModel(SiteModel.Prefix + "_demo_a");
                var other = new SiteModel(SiteModel.Prefix + "_demo_b");
                var structure = await SiteGroupsAccessor.GetOrCreateSitesStructureAsync();
                structure.Structure["Root"] = new System.Collections.Generic.List<string> { group.Id };
                structure.Structure[group.Id] = new System.Collections.Generic.List<string> { site.Id, other.Id };
                await structure.SaveForImport();
                var states = await SerializedSiteStates.GetInstanceAsync();
                foreach (var (s, name) in new[] { (site, "Les Tilleuls residence"), (other, "School extension") })
                {
                    s.SiteInfos.Name = name;
                    await s.SaveForImport();
                    await s.SiteInfos.SaveForImport();
                    await (await s.GetRootZoneAsync()).SaveForImport();
                    states.SetState(s.Id, SynchronizationState.Synchronized);
                    // With the version of the app that synchronized it (its latest release), which the reserve form's reminder needs.
                    states.SetLastSynchroVersion(s.Id, "14.2.0");
                }
                await states.SaveForImport();
                await JsonConvert.DeserializeObject<FavoriteChantiers>($"{{'_id':'{FavoriteChantiers.Prefix}{user.UserKey}','Chantiers':['{site.Id}']}}").SaveForImport();

                // The site's trade, its company on that trade, and its stages.
                lot = new LotChantierModel(site.Id, IdFactory.CreateId(typeof(LotChantierModel))) { Num = "01", Nom = "Structural work" };
                await lot.SaveForImport();
                await new PrestataireModel(site.Id, IdFactory.CreateId(typeof(PrestataireModel))) { LotId = lot.Id, EntrepriseId = company.Id }.SaveForImport();
                await JsonConvert.DeserializeObject<EtapeGroupChantierModel>($"{{'_id':'{site.EtapesId}','IdRoot':'{site.Id}',"
                    + "'Etapes':[{'Num':'1','Nom':'Handover'},{'Num':'2','Nom':'Warranty'}]}").SaveForImport();

                // The breakdown: a building with two units and the plan of its ground floor, its scale as the server sends it
                // (plan points per metre; its long side, 842 points, is 21.05 m).
                var building = await PartAsync<ZoneModel>(site, await site.GetRootZoneAsync(), "Building A");
                await PartAsync<BienModel>(site, building, "Flat A01");
                await PartAsync<BienModel>(site, building, "Flat A02");
                plan = await PartAsync<PlanModel>(site, building, "Ground floor");
                plan.ReservesPlan = new ReservesPlan(site.Id, plan.Id) { PlanScale = 40, RealLenght = 21.05 };
                plan.PlanScales = new PlanScales();
                await plan.SaveForImport();

                // The site's rating grid, which its units are rated on: one room, its walls and two points.
                var grid = new GrilleCotation(IdFactory.CreateId(typeof(GrilleCotation))) { Nom = "Finishes" };
                var room = new Piece(grid.Id, IdFactory.CreateId(typeof(Piece))) { Nom = "Living room", Ponderation = 1 };
                var walls = room.AddSousPiece();
                (walls.Nom, walls.Ponderation) = ("Walls", 1);
                foreach (var point in new[] { "Paint", "Skirting" })
                {
                    var check = walls.AddPointControle();
                    (check.Nom, check.Ponderation) = (point, 1);
                }
                await grid.SaveForImport();
                await room.SaveForImport();
                var gridSettings = await site.GetGrilleCotationSettingsAsync();
                gridSettings.AddGrille(grid);
                await gridSettings.SaveForImport();

                // The audit module of the site and its one form.
                var module = new AuditModule(site.Id, AuditModule.GetDefaultAuditModuleId(site.Id)) { IsDefault = true };
                await module.SaveForImport();
                var cracks = new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate)))
                {
                    Name = "Cracks", Color = "#D32F2F", AuditFormTypes = new System.Collections.Generic.List<AuditFormType> { AuditFormType.Point, AuditFormType.Surface },
                    Fields = new[] { "IntituleFieldId", "ObservationFieldId" }.Select(f => new CustomField { Id = f, IsEnabled = true }).ToArray()
                };
                await cracks.SaveForImport();
                formId = cracks.Id;
                var composition = new AuditFormTemplateSettings(site.Id, IdFactory.CreateId(typeof(AuditFormTemplateSettings)));
                await composition.UpdateFormsAsync(module.Id, new[] { cracks.Id });
                await composition.SaveForImport();
            });

            // What needs the signed-in app's services: the plan's PDF (a blank page) in the resource cache; two reserves (one on
            // the plan, one off it, both of the trade and its company), an audit element on the plan and a minute with a note,
            // stored as a sync stores them.
            var pdf = new MemoryStream();
            using (var document = SKDocument.CreatePdf(pdf))
            {
                document.BeginPage(842, 595);
                document.EndPage();
                document.Close();
            }
            plan.ReservesPlan.Photo = await PieceJointe.Create(new MemoryStream(pdf.ToArray()), "ground_floor.pdf", plan.GetAttachmentKey("ground_floor.pdf"));
            await plan.SaveForImport();
            var reserves = new OprReserveAccessService(new ModuleContext());
            foreach (var (title, position) in new[] { ("Cracked tile in the hall", (Point?)new Point(0.3, 0.4)), ("Missing door handle", null) })
            {
                var reserve = await reserves.CreateTypedReserveAsync(site, plan.Id);
                reserve.Intitule = title;
                (reserve.LotId, reserve.EntrepriseId) = (lot.Id, company.Id);
                await reserve.SetPositionAsync(position);
                reserve.AddFirstHistoElements();
                await reserve.SaveForImport();
            }
            var auditModule = (await site.GetAuditModulesAsync()).Single();
            var audits = new AuditAccessService(auditModule, null, site.Id, (await AuditAccessor.GetCurrentAuditAsync(site.Id, auditModule.Id)).Id);
            var element = await audits.CreateElementAsync(AuditFormType.Point, plan.Id, formId);
            await element.SetPositionAsync(new Point(0.6, 0.5));
            await element.SaveForImport();
            var minute = await MinuteCreationHelper.CreateNewMinuteAsync(site.Id, "Weekly site meeting", null);
            var notes = await minute.GetGeneralNotesAsync();
            var progress = (MinuteSubSectionWithElements)notes.GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            var note = new MinuteElementNote(IdFactory.CreateId(typeof(MinuteElementNote)), 1, DateTime.UtcNow) { Content = "Pour the ground floor slab" };
            progress.Elements.Add(note);
            progress.Structure["Root"] = new System.Collections.Generic.List<string> { note.Id };
            await notes.SaveForImport();
            await minute.SaveForImport();

            await AppTestHost.SignOutAsync();
            // The demo folder and the plan's PDF in the resource cache, as DemoHelper unzips them into the app data folder.
            string appData = Path.GetDirectoryName(DemoHelper.GetDemoFolderPath());
            string zip = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../host/Assets/demo_db.zip"));
            File.Delete(zip);
            using var archive = ZipFile.Create(zip);
            archive.BeginUpdate();
            foreach (var file in Directory.GetFiles(DemoHelper.GetDemoFolderPath(), "*", SearchOption.AllDirectories)
                .Concat(Directory.GetFiles(PathFactoryBase.CacheDirectory, "*", SearchOption.AllDirectories)))
                archive.Add(file, Path.GetRelativePath(appData, file));
            archive.CommitUpdate();
        });
    }
}
