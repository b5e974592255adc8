using System.Collections.Generic;

namespace BatMobile.Skeleton.Synchronization
{
    /// <summary>
    /// Ignore some properties when saving a document on a site.
    /// </summary>
    public interface ICommitPropertyFilter
    {
        /// <summary>
        /// Names of the properties left out when committing a document.
        /// </summary>
        IEnumerable<string> GetIgnoredProperties();
    }
}
