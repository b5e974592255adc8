/*
 * Abstract base for elements kept in a subsection's Elements list, holding Id, ReportNumber,
 * Content and a planning visibility flag. Subclasses supply Clone, which either keeps the Id or
 * takes a new one. After deserialization, Content passes through the HTML sanitizer.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using BatMobile.Site.CompteRendu.Helpers;
using SQLite;

namespace BatMobile.Site.CompteRendu.Elements
{
    [System.Serializable]
    public abstract class MinuteElementBase
    {
        public abstract MinuteElementBase Clone(bool keepId = true);

        public string Id { get; set; }

        public int ReportNumber { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// The constructors also set this to true; the attribute alone does not assign the value.
        /// </summary>
        [DefaultValue(true)]
        public bool IsShownInPlanning { get; set; }

        public MinuteElementBase()
        {
            IsShownInPlanning = true;
        }

        public MinuteElementBase(
            string id,
            int reportNumber)
        {
            Id = id;
            ReportNumber = reportNumber;
            IsShownInPlanning = true;
        }

        /// <summary>
        /// Copy constructor: ReportNumber comes from the source through the chained call, then
        /// Content and the flag are copied.
        /// </summary>
        public MinuteElementBase(string id, MinuteElementBase elementBase) : this(id, elementBase.ReportNumber)
        {
            Content = elementBase.Content;
            IsShownInPlanning = elementBase.IsShownInPlanning;
        }

        /// <summary>
        /// Runs after deserialization. Null or empty Content is kept as is; anything else is
        /// replaced by its sanitized form.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Content = !string.IsNullOrEmpty(Content)
                ? MinuteElementHtmlSanitizer.SanitizeHtmlContent(Content)
                : Content;
        }
        
        /// <summary>
        /// The exact runtime type must match, so a note never equals a title. Id is not compared,
        /// so copies with different Ids can be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var notes = (MinuteElementBase) obj;
            return ReportNumber == notes.ReportNumber &&
                   Content == notes.Content &&
                   IsShownInPlanning == notes.IsShownInPlanning;
        }

        /// <summary>
        /// Hash comes from Id alone, and is 0 when Id is null.
        /// </summary>
        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? 0;
        }
    }
}
