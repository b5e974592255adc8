/*
 * Section that holds exactly one sub-section with its elements. The sub-section lives as an object
 * in memory and in JSON. In the local database it is kept as a serialized string: BeforeSaving
 * writes it into SubSectionBlob and Initialize reads it back. SubSection and the stored column
 * agree only after these hooks run.
 */
using BatMobile.Skeleton.Model;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Models.Section
{
    /// <summary>
    /// Classe représentant une section ne contenant qu'une seule sous-section
    /// </summary>
    [System.Serializable]
    public class MinuteSectionWithUniqueSubSection : MinuteSection
    {
        /// <summary>
        /// Element de la sous section
        /// </summary>
        [JsonIgnore]
        [SQLite.Column("SubSectionBlob")]
        public string SubSectionBlob { get; set; }

        /// <summary>
        /// Get-only with no initializer, so it is null unless a subclass overrides it.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public virtual string SubSectionId { get; }

        [JsonProperty]
        [SQLite.Ignore]
        public MinuteSubSectionWithElements SubSection { get; set; }

        public MinuteSectionWithUniqueSubSection() { }

        public MinuteSectionWithUniqueSubSection(string id, string idRoot, string minuteId)
            : base(id, idRoot, minuteId)
        { }

        /// <summary>
        /// Wraps a copy of the source sub-section, so edits to the copy do not reach the source's
        /// SubSection object.
        /// </summary>
        public MinuteSectionWithUniqueSubSection(string id, MinuteSectionWithUniqueSubSection section)
            : base(id, section)
        {
            // Copy constructor
            SubSection = new MinuteSubSectionWithElements(section.Id, section.SubSection);
        }

        /// <summary>
        /// The base hook runs first, then the blob is refreshed from SubSection, so the stored
        /// column reflects the latest edits.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            SubSectionBlob = await serializer.SerializeAsync(SubSection).NoSync();
        }

        public async override Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            // Rebuilds SubSection from the stored blob once the base has initialized.
            SubSection = await serializer
                .DeserializeFromInternalObjectAsync<MinuteSubSectionWithElements>(SubSectionBlob);
        }
    }
}
