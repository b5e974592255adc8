/*
 * Reads and deletes the records that belong to one site in the user-space database. Most reads run
 * in two steps: a SQL query selects the Id column of a table, filtered by IdRoot or ChantierId
 * equal to the site id, and LazySerialization then loads those ids as objects in bulk. The
 * id-gathering methods build on each other: GetSiteDataIds joins the synchronized and local id
 * lists, and GetFullSiteDataIds adds the site info ids and the site id itself. The delete methods
 * first evict the gathered ids from SerializationCache and only then run one DeleteWhereAsync per
 * table, because once the rows are gone the id queries find nothing to evict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.GrillesCotation.Navigation;
using System.Reflection;
using BatMobile.Site;
using System.Data;
using BatMobile.Site.Reserve.Copy;
using BatMobile.Site.Models;
using BatMobile.Site.Flags;
using BatMobile.Site.Assignation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Site.GrillesCotation;
using BatMobile.Site.GrillesCotation.Settings;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Utils;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.CompteRendu;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.GED.Folders;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.Decoupage;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Suggestions;
using BatMobile.Site.Infos;
using BatMobile.Site.Reserve;
using BatMobile.Site.Affectations;
using AffectationModel = BatMobile.Site.Affectations.AffectationModel;

namespace BatMobile.Database.Accessors
{
    /// <summary>
    /// Stateless static helper; every query and delete goes through the
    /// UserSpaceDatabaseManager.Instance singleton, and every object load goes through
    /// LazySerialization.
    /// </summary>
    public static class SitesAccessor
    {
        /// <summary>
        /// Scans the assembly that defines SiteTable and keeps each type that carries the SiteTable
        /// attribute directly, since inherit is false. The scan is repeated on every call, and
        /// DeleteSiteDataMany uses the result as its list of tables.
        /// </summary>
        private static IEnumerable<Type> GetSiteTableTypes() => typeof(SiteTable)
            .GetTypeInfo().Assembly
            .GetTypes()
            .Where(type => type.GetCustomAttributes(typeof(SiteTable), false).Any());

        /// <summary>
        /// Doubles each single quote so the value stays inside a SQL string literal; for example
        /// O'Neil becomes O''Neil. A null value comes back as null.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// The class name is used as the table name; for example ZoneModel and site "s1" give
        /// SELECT Id FROM ZoneModel WHERE IdRoot = 's1'.
        /// </summary>
        private static string BuildWhereIdRootQuery(Type type, string siteId) => $"SELECT Id FROM {type.Name} WHERE IdRoot = '{Escape(siteId)}'";

        /// <summary>
        /// Same shape as BuildWhereIdRootQuery, but it filters on ChantierId, which the local
        /// Numerotation and ChantierSuggestions tables use in place of IdRoot.
        /// </summary>
        private static string BuildWhereChantierIdQuery(Type type, string siteId) => $"SELECT Id FROM {type.Name} WHERE ChantierId = '{Escape(siteId)}'";

        /// <summary>
        /// Takes the ids of all SiteModel rows with no filter, then loads them in one bulk call, so
        /// the result holds every stored site whatever its state.
        /// </summary>
        public async static Task<IEnumerable<SiteModel>> GetSitesAsync()
        {
            IEnumerable<string> sitesIds = await UserSpaceDatabaseManager.Instance.Query("SELECT Id FROM SiteModel").NoSync();
            return await LazySerialization.GetBulkAsync<SiteModel>(sitesIds).NoSync();
        }

        /// <summary>
        /// Skips the query and loads exactly the given ids.
        /// </summary>
        public async static Task<IEnumerable<SiteModel>> GetSitesAsync(IEnumerable<string> ids)
            => await LazySerialization.GetBulkAsync<SiteModel>(ids).NoSync();

        /// <summary>
        /// Single-object load by id, with no database query in this class.
        /// </summary>
        public async static Task<SiteModel> GetSiteAsync(string id)
            => await LazySerialization.GetAsync<SiteModel>(id).NoSync();

        /// <summary>
        /// Writes the IdRoot query inline; it builds the same text that BuildWhereIdRootQuery
        /// produces for LotChantierModel.
        /// </summary>
        public async static Task<IEnumerable<LotChantierModel>> GetLotsByChantierAsync(string chantierId)
        {
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(LotChantierModel)} WHERE IdRoot = '{Escape(chantierId)}'").NoSync();
            return await LazySerialization.GetBulkAsync<LotChantierModel>(ids).NoSync();
        }

        public async static Task<IEnumerable<RoleChantierModel>> GetRolesByChantierAsync(string chantierId)
        {
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(RoleChantierModel), chantierId)).NoSync();
            return await LazySerialization.GetBulkAsync<RoleChantierModel>(ids).NoSync();
        }

        public async static Task<IEnumerable<MyBaseDoc>> GetGEDDocsByChantierAsync(string siteId)
        {
            IEnumerable<string> ids = await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(MyBaseDoc), siteId)).NoSync();
            return await LazySerialization.GetBulkAsync<MyBaseDoc>(ids).NoSync();
        }

        /// <summary>
        /// The site id is placed first, followed by the ids of its SiteInfosModel rows. These are
        /// the same rows that DeleteSiteMetaAsync removes from storage.
        /// </summary>
        public async static Task<IEnumerable<string>> GetSiteMetaIds(string siteId)
        {
            var ids = new List<string>() { siteId };
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(SiteInfosModel), siteId)).NoSync());
            return ids;
        }

        /// <summary>
        /// Synchronized ids come first and local ids follow. Duplicates are not removed.
        /// </summary>
        public async static Task<IEnumerable<string>> GetSiteDataIds(string siteId)
        {
            var ids = new List<string>();
            ids.AddRange(await GetSiteSynchronizedDataIds(siteId).NoSync());
            ids.AddRange(await GetSiteLocalDataIds(siteId).NoSync());
            return ids;
        }

        /// <summary>
        /// The column and table names are inserted into the SQL exactly as the caller passes them,
        /// and only siteId is escaped. The raw values of the chosen column come back as strings.
        /// </summary>
        public async static Task<IEnumerable<string>> GetSpecificSiteDataFromTypeAsync(string siteId, string type, string property)
        {
            string request = "SELECT " + property + " FROM " + type + " WHERE IdRoot = '" + Escape(siteId) + "'";
            return await UserSpaceDatabaseManager.Instance.Query(request).NoSync();
        }

        /// <summary>
        /// T's class name is the table and idRootProperty is the column compared to siteId. For
        /// example, a T named BienModel with "IdRoot" selects that site's BienModel ids before the
        /// bulk load.
        /// </summary>
        public async static Task<IEnumerable<T>> GetSiteDataFromRootTypeAsync<T>(string siteId, string idRootProperty) where T: class, ISavable, new()
        {
            string requestIds = "SELECT Id FROM " + typeof(T).Name + " WHERE " + idRootProperty + " = '" + Escape(siteId) + "'";
            IEnumerable<string> dataIds = await UserSpaceDatabaseManager.Instance.Query(requestIds).NoSync();
            return await LazySerialization.GetBulkAsync<T>(dataIds);
        }

        /// <summary>
        /// Holds the same ids as GetSiteDataIds plus GetSiteMetaIds, but in a different order: data
        /// ids, then info ids, then the site id last.
        /// </summary>
        public async static Task<IEnumerable<string>> GetFullSiteDataIds(string siteId)
        {
            var ids = new List<string>();
            ids.AddRange(await GetSiteDataIds(siteId).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(SiteInfosModel), siteId)).NoSync());
            ids.Add(siteId);
            return ids;
        }

        /// <summary>
        /// Runs one IdRoot query per synchronized table, one after another, and appends the results
        /// in a fixed order. The last two queries cover tables that are not keyed by IdRoot.
        /// </summary>
        public async static Task<IEnumerable<string>> GetSiteSynchronizedDataIds(string siteId)
        {
            var ids = new List<string>();
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ZoneModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(RoleChantierModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ReserveGdcModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ReserveOprModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ReserveModule), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(PrestataireModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(PositionnableItemModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(PlanModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(PieceChantier), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(CommentsPointControleChantier), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(LotChantierModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(LocalizedAreas), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(LocalisationGroupChantierModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(IntervenantModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(GrilleCotationSettings), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(GrilleCotationChantierModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(EtapeGroupChantierModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(BienModel), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(GedFolders), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(MyBaseDoc), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ClientReserve), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(SubcontractorReserve), siteId)).NoSync());
			ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(SiteMinute), siteId)).NoSync());
			ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedSiteMinute), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(SiteMinuteInfos), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedSiteMinuteInfos), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(GeneralNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedGeneralNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(RolesNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedRolesNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(LotsNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedLotsNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(AttachmentsNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(ArchivedAttachmentsNotes), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(MinuteSection), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(MinuteMultiSection), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(MinuteElementPicture), siteId)).NoSync());
            // PlanInfos rows carry no IdRoot, so they are matched by comparing their Id with a
            // value built, through the || concatenation, from the site's PlanModel rows. This
            // means it finds nothing once those PlanModel rows have been deleted.
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query($"SELECT Id FROM {typeof(PlanInfos).Name} WHERE Id in (SELECT \"{nameof(PlanModel.PlanInfos)}\" || Id FROM {nameof(PlanModel)} WHERE IdRoot = '{Escape(siteId)}')").NoSync());
            // The site has at most one affectation row, whose Id is the prefix, an underscore and
            // the site id; for example prefix P and site s1 give P_s1.
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query($"SELECT Id FROM {typeof(AffectationModel).Name} WHERE Id = '{AffectationBase.Prefix}_{Escape(siteId)}'").NoSync());
            return ids;
        }

        /// <summary>
        /// Ids of device-only records. NavigationBackup and CachedReserves are filtered by IdRoot,
        /// while Numerotation and ChantierSuggestions are filtered by ChantierId.
        /// </summary>
        public async static Task<IEnumerable<string>> GetSiteLocalDataIds(string siteId)
        {
            var ids = new List<string>();
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(NavigationBackup), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereIdRootQuery(typeof(CachedReserves), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereChantierIdQuery(typeof(Numerotation), siteId)).NoSync());
            ids.AddRange(await UserSpaceDatabaseManager.Instance
                .Query(BuildWhereChantierIdQuery(typeof(ChantierSuggestions), siteId)).NoSync());
            return ids;
        }

        /// <summary>
        /// The ids are gathered and evicted from the cache before either delete runs, since
        /// GetSiteMetaIds reads the SiteInfosModel rows that the second delete removes.
        /// </summary>
        public async static Task DeleteSiteMetaAsync(string siteId)
        {
            SerializationCache.Instance.RemoveObjects(await GetSiteMetaIds(siteId).NoSync());
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<SiteModel>($"Id = '{Escape(siteId)}'").NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<SiteInfosModel>($"IdRoot = '{Escape(siteId)}'").NoSync();
        }

        public async static Task DeleteSiteDataAsync(string siteId)
        {
            // Eviction depends on the id queries in GetSiteDataIds, so it must come before any
            // delete below; running it afterwards would evict nothing and leave stale cached
            // objects.
            SerializationCache.Instance.RemoveObjects(await GetSiteDataIds(siteId).NoSync());

            // One filter text, built once with the escaped site id, is reused for every table
            // keyed by IdRoot.
            string idRootRecipe = $"IdRoot = '{Escape(siteId)}'";
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ZoneModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<RoleChantierModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ReserveGdcModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ReserveOprModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ReserveModule>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<PrestataireModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<PositionnableItemModel>(idRootRecipe).NoSync();
            // The PlanInfos filter uses the same subquery over PlanModel as
            // GetSiteSynchronizedDataIds, so it runs before the PlanModel rows are deleted.
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<PlanInfos>($"Id in (select \"{nameof(PlanModel.PlanInfos)}\" || Id from {nameof(PlanModel)} where IdRoot = '{Escape(siteId)}')").NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<PlanModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<PieceChantier>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<CommentsPointControleChantier>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<LotChantierModel>(idRootRecipe).NoSync();
			await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<LocalizedAreas>(idRootRecipe).NoSync();
			await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<LocalisationGroupChantierModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<IntervenantModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<GrilleCotationSettings>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<GrilleCotationChantierModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<EtapeGroupChantierModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<BienModel>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<GedFolders>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<MyBaseDoc>(idRootRecipe).NoSync();
            // The local NavigationBackup and CachedReserves tables are cleared here alongside the
            // synchronized ones, because both are keyed by IdRoot.
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<NavigationBackup>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<CachedReserves>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ClientReserve>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<SubcontractorReserve>(idRootRecipe).NoSync();
			
            // The minute, note, section and picture tables are deleted in the same order as they
            // are listed in GetSiteSynchronizedDataIds.
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<SiteMinute>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedSiteMinute>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<SiteMinuteInfos>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedSiteMinuteInfos>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<GeneralNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedGeneralNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<RolesNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedRolesNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<LotsNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedLotsNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<AttachmentsNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ArchivedAttachmentsNotes>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<MinuteSection>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<MinuteMultiSection>(idRootRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<MinuteElementPicture>(idRootRecipe).NoSync();

            // Numerotation and ChantierSuggestions link to the site through ChantierId, matching
            // BuildWhereChantierIdQuery in GetSiteLocalDataIds.
            string chantierIdRecipe = $"ChantierId = '{Escape(siteId)}'";
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<Numerotation>(chantierIdRecipe).NoSync();
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<ChantierSuggestions>(chantierIdRecipe).NoSync();
            // Synchronization state rows point to the site through AncestorId. No id query in this
            // class collects them, so they are deleted here without a cache eviction step.
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<LocalAncestorSynchronizationState>($"AncestorId = '{Escape(siteId)}'").NoSync();
            // Removes the single affectation row by the same composed Id that
            // GetSiteSynchronizedDataIds queries: prefix, underscore, site id.
            await UserSpaceDatabaseManager.Instance.DeleteWhereAsync<AffectationModel>($"Id = '{AffectationBase.Prefix}_{Escape(siteId)}'").NoSync();
        }

        /// <summary>
        /// Deletes the given ids from every type marked with SiteTable, one DeleteManyAsync call
        /// per type, whatever table each id belongs to. The sequence is enumerated once for the
        /// cache and again for each type, so a lazily computed sequence is recomputed on every
        /// pass.
        /// </summary>
        public async static Task DeleteSiteDataMany(IEnumerable<string> ids)
        {
            // Eviction comes first, so the cache does not keep serving objects whose rows are
            // being deleted.
            SerializationCache.Instance.RemoveObjects(ids);
            foreach (var type in GetSiteTableTypes())
                await UserSpaceDatabaseManager.Instance.DeleteManyAsync(type, ids).NoSync();
        }

        /// <summary>
        /// Loads the state helper once, loads every site, and keeps only the sites whose state
        /// reports IsSiteAvailable. ToList makes the filter run now instead of each time the result
        /// is enumerated.
        /// </summary>
        public async static Task<IEnumerable<SiteModel>> GetProjectListAvailableAsync()
        {
            SerializedSiteStates sitesStateHelper = await SerializedSiteStates.GetInstanceAsync().NoSync();
            return (await GetSitesAsync().NoSync())
                .Where(site => (sitesStateHelper.GetState(site.Id)).IsSiteAvailable()).ToList();
        }

    }
}
