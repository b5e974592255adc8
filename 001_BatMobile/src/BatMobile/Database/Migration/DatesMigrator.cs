/*
 * Rewrites stored date columns in five tables of the user-space database, converting tick values
 * read as local time into UTC ticks. For each table, one query reads the row Ids sorted by Id and
 * another reads one date column sorted the same way. The two lists are zipped by position into an
 * Id-to-value dictionary. UpdateDates walks every dictionary, builds one UPDATE statement per row
 * and column, and hands the whole batch to a single RunInTransaction call. The Id lists are cached
 * in static fields and shared by both date columns of a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Database.Migration
{
    public static class DatesMigrator
    {
        #region Noms des tables

        private const string RESERVE_OPR = "ReserveOprModel";
        private const string RESERVE_GDC = "ReserveGdcModel";
        private const string DATE_BUTOIR = "DateButoir";
        private const string LAST_EDITION = "LastEditionDate";

        private const string PLAN_INFOS = "PlanInfos";
        private const string DATE_RECEPTION = "DateReception";
        private const string DATE_LIVRAISON = "DateLivraison";

        private const string CLIENT_RESERVE = "ClientReserve";
        private const string DATE_APPARITION = "DateApparition";
        private const string QUITUS_DATE = "QuitusDate";

        private const string MY_BASE_DOC = "MyBaseDoc";
        private const string LAST_MODIFICATION = "LastModificationTime";
        private const string ATTACHMENT_CREATION = "AttachmentCreationTime";

        #endregion
        #region Cached lists

        /// <summary>
        /// Each Id list is filled on first use and then kept for the life of the process. Both
        /// dictionaries of a table reuse it, so the second column's values are paired with Ids read
        /// earlier, and a later call to UpdateDates never re-reads the Ids.
        /// </summary>
        static List<string> _oprIds;
        static List<string> _gdcIds;

        static List<string> _planInfoIds;

        static List<string> _clientReserveIds;

        static List<string> _gedDocIds;

        #endregion
        #region Reservation - Row Table = Id

        #region OPR

        // Dictionnaire (Clé = ReserveOPR.Id, Valeur = ReserveOPR.DateButoir)
        static async Task<Dictionary<string, long>> GetOprReserveDateButoirDictionary()
        {
            // After the first call the Ids come from the cache, while the values are queried again
            // on every call.
            var ids = await GetOprReserveIds().NoSync();
            var values = await GetOprReserveDateButoir().NoSync();
            // Pairing by index relies on the Id query and the value query returning rows in the
            // same Id order. With Ids [a, b] and values [t1, t2], the result is {a: t1, b: t2}.
            // ToDictionary throws on a repeated Id, and values[index] throws if fewer values than
            // Ids came back.
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        // Dictionnaire (Clé = ReserveOPR.Id, Valeur = ReserveOPR.LastEditionDate)
        static async Task<Dictionary<string, long>> GetOprReserveDateEditionDictionary()
        {
            var ids = await GetOprReserveIds().NoSync();
            var values = await GetOprReserveDateEdition().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        #endregion
        #region GDC

        // Dictionnaire (Clé = ReserveGDC.Id, Valeur = ReserveGDC.DateButoir)
        static async Task<Dictionary<string, long>> GetGdcReserveDateButoirDictionary()
        {
            var ids = await GetGdcReserveIds().NoSync();
            var values = await GetGdcReserveDateButoir().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        // Dictionnaire (Clé = ReserveGDC.Id, Valeur = ReserveGDC.LastEditionDate)
        static async Task<Dictionary<string, long>> GetGdcReserveDateEditionDictionary()
        {
            var ids = await GetGdcReserveIds().NoSync();
            var values = await GetGdcReserveDateEdition().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        #endregion
        #region Methods for OPR

        /// <summary>
        /// The query runs only while the field is still null. An empty table gives an empty list,
        /// which is non-null, so it is cached and not queried again.
        /// </summary>
        static async Task<List<string>> GetOprReserveIds()
            => _oprIds = _oprIds ?? (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {RESERVE_OPR} ORDER BY Id").NoSync()).ToList();

        /// <summary>
        /// The inner query sorts by Id and the outer one keeps only the date column, so each
        /// position lines up with the same position in the list from GetOprReserveIds.
        /// </summary>
        static async Task<List<long>> GetOprReserveDateButoir()
            => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {DATE_BUTOIR} FROM (SELECT Id, {DATE_BUTOIR} FROM {RESERVE_OPR} ORDER BY Id)").NoSync()).ToList();

        static async Task<List<long>> GetOprReserveDateEdition()
            => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {LAST_EDITION} FROM (SELECT Id, {LAST_EDITION} FROM {RESERVE_OPR} ORDER BY Id)").NoSync()).ToList();

        #endregion
        #region Methods for GDC

        static async Task<List<string>> GetGdcReserveIds()
            => _gdcIds = _gdcIds ?? (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {RESERVE_GDC} ORDER BY Id").NoSync()).ToList();

        static async Task<List<long>> GetGdcReserveDateButoir()
            => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {DATE_BUTOIR} FROM (SELECT Id, {DATE_BUTOIR} FROM {RESERVE_GDC} ORDER BY Id)").NoSync()).ToList();

        static async Task<List<long>> GetGdcReserveDateEdition()
            => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {LAST_EDITION} FROM (SELECT Id, {LAST_EDITION} FROM {RESERVE_GDC} ORDER BY Id)").NoSync()).ToList();

        #endregion

        #endregion
        #region Plan Infos - Row Table = Id

        // Dictionnaire (Clé = PlanInfoModel.Id, Valeur = PlanInfoModel.DateLivraison)
        static async Task<Dictionary<string, long?>> GetPlanInfoDateLivraisonDictionary()
        {
            var ids = await GetPlanInfoIds().NoSync();
            var values = await GetPlanInfoDatesLivraison().NoSync();
            // Values are nullable here, so a row with no delivery date gets a null entry instead
            // of failing the read.
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        // Dictionnaire (Clé = PlanInfoModel.Id, Valeur = PlanInfoModel.DateReception)
        static async Task<Dictionary<string, long?>> GetPlanInfoDateReceptionDictionary()
        {
            var ids = await GetPlanInfoIds().NoSync();
            var values = await GetPlanInfoDatesReception().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        #region Methods for PlanInfo

        static async Task<List<string>> GetPlanInfoIds()
            => _planInfoIds = _planInfoIds ?? (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {PLAN_INFOS} ORDER BY Id").NoSync()).ToList();

        /// <summary>
        /// Read as long? so NULL cells come back as null entries, which keeps this list the same
        /// length as the Id list and aligned with it.
        /// </summary>
        static async Task<List<long?>> GetPlanInfoDatesReception()
            => (await UserSpaceDatabaseManager.Instance.Query<long?>($"SELECT {DATE_RECEPTION} FROM (SELECT Id, {DATE_RECEPTION} FROM {PLAN_INFOS} ORDER BY Id)").NoSync()).ToList();

        static async Task<List<long?>> GetPlanInfoDatesLivraison()
            => (await UserSpaceDatabaseManager.Instance.Query<long?>($"SELECT {DATE_LIVRAISON} FROM (SELECT Id, {DATE_LIVRAISON} FROM {PLAN_INFOS} ORDER BY Id)").NoSync()).ToList();

        #endregion

        #endregion
        #region Client Reserve - Row Table = Id

        // Dictionnaire (Clé = ReserveClientModel.Id, Valeur = ReserveClientModel.DateApparition)
        static async Task<Dictionary<string, long?>> GetClientReserveDateApparitionDictionary()
        {
            var ids = await GetClientReserveIds().NoSync();
            var values = await GetClientReserveDateApparition().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        // Dictionnaire (Clé = ReserveClientModel.Id, Valeur = ReserveClientModel.QuitusDate)
        static async Task<Dictionary<string, long?>> GetClientReserveQuitusDateDictionary()
        {
            var ids = await GetClientReserveIds().NoSync();
            var values = await GetClientReserveQuitusDate().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        #region Methods for Client Reserve

        /// <summary>
        /// Same cache-on-first-use rule as the other Id lists: rows added to the table after the
        /// first call are not seen by later calls.
        /// </summary>
        static async Task<List<string>> GetClientReserveIds()
           => _clientReserveIds = _clientReserveIds ?? (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {CLIENT_RESERVE} ORDER BY Id").NoSync()).ToList();

        static async Task<List<long?>> GetClientReserveDateApparition()
           => (await UserSpaceDatabaseManager.Instance.Query<long?>($"SELECT {DATE_APPARITION} FROM (SELECT Id, {DATE_APPARITION} FROM {CLIENT_RESERVE} ORDER BY Id)").NoSync()).ToList();

        static async Task<List<long?>> GetClientReserveQuitusDate()
           => (await UserSpaceDatabaseManager.Instance.Query<long?>($"SELECT {QUITUS_DATE} FROM (SELECT Id, {QUITUS_DATE} FROM {CLIENT_RESERVE} ORDER BY Id)").NoSync()).ToList();

        #endregion

        #endregion
        #region GEDDocument - Row Table = Id

        // Dictionnaire (Clé = GedDocModel.Id, Valeur = GedDocModel.LastModificationTime)
        static async Task<Dictionary<string, long>> GetGedDocModificationTimeDictionary()
        {
            var ids = await GetGedDocIds().NoSync();
            var values = await GetGedDocModificationTime().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        // Dictionnaire (Clé = GedDocModel.Id, Valeur = GedDocModel.AttachmentCreationTime)
        static async Task<Dictionary<string, long>> GetGedDocAttachmentCreationTimeDictionary()
        {
            var ids = await GetGedDocIds().NoSync();
            var values = await GetGedDocAttachmentCreationTime().NoSync();
            return ids.Select((id, index) => new { key = id, value = values[index] }).ToDictionary(x => x.key, x => x.value);
        }

        #region Methods for GED Document

        static async Task<List<string>> GetGedDocIds()
           => _gedDocIds = _gedDocIds ?? (await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {MY_BASE_DOC} ORDER BY Id").NoSync()).ToList();

        /// <summary>
        /// These columns are read as non-nullable long, unlike the PlanInfos and ClientReserve
        /// columns.
        /// </summary>
        static async Task<List<long>> GetGedDocModificationTime()
           => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {LAST_MODIFICATION} FROM (SELECT Id, {LAST_MODIFICATION} FROM {MY_BASE_DOC} ORDER BY Id)").NoSync()).ToList();

        static async Task<List<long>> GetGedDocAttachmentCreationTime()
            => (await UserSpaceDatabaseManager.Instance.Query<long>($"SELECT {ATTACHMENT_CREATION} FROM (SELECT Id, {ATTACHMENT_CREATION} FROM {MY_BASE_DOC} ORDER BY Id)").NoSync()).ToList();

        #endregion

        #endregion

        /// <summary>
        /// Reads the stored ticks as local time and converts them to UTC using the device's
        /// time-zone rules for that date. On a device at UTC+2, ticks for 10:00 become ticks for
        /// 08:00 the same day.
        /// </summary>
        static long GetNewTicksValue(long oldTicksValue) => new DateTime(oldTicksValue, DateTimeKind.Local).ToUniversalTime().Ticks;

        /// <summary>
        /// Doubles each single quote so the Id stays inside its SQL string literal: an Id x'y is
        /// written as 'x''y'. A null value passes through as null.
        /// </summary>
        static string EscapeSql(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Each call shifts every converted date again, so the result is correct only when it runs
        /// on values still stored in local time.
        /// </summary>
        public static async Task UpdateDates()
        {
            try
            {
                var startTime = DateTime.Now;

                // Every statement is built before any of them runs, so each value is read in its
                // pre-migration form and no UPDATE can affect a later read.
                var queries = new List<string>();

                #region ReserveOPR

                // The OPR and GDC columns are non-nullable, so every row gets a statement for each
                // column.
                foreach (var tuple in await GetOprReserveDateButoirDictionary().NoSync())
                    queries.Add($"UPDATE {RESERVE_OPR} SET {DATE_BUTOIR} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                foreach (var tuple in await GetGdcReserveDateButoirDictionary().NoSync())
                    queries.Add($"UPDATE {RESERVE_GDC} SET {DATE_BUTOIR} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                foreach (var tuple in await GetOprReserveDateEditionDictionary().NoSync())
                    queries.Add($"UPDATE {RESERVE_OPR} SET {LAST_EDITION} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                foreach (var tuple in await GetGdcReserveDateEditionDictionary().NoSync())
                    queries.Add($"UPDATE {RESERVE_GDC} SET {LAST_EDITION} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");

                #endregion
                #region PlanInfo

                foreach (var tuple in await GetPlanInfoDateLivraisonDictionary().NoSync())
                {
                    // A null delivery date produces no statement, so that cell stays NULL.
                    if (tuple.Value is long dLivriason)
                        queries.Add($"UPDATE {PLAN_INFOS} SET {DATE_LIVRAISON} = {GetNewTicksValue(dLivriason)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                }
                foreach (var tuple in await GetPlanInfoDateReceptionDictionary().NoSync())
                {
                    if (tuple.Value is long dReception)
                        queries.Add($"UPDATE {PLAN_INFOS} SET {DATE_RECEPTION} = {GetNewTicksValue(dReception)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                }

                #endregion
                #region ReserveClients

                foreach (var tuple in await GetClientReserveDateApparitionDictionary().NoSync())
                {
                    // Same null rule as PlanInfos: only rows that hold a date are rewritten.
                    if (tuple.Value is long dApparition)
                        queries.Add($"UPDATE {CLIENT_RESERVE} SET {DATE_APPARITION} = {GetNewTicksValue(dApparition)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                }
                foreach (var tuple in await GetClientReserveQuitusDateDictionary().NoSync())
                {
                    if (tuple.Value is long dQuitus)
                        queries.Add($"UPDATE {CLIENT_RESERVE} SET {QUITUS_DATE} = {GetNewTicksValue(dQuitus)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                }


                #endregion
                #region GedDoc
                // Attachment and modification times are non-nullable, so every document row gets
                // two statements.
                foreach (var tuple in await GetGedDocAttachmentCreationTimeDictionary().NoSync())
                    queries.Add($"UPDATE {MY_BASE_DOC} SET {ATTACHMENT_CREATION} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                foreach (var tuple in await GetGedDocModificationTimeDictionary().NoSync())
                    queries.Add($"UPDATE {MY_BASE_DOC} SET {LAST_MODIFICATION} = {GetNewTicksValue(tuple.Value)} WHERE Id = '{EscapeSql(tuple.Key)}'");
                #endregion

                // The whole list goes to one RunInTransaction call. If every table is empty, the
                // list is empty.
                await UserSpaceDatabaseManager.Instance.RunInTransaction(queries);

                // The measured duration covers the reads, the building of the statements and the
                // batch run.
                var duration = (DateTime.Now - startTime).TotalMilliseconds;
                System.Console.WriteLine($"Total migration duration : {duration}ms");
            }
            catch
            {
                // Any exception from reading, building or running is caught here and only this
                // message is printed. The returned task still completes normally, so callers
                // cannot tell that the migration failed.
                System.Console.WriteLine("Erreur pendant la migration");
            }
        }
    }
}
