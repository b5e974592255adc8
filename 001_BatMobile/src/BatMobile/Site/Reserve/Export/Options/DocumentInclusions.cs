/*
 * Serializable set of flags, one per section an exported document may include; as plain bools they
 * all start false, so a new instance includes no section.
 */
namespace BatMobile.Site.Reserve.Export.Options {
    /// <summary>Defines the DocumentInclusions type.</summary>
    [System.Serializable]
    public class DocumentInclusions {
        public bool HasFrontPage { get; set; }

        public bool HasIntervenants { get; set; }

        public bool HasGrilles { get; set; }

        public bool HasTable { get; set; }

        public bool HasPhotos { get; set; }

        public bool HasCorrectionPhotos { get; set; }

        public bool HasPlans { get; set; }

        public bool HasContacts { get; set; }

        public bool HasQuitus { get; set; }
    }
}
