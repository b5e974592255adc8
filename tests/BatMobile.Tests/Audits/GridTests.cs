using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Host.Platform;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Modules;
using BatMobile.Modules.Tiles;
using BatMobile.Referentiel.GrillesCotation;
using BatMobile.Referentiel.GrillesCotation.Pieces;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using Xunit;

namespace BatMobile.Tests.Audits
{
    public class GridTests : SignedInTests
    {
        /// <summary>A signed-in site with a unit "Lot A" and the site's grid of <paramref name="rooms"/>, as a sync leaves them.</summary>
        static async Task<(Site.SiteData, BienModel, Piece[])> StoreGridAsync(Func<GrilleCotation, Piece[]> rooms)
        {
            var d = await Site.SiteData.CreateAsync();
            var bien = await d.AddPartAsync<BienModel>(d.Root, "Lot A");
            var grille = new GrilleCotation(IdFactory.CreateId(typeof(GrilleCotation))) { Nom = "Finishes" };
            var pieces = rooms(grille);
            await grille.SaveForImport();
            foreach (var room in pieces)
                await room.SaveForImport();
            var settings = await d.Site.GetGrilleCotationSettingsAsync();
            settings.AddGrille(grille);
            await settings.SaveForImport();
            return (d, bien, pieces);
        }

        /// <summary>A room of the grid; each sub-room is its weight followed by its points' weights.</summary>
        static Piece Room(GrilleCotation grille, double weight, params double[][] sousPieces)
        {
            var piece = new Piece(grille.Id, IdFactory.CreateId(typeof(Piece))) { Nom = "Room " + weight, Ponderation = weight };
            foreach (var weights in sousPieces)
            {
                var sousPiece = piece.AddSousPiece();
                sousPiece.Ponderation = weights[0];
                foreach (var w in weights.Skip(1))
                {
                    var point = sousPiece.AddPointControle();
                    (point.Ponderation, point.Nom) = (w, "P" + sousPiece.PointsControle.Count());
                }
            }
            return piece;
        }

        /// <summary>A finger's tap on the first line showing <paramref name="text"/> after the row of the point named <paramref name="point"/>.</summary>
        static void TapInRow(string point, string text) =>
            HostScreen.Tap(HostScreen.Lines().SkipWhile(l => l.Kind != "row" || l.Text?.StartsWith(point + " |") != true).Skip(1).First(l => l.Text == text).Number);

        /// <summary>GDC tile → section → unit tile: all points set conform, one then not conform, one N/A (the grid's header shows 50 %); saved; back home the GDC tile shows 50 %.</summary>
        [Fact]
        public void ChecklistIsSavedAndTheTileShowsItsCompletion() => AppTestHost.Run(async () =>
        {
            var (d, bien, rooms) = await StoreGridAsync(g => new[] { Room(g, 1, new double[] { 1, 1, 1, 1 }) });
            var room = rooms[0];
            await SiteData.TapShownAsync("Site A");
            await SiteData.TapShownAsync(Wording.Business.grillesCotation);
            await SiteData.TapShownAsync("Lot A");
            await AppTestHost.Until(() => Site.SiteData.CurrentPage is GrilleMultiPage);
            var vm = (BienViewModel)((GrilleMultiPage)Site.SiteData.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !vm.IsLoading && vm.SelectedGrilleChantier?.GetAllPointControle().Count() == 3 && HostScreen.Lines().Any(l => l.Text?.StartsWith("P3 |") == true));

            // The header's tick sets all points conform; the second point's cross, the third's N/A; saved by the button.
            SiteData.Tap("<f058>", "tap");
            TapInRow("P2", "<f057>");
            TapInRow("P3", "<f056>");
            // The grid's header (its name, then its completion) follows the ratings.
            await AppTestHost.Until(() => HostScreen.Lines().SkipWhile(l => l.Text != "Finishes").ElementAtOrDefault(1)?.Text == $"- {50.0:0.0}%");
            SiteData.Tap(Wording.Skeleton.saveAction, "button");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is NotificationPopup);
            HostScreen.Back();
            await AppTestHost.Until(() => HostScreen.CurrentPage() is GrilleMultiPage && !vm.IsLoading);
            // Read back from the database: the page's own grid may meanwhile hold an unsaved room that a completion computed
            // in the background added while the save promoted the real one (a race of the app, seen at test speed).
            SerializationCache.Instance.Flush();

            var saved = Assert.Single(await GrillesAccessor.GetGrillesChantierByBienAsync(bien.Id));
            Assert.Equal(room.IdRoot, saved.IdGrille);
            var savedPoints = await Assert.Single(await saved.GetAllPiecesChantierAsync()).GetAllPointsControleChantierAsync();
            Assert.Equal(new ConformeValue?[] { ConformeValue.Conforme, ConformeValue.NonConforme, ConformeValue.SansObjet },
                room.PointsControle.Select(p => savedPoints.Single(s => s.PointControleId == p.Id).Conforme));
            // Back to the site's home: the tile's completion is computed again (the N/A point is left out).
            foreach (var page in new[] { typeof(SectionPage), typeof(MultiModulesPage) })
            {
                HostScreen.Back();
                await AppTestHost.Until(() => HostScreen.CurrentPage().GetType() == page);
            }
            await AppTestHost.Until(() => HostScreen.Lines().Any(l => l.Kind == "row" && l.Text == $"{Wording.Business.grillesCotation} | {50.0:0.0}%"));
        });

        /// <summary>Rule: completion weighs points, sub-rooms and rooms; a sub-room or room whose points are all N/A is left out.</summary>
        [Fact]
        public void CompletionIsWeightedAndLeavesOutWhatIsNotApplicable() => AppTestHost.Run(async () =>
        {
            var (d, bien, rooms) = await StoreGridAsync(g => new[] { Room(g, 1, new double[] { 1, 1 }), Room(g, 3, new double[] { 2, 1, 3 }, new double[] { 1, 1 }) });
            var vm = new BienViewModel(d.Site, bien, ApplicationModule.GDC.GetDefectModuleAccessService(new ModuleContext()));
            await vm.InitAsync();
            var values = rooms.SelectMany(r => r.PointsControle).Select(p => p.Id)
                .Zip(new ConformeValue?[] { ConformeValue.SansObjet, ConformeValue.Conforme, ConformeValue.NonConforme, ConformeValue.SansObjet })
                .ToDictionary(p => p.First, p => p.Second);
            foreach (var ptc in vm.SelectedGrilleChantier.GetAllPointControle())
                ptc.SetConformite(values[ptc.PointControleChantier.PointControleId]);
            await vm.SaveChecklistCommand.ExecuteAsync();
            SerializationCache.Instance.Flush();

            // Sub-room 1: (1 x 1 + 3 x 0) / 4; sub-room 2 and the first room count for nothing.
            Assert.Equal(0.25, await (await bien.Id.GetAsync<BienModel>()).ComputeCompletionBienAsync());
        });
    }
}
