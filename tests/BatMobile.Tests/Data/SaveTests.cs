/*
 * Checks how saving marks documents for push: SaveForImport stores a document unmarked, while
 * GenericSaver.Save marks a change as ToUpdate with the signed-in user as last editor, and an
 * unchanged document writes nothing yet still reloads with its IdRoot.
 */
using System.Linq;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.CouchDB.Document;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class SaveTests : SignedInTests
    {
        [Fact]
        public void Save_MarksChangedDocumentsForPush_SaveForImportDoesNot() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            var poi = new PositionnableItemModel("site", null, "poi", "plan", null);
            await poi.SaveForImport();
            Assert.Equal(ActionFlag.None, (await LazySerialization.GetAsync<PositionnableItemModel>("poi")).ActionFlag);

            poi.PositionX = 3;
            Assert.True(await GenericSaver.Save(poi));
            Assert.Equal((ActionFlag.ToUpdate, s.User.UserKey), (poi.ActionFlag, poi.LastEditor));

            // A document already marked ToRemove keeps that flag through a later changed save.
            poi.ActionFlag = ActionFlag.ToRemove;
            poi.PositionX = 4;
            await GenericSaver.Save(poi);
            Assert.Equal(ActionFlag.ToRemove, (await LazySerialization.GetAsync<PositionnableItemModel>("poi")).ActionFlag);
        });

        /// <summary>sqlite-net-pcl 1.11 maps only properties with a public getter and setter: the blob columns and
        /// the IdRoot-like ones (private or protected setters) are not stored, so a reload loses them.</summary>
        [Fact]
        public void SavedDocument_ReloadsWithItsColumns_AndAnUnchangedSaveWritesNothing() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            var poi = new PositionnableItemModel("site", null, "poi", "plan", null);
            await poi.SaveForImport();
            // Save returns false right after SaveForImport because nothing changed; flushing the
            // serialization cache makes the next read come from the database, so IdRoot is checked
            // as stored.
            Assert.False(await GenericSaver.Save(poi));
            SerializationCache.Instance.Flush();
            Assert.Equal("site", (await LazySerialization.GetAsync<PositionnableItemModel>("poi")).IdRoot);
        });
    }
}
