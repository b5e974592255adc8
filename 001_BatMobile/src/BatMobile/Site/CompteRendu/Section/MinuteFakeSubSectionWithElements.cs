/*
 * Subsection with elements that can only be built through CreateNewFake. That method copies the
 * given tags into a new dictionary, so later edits to the caller's dictionary do not reach it, and
 * a null tags argument throws.
 */
using System.Collections.Generic;

namespace BatMobile.Site.CompteRendu.Section
{
    public class MinuteFakeSubSectionWithElements : MinuteSubSectionWithElements
    {
        protected MinuteFakeSubSectionWithElements(string id) : base(id)
        {
        }

        public static MinuteFakeSubSectionWithElements CreateNewFake(
            string id,
            Dictionary<string, string> tags)
        {
            return new MinuteFakeSubSectionWithElements(id)
            {
                Tags = new Dictionary<string, string>(tags)
            };
        }
    }
}
