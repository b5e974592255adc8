/*
 * Template section built on MinuteMultiSection with no members of its own. Its constructors
 * forward either an id, root id and minute id, or a new id plus an existing section, to the base.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using Database;
    using Section;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class GeneralNotesTemplate : MinuteMultiSection
    {
        public GeneralNotesTemplate()
        {
        }

        public GeneralNotesTemplate(string id, string idRoot, string minuteId) : base(id, idRoot, minuteId)
        {
        }

        public GeneralNotesTemplate(string id, GeneralNotesTemplate minuteMultiSection) : base(id, minuteMultiSection)
        {
        }
    }
}
