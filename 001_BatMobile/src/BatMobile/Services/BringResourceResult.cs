/*
 * Carries the outcome of a resource fetch back to callers of ResourceBringerService: either an
 * available file with its path, or a failure status with no path.
 */
using SolbeRia.PCL.ResourceBringer;

namespace BatMobile.Services
{
    public class BringResourceResult
    {
        public bool ResourceAvailable { get; set; }
        public string ResourcePath { get; set; }
        public ResourceBringerStatus Status { get; set; }

        public static BringResourceResult BuildSuccess(string path)
        {
            return new BringResourceResult()
            {
                ResourceAvailable = true,
                ResourcePath = path,
                Status = ResourceBringerStatus.Available
            };
        }

        /// <summary>
        /// A failure always has ResourceAvailable false and a null ResourcePath, so callers must
        /// check the flag or Status before they use the path.
        /// </summary>
        public static BringResourceResult BuildError(ResourceBringerStatus status)
        {
            return new BringResourceResult()
            {
                ResourceAvailable = false,
                ResourcePath = null,
                Status = status
            };
        }
    }
}
