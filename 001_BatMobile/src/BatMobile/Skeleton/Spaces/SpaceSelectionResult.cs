/*
 * Carries the outcome of a space selection: a state, the chosen space, the spaces offered, and an
 * optional flag about whether the current space is still available.
 */
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Skeleton.Spaces
{
    public struct SpaceSelectionResult
    {
        public SpaceSelectionState State { get; set; }
        public SpaceDto Space { get; set; }
        public bool? CurrentSpaceStillAvailable { get; set; }
        public List<SpaceDto> AvailableSpaces { get; set; }

        public SpaceSelectionResult(
            SpaceSelectionState state,
            SpaceDto space,
            IEnumerable<SpaceDto> availableSpaces,
            bool? currentSpaceStillAvailable = null)
        {
            State = state;
            Space = space;
            // A null sequence becomes an empty list, so AvailableSpaces is non-null once this
            // constructor has run.
            AvailableSpaces = availableSpaces?.ToList() ?? new List<SpaceDto>();
            CurrentSpaceStillAvailable = currentSpaceStillAvailable;
        }
    }
}
