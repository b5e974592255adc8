/*
 * Section holding a list of subsections, stored in its database row as one serialized string.
 * BeforeSaving writes SubSections into SubSectionsBlob and Initialize reads it back. The blob is
 * therefore current only after a save, and the list is filled only after Initialize or
 * deserialization. The copy constructor and Clone both duplicate the subsections, each in its own
 * way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.CompteRendu.Section
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class MinuteMultiSection : MinuteSection
    {
        /// <summary>
        /// Database-only column: it is excluded from JSON, filled by BeforeSaving and read by
        /// Initialize.
        /// </summary>
        [JsonIgnore]
        [Column("SubSectionsBlob")]
        public string SubSectionsBlob { get; set; }

        /// <summary>
        /// JSON-only: the table mapping ignores it, so it reaches the database only through
        /// SubSectionsBlob.
        /// </summary>
        [JsonProperty("SubSections")]
        [Ignore]
        public List<MinuteSubSection> SubSections { get; set; }

        public MinuteMultiSection()
        {
            SubSections = new List<MinuteSubSection>();
        }

        public MinuteMultiSection(
            string id,
            string idRoot,
            string minuteId) : base(id, idRoot, minuteId)
        {
            SubSections = new List<MinuteSubSection>();
        }

        /// <summary>
        /// Each subsection is rebuilt by a copy constructor. With-elements subsections get their
        /// own Elements and Structure copies; all others become plain MinuteSubSection. A
        /// MinuteFakeSubSectionWithElements comes back as MinuteSubSectionWithElements, and each
        /// copy shares its Tags dictionary with the source.
        /// </summary>
        public MinuteMultiSection(string id, MinuteMultiSection minuteMultiSection) : base(id, minuteMultiSection)
        {
            var subSections = new List<MinuteSubSection>();
            foreach (var subSection in minuteMultiSection.SubSections)
            {
                var copy = new MinuteSubSection(subSection.Id, subSection);
                if (subSection is MinuteSubSectionWithElements withElements)
                {
                    copy = new MinuteSubSectionWithElements(withElements.Id, withElements);
                }

                subSections.Add(copy);
            }

            SubSections = subSections;
        }

        /// <summary>
        /// Keeps SubSections non-null when the serialized data has no value for it.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext c)
        {
            SubSections = SubSections ?? new List<MinuteSubSection>();
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries leaves SubSections unchanged, though
        /// the subsection objects are the same.
        /// </summary>
        public virtual async Task<List<MinuteSubSection>> GetAllSubSectionsAsync()
        {
            return SubSections.ToList();
        }

        /// <summary>
        /// Returns the first subsection whose Id equals the given id by ordinal comparison, or null
        /// when none does.
        /// </summary>
        public MinuteSubSection GetSubSection(string subSectionId)
            => SubSections.FirstOrDefault(s => string.Equals(s.Id, subSectionId));

        /// <summary>
        /// TypeNameHandling.Auto writes type names wherever the runtime type differs from the
        /// declared one. That lets with-elements subsections and their concrete element types be
        /// restored from the blob. Tags and Structure opt out through their own attributes.
        /// </summary>
        public override async Task BeforeSaving(ISerializer serializer)
        {
            var customSerializerSettings = serializer.BuildDefaultSerializerSettings();
            customSerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
            await base.BeforeSaving(serializer);
            SubSectionsBlob = await serializer.SerializeAsync(SubSections, customSerializerSettings).NoSync();
        }

        /// <summary>
        /// Deserializes the blob into SubSections, and a null result becomes an empty list.
        /// </summary>
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            var subSections = await serializer
                .DeserializeFromInternalObjectAsync<List<MinuteSubSection>>(SubSectionsBlob, null)
                .NoSync();
            SubSections = subSections ?? new List<MinuteSubSection>();
        }

        /// <summary>
        /// Copies the section fields and the blob string, then clones each subsection through its
        /// virtual Clone, so a with-elements subsection keeps its type.
        /// </summary>
        public override MinuteSection Clone()
        {
            return new MinuteMultiSection
            {
                Id = Id,
                IdRoot = IdRoot,
                SiteMinuteId = SiteMinuteId,
                IsVisible = IsVisible,
                Name = Name,
                SubSectionsBlob = SubSectionsBlob,
                SubSections = SubSections.Select(subSec => subSec.Clone()).ToList()
            };
        }
    }
}
