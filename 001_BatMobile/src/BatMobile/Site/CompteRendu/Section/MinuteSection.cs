/*
 * Base section record stored in its own table, linked to a root through IdRoot and to a minute
 * through SiteMinuteId. GetAncestorId exposes IdRoot for IAncestorChild.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.CompteRendu.Section
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class MinuteSection : DocumentBase, IAncestorChild
    {
        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }

        public string SiteMinuteId { get; set; }

        public bool IsVisible { get; set; }

        public string Name { get; set; }

        public MinuteSection()
        {
        }

        /// <summary>
        /// New sections start visible, and Name stays null.
        /// </summary>
        public MinuteSection(
            string id,
            string idRoot,
            string minuteId) : base(id)
        {
            IdRoot = idRoot;
            IsVisible = true;
            SiteMinuteId = minuteId;
        }

        /// <summary>
        /// Copies every section field except the id, which comes from the argument.
        /// </summary>
        public MinuteSection(string id, MinuteSection section)
        {
            Id = id;
            IdRoot = section.IdRoot;
            SiteMinuteId = section.SiteMinuteId;
            IsVisible = section.IsVisible;
            Name = section.Name;
        }

        /// <summary>
        /// The three-id constructor sets IsVisible to true, then the initializer replaces it with
        /// this section's value and adds Name.
        /// </summary>
        public virtual MinuteSection Clone()
        {
            return new MinuteSection(Id, IdRoot, SiteMinuteId)
            {
                IsVisible = IsVisible,
                Name = Name
            };
        }

        public string GetAncestorId()
        {
            return IdRoot;
        }
    }
}
