using System;
using System.Collections.Generic;

namespace BatMobile.Structure.Models.Affectations
{
    /// <summary>
    /// Assignments of a site group, as read by AffectationsSiteGroupService.
    /// </summary>
    [Serializable]
    public class AffectationSiteGroup
    {
        public List<Affectation> Affectations { get; set; }
    }
}
