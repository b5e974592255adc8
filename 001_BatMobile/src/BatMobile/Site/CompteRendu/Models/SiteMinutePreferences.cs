/*
 * Single-row preference record for minutes that holds the date format and is saved through
 * GenericSaver as an ISavable.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using SQLite;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Models
{
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SiteMinutePreferences : ISavable
    {
        public static string UniqueId => "SiteMinutePreferences";

        /// <summary>
        /// The key is always UniqueId and the setter discards any value, so every instance maps to
        /// the same primary key.
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get { return UniqueId; }
            set { }
        }


        public DateFormat DateFormat { get; set; }
        
        public SiteMinutePreferences()
        {
        }

        /// <summary>
        /// The id argument is ignored. This constructor only sets DateFormat to WeekdayAndMonth,
        /// which the parameterless one leaves at the enum default.
        /// </summary>
        public SiteMinutePreferences(string id) : this()
        {
            DateFormat = DateFormat.WeekdayAndMonth;
        }
        
        /// <summary>
        /// Nothing needs preparing before a save or on load, so this and Initialize return
        /// completed tasks.
        /// </summary>
        public Task BeforeSaving(ISerializer serializer) => Task.FromResult(true);

        public Task Initialize(ISerializer serializer) => Task.FromResult(true);

        /// <summary>
        /// The guard passes with the fixed Id, so Save reaches GenericSaver every time;
        /// SaveForImport works the same way.
        /// </summary>
        public async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.Save(this).NoSync();
            }
        }

        public async Task SaveForImport()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                await GenericSaver.SaveForImport(this, null).NoSync();
            }
        }
    }
}
