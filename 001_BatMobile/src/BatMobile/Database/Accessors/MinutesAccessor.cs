/*
 * Reads and creates the stored records of site minutes: the minutes themselves, their pictures,
 * infos, section records, per-subsection change records, preferences, customization and archived
 * data. Queries by a parent id first select Id values with SQL and then load the objects in bulk
 * through LazySerialization. Records tied to one subsection are fetched or created under a
 * composed id through GetOrCreateAsync, and the ...ForMinuteAsync queries later collect every such
 * record of a minute through its MinuteId column. The class keeps no state; all storage goes
 * through UserSpaceDatabaseManager.Instance and LazySerialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

namespace BatMobile.Database.Accessors
{
    public static class MinutesAccessor
    {
        /// <summary>
        /// Selects the minutes whose IdRoot is the site id. Doubling the single quotes keeps the id
        /// inside the SQL literal.
        /// </summary>
        public async static Task<IEnumerable<SiteMinute>> GetMinutesBySiteAsync(string siteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM SiteMinute WHERE IdRoot = '{siteId?.Replace("'", "''")}'").NoSync();
            return await LazySerialization.GetBulkAsync<SiteMinute>(ids).NoSync();
        }

        public async static Task<IEnumerable<MinuteElementPicture>> GetPicturesByMinuteAsync(string minuteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM MinuteElementPicture WHERE SiteMinuteId = '{minuteId?.Replace("'", "''")}'").NoSync();
            return await LazySerialization.GetBulkAsync<MinuteElementPicture>(ids).NoSync();
        }

        /// <summary>
        /// Only the first matching Id is used. If no row matches, the method returns null without
        /// calling LazySerialization.
        /// </summary>
        public async static Task<SiteMinuteInfos> GetMinutesInfosAsync(string minuteId)
        {
            var id = (await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM SiteMinuteInfos WHERE SiteMinuteId = '{minuteId?.Replace("'", "''")}'").NoSync()).FirstOrDefault();

            if (id != null)
            {
                return await LazySerialization.GetAsync<SiteMinuteInfos>(id).NoSync();
            }

            return null;
        }

        public async static Task<IEnumerable<MinuteSectionDto>> GetMinuteSectionDtosByMinuteAsync(string minuteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM MinuteSectionDto WHERE SiteMinuteId = '{minuteId?.Replace("'", "''")}'").NoSync();
            return await LazySerialization.GetBulkAsync<MinuteSectionDto>(ids).NoSync();
        }

        /// <summary>
        /// The id comes from sectionId alone through BuildIdForSection. The array gives sectionId,
        /// minuteId, name and isVisible, in that order, for construction.
        /// </summary>
        public async static Task<MinuteSectionDto> GetOrCreateMinuteSectionDtoForSectionAsync(string minuteId, string sectionId, string name, bool isVisible)
        {
            return await LazySerialization.GetOrCreateAsync<MinuteSectionDto>(MinuteSectionDto.BuildIdForSection(sectionId), new object[] { sectionId, minuteId, name, isVisible });
        }

        /// <summary>
        /// The id is Prefix followed by minuteId and subSectionId with no separator, so minute m1
        /// and subsection s2 give Prefix + "m1s2". The arguments are passed in the order rootId,
        /// minuteId, sectionId, subSectionId.
        /// </summary>
        public async static Task<AssignationMetadataChangesDto> GetOrCreateAssignationsChangesForSubSectionAsync(string rootId, string minuteId, string sectionId, string subSectionId)
        {
            return await LazySerialization.GetOrCreateAsync<AssignationMetadataChangesDto>($"{AssignationMetadataChangesDto.Prefix}{minuteId}{subSectionId}",
                new object[] { rootId, minuteId, sectionId, subSectionId });
        }

        /// <summary>
        /// Collects, through the MinuteId column, the records that the method above creates for
        /// each subsection of one minute.
        /// </summary>
        public async static Task<IEnumerable<AssignationMetadataChangesDto>> GetAssignationsChangesForMinuteAsync(string minuteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM AssignationMetadataChangesDto WHERE MinuteId = '{minuteId?.Replace("'", "''")}'").NoSync();

            return await LazySerialization.GetBulkAsync<AssignationMetadataChangesDto>(ids).NoSync();
        }

        /// <summary>
        /// The id scheme is the same as for the assignation changes, with this type's own Prefix,
        /// so the two kinds of record never share an id.
        /// </summary>
        public async static Task<SubSectionElementsChangesDto> GetOrCreateSubSectionElementsChangesForSubSectionAsync(string rootId, string minuteId, string sectionId, string subSectionId)
        {
            return await LazySerialization.GetOrCreateAsync<SubSectionElementsChangesDto>($"{SubSectionElementsChangesDto.Prefix}{minuteId}{subSectionId}",
                new object[] { rootId, minuteId, sectionId, subSectionId });
        }

        public async static Task<IEnumerable<SubSectionElementsChangesDto>> GetSubSectionElementsChangesForMinuteAsync(string minuteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM SubSectionElementsChangesDto WHERE MinuteId = '{minuteId?.Replace("'", "''")}'").NoSync();

            return await LazySerialization.GetBulkAsync<SubSectionElementsChangesDto>(ids).NoSync();
        }

        /// <summary>
        /// This follows the same Prefix + minuteId + subSectionId id scheme and the same argument
        /// order as the two methods above.
        /// </summary>
        public async static Task<SubSectionStructureChangesDto> GetOrCreateSubSectionStructureChangesForSubSectionAsync(string rootId, string minuteId, string sectionId, string subSectionId)
        {
            return await LazySerialization.GetOrCreateAsync<SubSectionStructureChangesDto>($"{SubSectionStructureChangesDto.Prefix}{minuteId}{subSectionId}",
                new object[] { rootId, minuteId, sectionId, subSectionId });
        }

        public async static Task<IEnumerable<SubSectionStructureChangesDto>> GetSubSectionStructureChangesForMinuteAsync(string minuteId)
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM SubSectionStructureChangesDto WHERE MinuteId = '{minuteId?.Replace("'", "''")}'").NoSync();

            return await LazySerialization.GetBulkAsync<SubSectionStructureChangesDto>(ids).NoSync();
        }
        /// <summary>
        /// Deletes every stored TempMinuteElementPicture row, whatever minute it belongs to.
        /// </summary>
        public async static Task ClearTempMinuteElementPicturesAsync()
        {
            await UserSpaceDatabaseManager.Instance.DeleteAllAsync<TempMinuteElementPicture>().NoSync();
        }

        /// <summary>
        /// A single preferences record exists under the fixed UniqueId. It is created on the first
        /// call and loaded on later calls.
        /// </summary>
        public async static Task<SiteMinutePreferences> GetOrCreateMinutePreferencesAsync()
        {
            return await LazySerialization.GetOrCreateAsync<SiteMinutePreferences>(SiteMinutePreferences.UniqueId).NoSync();
        }

        /// <summary>
        /// This only reads and never creates. The id is Prefix + minuteId.
        /// </summary>
        public async static Task<MinuteCustomization> GetMinuteCustomizationAsync(string minuteId)
        {
            return await LazySerialization.GetAsync<MinuteCustomization>(MinuteCustomization.Prefix + minuteId).NoSync();
        }

        /// <summary>
        /// The table name is taken from typeof(T).Name, so T's class name must match its table, and
        /// that table needs an IdRoot column.
        /// </summary>
        public async static Task<IEnumerable<T>> GetArchivedMinuteDataBySiteAsync<T>(string siteId) where T : class, IArchivedMinuteData, ISavable, new()
        {
            var ids = await UserSpaceDatabaseManager.Instance.Query<string>($"SELECT Id FROM {typeof(T).Name} WHERE IdRoot = '{siteId?.Replace("'", "''")}'").NoSync();
            return await LazySerialization.GetBulkAsync<T>(ids);
        }
    }
}
