/*
 * Holds a reference to either a lot or a role of a site, kept only as an id. The Lot and Role
 * properties resolve that id through LazySerialization on every read, and the name properties fall
 * back to a default text when nothing resolves. GetTacheAsync loads whichever of the two was set.
 */
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    public class LotValue
    {
        protected string _chantierId;
        protected string _defaultLotName;

        public string LotNom => Lot?.Label ?? _defaultLotName;
        public string LotId { get; protected set; }
        /// <summary>
        /// Setting null clears LotId, which GetTacheAsync then reads as meaning a role.
        /// </summary>
        public Models.LotChantierModel Lot { get { return LazySerialization.Get<Models.LotChantierModel>(LotId); } protected set { LotId = value?.Id; } }

        public string RoleNom => Role?.Label ?? _defaultRoleName;
        public string RoleId { get; protected set; }
        public Models.RoleChantierModel Role { get { return LazySerialization.Get<Models.RoleChantierModel>(RoleId); } protected set { RoleId = value?.Id; } }
        /// <summary>
        /// Initialized before any constructor body runs, so only the role constructor replaces it;
        /// a lot-based value keeps the empty string.
        /// </summary>
        protected string _defaultRoleName = string.Empty;

        public LotValue(string chantierId, Models.LotChantierModel lot, string defaultLotName)
        {
            _chantierId = chantierId;
            _defaultLotName = defaultLotName;

            Lot = lot;
        }
        public LotValue(string chantierId, Models.RoleChantierModel role, string defaultRoleName)
        {
            _chantierId = chantierId;
            _defaultRoleName = defaultRoleName;

            Role = role;
        }

        public async System.Threading.Tasks.Task<Assignation.ITacheChantier> GetTacheAsync()
        {
            // The cast gives both branches a common type; when neither id was set, the role branch
            // runs with a null id.
            return LotId != null
                ? (Assignation.ITacheChantier)await LazySerialization.GetAsync<Models.LotChantierModel>(LotId, null)
                : await LazySerialization.GetAsync<Models.RoleChantierModel>(RoleId, null);
        }

    }
}
