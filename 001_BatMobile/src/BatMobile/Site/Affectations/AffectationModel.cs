/*
 * Adds to the partial affectation model a list of member keys that SQLite does not store.
 */
using System;
using System.Collections.Generic;
using BatMobile.Skeleton.Spaces;
using Newtonsoft.Json.Linq;

namespace BatMobile.Site.Affectations
{
    [Serializable]
    public partial class AffectationModel
    {
        [SQLite.Ignore]
        public List<object> MemberKeys { get; set; }
    }
}
