/*
 * Moves documents out of the legacy Ged table: each row's ListGedBlob JSON is parsed, every entry
 * of its ListMyBaseDocs array becomes a MyBaseDoc saved for import, and the Ged table is dropped
 * once all rows are done.
 */
using BatMobile.Site.GED.Docs;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public static class GedMigrator
    {
        public static async Task MigrateGedToMyBaseDoc()
        {
            string table = "Ged";
            string tableProp = "ListMyBaseDocs";

            // Any exception, including a blob without a ListMyBaseDocs array (the cast gives null
            // and the loop throws), ends the method quietly and skips the drop.
            try
            {
                int count = 0;
                var gedList = await UserSpaceDatabaseManager.Instance.Query("SELECT ListGedBlob FROM " + table).NoSync();

                foreach (string ged in gedList)
                {
                    JToken gedToken = JToken.Parse(ged);
                    var docs = (JArray)gedToken[tableProp];
                    foreach (var doc in docs)
                    {
                        // count runs across all blobs, so blobs of 2 and 3 documents trace 1 to 5.
                        DebugHelper.ConsoleTrace($"Transfert du document {count += 1}");
                        MyBaseDoc newDoc = doc.ToObject<MyBaseDoc>();

                        await newDoc.SaveForImport().NoSync();
                    }
                }
                DebugHelper.ConsoleTrace("SUPPRESSION DE LA TABLE GED");
                await UserSpaceDatabaseManager.Instance.DeleteTableAsync(table);

            }        
            catch (Exception)
            {
            }
        }
    }
}
