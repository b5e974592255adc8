/*
 * Maps each DocumentationChoice to its display title and an icon string, and decides whether it
 * may be opened. Any value not listed falls back to the Standard title and to the icon shared by
 * Standard and Subcontractor.
 */
using BatMobile.Skeleton.Users;

namespace BatMobile.Skeleton.Settings.Documentation
{
    public static class DocumentationChoiceExtensions
    {
        public static string GetTitle(this DocumentationChoice choice)
        {
            switch (choice)
            {
                case DocumentationChoice.Online: return Wording.Skeleton.onlineSupport;
                case DocumentationChoice.Webinars: return Wording.Skeleton.webinars;
                case DocumentationChoice.Subcontractor: return Wording.Skeleton.documentationChoiceSubcontractor;
                default:
                case DocumentationChoice.Standard: return Wording.Skeleton.documentationChoiceStandard;
            }
        }

        public static string GetIcon(this DocumentationChoice choice)
        {
            switch (choice)
            {
                default:
                case DocumentationChoice.Standard:
                case DocumentationChoice.Subcontractor:
                    return "\uF02D";
                case DocumentationChoice.Online: return "\uF0AC";
                case DocumentationChoice.Webinars: return "\uF1C8";
            }
        }

        /// <summary>
        /// Standard is refused to subcontractor users, Webinars is always refused, and every other
        /// value, including ones not listed, is allowed.
        /// </summary>
        public static bool CanAccessDocumentation(this DocumentationChoice documentation)
        {
            switch (documentation)
            {
                case DocumentationChoice.Standard:
                    // The session's current user is read on each call, so the answer follows
                    // whoever is logged in at that moment.
                    return !ApplicationServices.Session.CurrentUser.IsSubcontractor();
                case DocumentationChoice.Webinars:
                    return false;
                default:
                    return true;
            }
        }
    }
}
