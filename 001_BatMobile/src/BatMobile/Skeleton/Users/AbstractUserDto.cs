/*
 * Extends the user record with an invite flag, raw user data and two optional timestamps. It is
 * marked as a standard database table, and each property is read from and written to JSON under
 * the name given in its attribute.
 */
using BatMobile.Database;
using Newtonsoft.Json;
using System;

namespace BatMobile.Skeleton.Users
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class AbstractUserDto : UserDto
    {
        [JsonProperty("realUser")]
        public bool IsRealUser { get; set; }

        [JsonProperty("userData")]
        public string UserData { get; set; }

        [JsonProperty("date")]
        public DateTime? Date { get; set; }

        [JsonProperty("lastStateModification")]
        public DateTime? LastStateModification { get; set; }

        /// <summary>
        /// Nullable, so JSON without a status leaves it null rather than the enum's first value.
        /// </summary>
        [JsonProperty("status")]
        public InviteStatus? Status { get; set; }
    }
}
