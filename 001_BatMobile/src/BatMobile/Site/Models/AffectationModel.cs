/*
 * Holds, for one chantier, which application profile is assigned to each user id and to each user
 * group id, and answers right checks from those assignments. The two dictionaries live in memory
 * as JSON properties and reach SQLite through the two string blob columns. BeforeSaving writes
 * them into the blobs with Json.NET, and Initialize reads them back through the supplied
 * serializer, falling back to empty dictionaries. Profiles are resolved by id through
 * ReferentielHelper, and group membership through UserGroupsAccessor. The row key is derived from
 * Prefix and ChantierId, so GetDocumentId builds the same key from a chantier id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SDK.Serialization;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class AffectationModel : ISavable
    {
        #region CONSTRUCTEURS

        /// <summary>
        /// Leaves both dictionaries unset, so Initialize or JSON deserialization must fill them
        /// before Add, the lookups or the copy properties are used.
        /// </summary>
        public AffectationModel()
        {
        }

        [JsonConstructor]
        public AffectationModel(string chantierId, string id)
        {
            // Id is computed from ChantierId, so this also fixes the primary key; Json.NET fills
            // the dictionaries afterwards from the Affectations and GroupAffectations properties.
            ChantierId = chantierId;
        }

        #endregion

        #region PROPRIETES 

        [Column("AffectationsBlob")]
        [JsonIgnore]
        public string AffectationsBlob { get; set; }

        /// <summary>
        /// Maps user id to profile id; SQLite ignores it and stores AffectationsBlob instead.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("Affectations")]
        protected Dictionary<string, string> _affectationsList { get; set; }

        [PrimaryKey]
        public string Id
        {
            // The setter discards its value: the key is always Prefix followed by ChantierId, e.g.
            // chantier "42" gives "Affectations42".
            get { return Prefix + ChantierId; }
            set { }
        }

        [Column("GroupAffectationsBlob")]
        [JsonIgnore]
        public string GroupAffectationsBlob { get; set; }

        /// <summary>
        /// Maps user group id to profile id, stored in SQLite through GroupAffectationsBlob.
        /// </summary>
        [SQLite.Ignore]
        [JsonProperty("GroupAffectations")]
        protected Dictionary<string, string> _groupAffectationsList { get; set; }

        [JsonProperty("chantierId")]
        public string ChantierId { get; set; }

        [SQLite.Ignore]
        [JsonIgnore]
        public Dictionary<string, string> AffectationsDictionnary
        {
            // Returns a copy, so callers can change it without altering the model; Overwrite
            // replaces the user assignments.
            get => new Dictionary<string, string>(_affectationsList);
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public Dictionary<string, string> GroupAffectationsDictionnary
        {
            get => new Dictionary<string, string>(_groupAffectationsList);
        }

        #endregion


        #region MÉTHODES STATIQUES

        public static string GetDocumentId(string idRoot)
        {
            return Prefix + idRoot;
        }

        #endregion


        #region MÉTHODES

        public bool Add(UserBase utilisateur, ApplicationProfil profil, bool overwrite = true)
        {
            // With overwrite false, an existing assignment is kept and false is returned;
            // otherwise the user's profile is set or replaced and true is returned.
            if (_affectationsList.ContainsKey(utilisateur.Id) && overwrite == false)
                return false;
            _affectationsList[utilisateur.Id] = profil.Id;
            return true;
        }

        public async Task<ApplicationProfil> GetProfilUserAsync(UserBase utilisateur)
        {
            string idProfil;
            _affectationsList.TryGetValue(utilisateur.Id, out idProfil);
            return await ReferentielHelper.Instance.Profils.GetProfilAsync(idProfil).NoSync();
        }

        /// <summary>
        /// Retourne tous les profils de l'utilisateurs, y compris les groupe auquel il appartient
        /// </summary>
        public async Task<IEnumerable<ApplicationProfil>> GetAllProfilUserAsync(UserBase utilisateur)
        {
            // The direct assignment comes first, then group profiles; a profile reached both ways
            // appears twice.
            List<ApplicationProfil> profils = new List<ApplicationProfil>();
            string idProfil;
            if (_affectationsList.TryGetValue(utilisateur.Id, out idProfil))
                profils.Add(await ReferentielHelper.Instance.Profils.GetProfilAsync(idProfil).NoSync());

            // Profiles are added only from the groups that hold the user.
            foreach (var group in await UserGroupsAccessor.GetUserGroupsAsync(_groupAffectationsList.Keys).NoSync())
            {
                // The null-conditional test skips null entries returned by the accessor.
                if (group?.HasUser(utilisateur.Id) == true)
                    profils.Add(await ReferentielHelper.Instance.Profils.GetProfilAsync(_groupAffectationsList[group.Id]).NoSync());
            }
            return profils;
        }

        public async Task<IEnumerable<ApplicationProfil>> GetAffectedProfilsAsync()
        {
            List<ApplicationProfil> res = new List<ApplicationProfil>();
            // Distinct ids mean a profile held by several users is fetched once; group assignments
            // are not included.
            foreach (var profilId in _affectationsList.Values.Distinct())
                res.Add(await ReferentielHelper.Instance.Profils.GetProfilAsync(profilId).NoSync());
            return res;
        }

        public async Task<bool> CheckRightAsync(UserBase utilisateur, params ApplicationRights[] rights)
        {
            // Administrators pass every check without any profile lookup.
            if (utilisateur.IsAdministrator())
                return true;

            var profils = await GetAllProfilUserAsync(utilisateur).NoSync();

            // Every requested right must appear among the combined rights of all the user's
            // profiles; a user with no profile fails, and with no rights requested any user
            // holding a profile passes.
            return profils.Any() && rights.All(r => profils.SelectMany(p => p.Rights).Contains(r));
        }

        public bool IsUserAffected(UserBase user)
        {
            return _affectationsList.Keys.Contains(user.Id);
        }

        public void Overwrite(Dictionary<string, string> from)
        {
            // Copies the argument, so later changes to it do not reach the model; group
            // assignments stay as they are.
            _affectationsList = new Dictionary<string, string>(from);
        }

        #region ISavable

        public virtual async Task Save()
        {
            if (string.IsNullOrWhiteSpace(Id) == false)
                await GenericSaver.Save(this).NoSync();
        }

        public virtual async Task SaveForImport()
        {
            if (string.IsNullOrWhiteSpace(Id) == false)
                await GenericSaver.SaveForImport(this).NoSync();
        }

        public async Task BeforeSaving(ISerializer serializer)
        {
            await Task.Run(() =>
              {
                  // The dictionary properties are ignored by SQLite, so their JSON text must be
                  // copied into the blob columns before the row is written.
                  GroupAffectationsBlob = JsonConvert.SerializeObject(_groupAffectationsList);
                  AffectationsBlob = JsonConvert.SerializeObject(_affectationsList);
              }).NoSync();
        }

        public async Task Initialize(ISerializer serializer)
        {
            // A null result gives an empty dictionary, so the other methods find a non-null map
            // after this call.
            _groupAffectationsList = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(GroupAffectationsBlob).NoSync() ?? new Dictionary<string, string>();
            _affectationsList = await serializer.DeserializeFromInternalObjectAsync<Dictionary<string, string>>(AffectationsBlob).NoSync() ?? new Dictionary<string, string>();
        }

        #endregion

        #endregion

        /// <summary>
        /// Shared by Id and GetDocumentId so both build the same key.
        /// </summary>
        public static readonly string Prefix = "Affectations";
    }
}
