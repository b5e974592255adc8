/*
 * Maps audit elements to form types, and form types to a localized label or an icon glyph string.
 * An unrecognized type value gives an empty string.
 */
using BatMobile.Site.Audit.Elements;
using BatMobile.Wording;

namespace BatMobile.FormTemplates.Audit
{
    public static class AuditFormTypeExtensions
    {
        public static AuditFormType GetFormTypeFromElement(this AuditElementBase element)
        {
            // Cases are tested top to bottom and the first match wins, so an element that fits
            // more than one pattern gets the earlier type. A null element matches no type pattern
            // and falls to the discard, giving Point. Any other subtype also gives Point.
            return element switch
            {
                SurfaceAuditElement _ => AuditFormType.Surface,
                MeterAuditElement _ => AuditFormType.Polyline,
                AuditElement _ => AuditFormType.Point,
                _ => AuditFormType.Point
            };
        }

        public static string TypeToString(this AuditFormType type)
        {
            switch (type)
            {
                case AuditFormType.Point:
                    return Wording.Audit.pastille;

                case AuditFormType.Surface:
                    return Wording.Audit.surface;

                case AuditFormType.Polyline:
                    return Wording.Audit.meter;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns a single-character glyph string for each known type, for use with an icon font.
        /// </summary>
        public static string TypeToIcon(this AuditFormType type)
        {
            switch (type)
            {
                case AuditFormType.Point:
                    return "\uF3C5";

                case AuditFormType.Polyline:
                    return "\uF545";

                case AuditFormType.Surface:
                    return "\uF5CB";

                default:
                    return string.Empty;
            }
        }
    }
}
