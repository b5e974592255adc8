/*
 * Multi-section template that exposes two of its subsections by fixed key.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using Database;
    using Newtonsoft.Json;
    using Section;
    using SQLite;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class SiteMinuteInfosTemplate : MinuteMultiSection
    {
        #region Propriétés

        /// <summary>
        /// Both properties are looked up through GetSubSection on every access. They are excluded
        /// from JSON and SQLite because they are derived from the section's own subsections.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public MinuteSubSection RolesPresenceSubSection => GetSubSection("RolesPresenceSubSection");
        [JsonIgnore]
        [Ignore]
        public MinuteSubSection LotsPresenceSubSection => GetSubSection("LotsPresenceSubSection");

        #endregion

        #region Construction

        public SiteMinuteInfosTemplate()
        {
        }

        public SiteMinuteInfosTemplate(string id, string minuteTemplateId) : base(id, null, minuteTemplateId)
        {
        }

        public SiteMinuteInfosTemplate(string id, SiteMinuteInfosTemplate minuteMultiSection) : base(id, minuteMultiSection)
        {
        }
        #endregion
    }
}
