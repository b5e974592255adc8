/*
 * Defines a user document stored both as JSON and in a SQLite table, plus an extension that gives
 * display text for an ApplicationStatus. SQLite skips the three string lists, so they travel
 * through text blob columns: BeforeSaving serializes them and Initialize rebuilds them, putting an
 * empty list in place of any blob that deserializes to null. Initialize and JSON deserialization
 * both end by deriving Profil from the legacy ApplicationRoles strings while it is still None. The
 * role, supervisor and serial-number helpers read Profil, Databases, Username and RelatedId.
 */
using System.Linq;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Users
{
	public static class ApplicationStatusExtensions
	{
		/// <summary>
		/// A status with no case here, such as None, gives an empty string.
		/// </summary>
		public static string ValueToString(this ApplicationStatus status)
		{
			switch (status)
			{
				case ApplicationStatus.Administrator:
					return Wording.Business.administrator;
				case ApplicationStatus.Manager:
					return Wording.Business.manager;
				case ApplicationStatus.User:
					return Wording.Business.user;
				case ApplicationStatus.Subcontractor:
					return Wording.Business.subcontractor;
				default:
					break;
			}

			return string.Empty;
		}
	}

    [System.Serializable]
	[System.ObsoleteAttribute]
	public abstract class UserBase : Model.SingleIllustratedDocumentBase
    {
		[SQLite.Ignore]
		[Newtonsoft.Json.JsonIgnore]
		public abstract ApplicationRole DefaultRole { get; }

		[SQLite.Ignore]
		[Newtonsoft.Json.JsonIgnore]
		public abstract System.Collections.Generic.IEnumerable<ApplicationRole> AvailableRoles { get; }

		[Newtonsoft.Json.JsonIgnore]
		public bool? IsTrackingAllowed { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public SDK.ElementsVisualizer.VisualizationMode PreferredNavigationMode { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public string RNILastVersionShown { get; set; }

		/// <summary>
		/// The lists start empty so later reads and serialization never meet null.
		/// </summary>
		public UserBase()
		{
			this.ApplicationRoles = new System.Collections.Generic.List<string>();
			this.Databases = new System.Collections.Generic.List<string>();
			this.Roles = new System.Collections.Generic.List<string>();
		}

		/// <summary>
		/// This constructor always throws NotSupportedException, so callers must use the
		/// parameterless constructor and set Id afterwards.
		/// </summary>
		public UserBase(string id) : base(id)
		{
			throw new System.NotSupportedException("Ne pas utiliser ce constructeur.");
		}

		[Newtonsoft.Json.JsonProperty("_id"), SQLite.Unique, SQLite.PrimaryKey]
		public override string Id { get; set; }

		[Newtonsoft.Json.JsonProperty("_rev")]
		public override string Revision { get; set; }

		[Newtonsoft.Json.JsonProperty("date_revision")]
		public override System.DateTime DateRevision { get; set; }

		[Newtonsoft.Json.JsonProperty("last_editor")]
		public override string LastEditor { get; set; }

		public override CouchDB.Document.ActionFlag ActionFlag { get; set; }

		[Newtonsoft.Json.JsonProperty("type")]
		public string Type
		{
			// A constant discriminator written to JSON; it has no setter, so it never takes a
			// value from input.
			get { return "user"; }
		}

		[Newtonsoft.Json.JsonProperty("relatedId")]
		public string RelatedId { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		public string Username { get; set; }

		[Newtonsoft.Json.JsonProperty("firstname")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastname")]
		public string LastName { get; set; }

		[SQLite.Ignore]
		[Newtonsoft.Json.JsonProperty("roles")]
        public System.Collections.Generic.List<string> Roles { get; set; }

		[SQLite.Ignore]
		[Newtonsoft.Json.JsonProperty("application_roles")]
        public System.Collections.Generic.List<string> ApplicationRoles { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Mail { get; set; }

		[SQLite.Ignore]
		[Newtonsoft.Json.JsonProperty("databases")]
		public System.Collections.Generic.List<string> Databases { get; set; }

		[Newtonsoft.Json.JsonProperty("is_disabled")]
		public bool IsDisabled { get; set; }

		/// <summary>
		/// Defaults to AvailableRoles; a subclass may override it to return a different set.
		/// </summary>
		[SQLite.Ignore]
		[Newtonsoft.Json.JsonIgnore]
		public virtual System.Collections.Generic.IEnumerable<ApplicationRole> AllRoles
		{
			get { return this.AvailableRoles; }
		}

		public ApplicationStatus Profil { get; set; }

		/// <summary>
		/// Compares exactly with Profil, so a user matches one status only.
		/// </summary>
		public bool Is(ApplicationStatus profil)
		{
			return Profil == profil;
		}

		public bool IsAdministrator()
		{
			return Profil == ApplicationStatus.Administrator;
		}

		public bool IsSubcontractor()
		{
			return Profil == ApplicationStatus.Subcontractor;
		}

		// L'utilisateur est supervisor en tant qu'administrateur, ou si il est assigné à aucune affaire
		public async System.Threading.Tasks.Task<bool> IsSupervisor(Site.SiteModel site)
		{
			var isSupervisor = this.IsAdministrator();
			// Administrators return true without reading site, so only non-administrators trigger
			// the asynchronous assignation lookup.
			if (!isSupervisor)
				isSupervisor = !(await site.GetAdvancedAssignationsAsync().NoSync()).IsUserAssigned(this.Username);
			
			return isSupervisor;
		}

		public bool AccessBSMobile { get; set; }

		/// <summary>
		/// Newtonsoft calls this after populating the object, so Profil is filled from the legacy
		/// roles even for users that never pass through Initialize.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext _)
		{
			this.ConvertProfile();
		}

		public override string GetAttachmentKey(string attachmentId)
		{
			// Joins Username and the attachment id with an underscore, e.g. "u1" and "p1" give
			// "u1_p1".
			return Username + "_" + attachmentId;
		}

		public override string GetAttachmentWebServiceRelativeURI(string attachmentId)
		{
			// The attachment id is not used; the URI always points at this user's photo under the
			// users endpoint.
			return SDK.Utils.UrlBuilder.Combine(CouchDB.Connection.WSConsts.REFERENTIEL_USERS_V2, this.Username, "photo");
		}

		/// <summary>
		/// The blob columns hold the serialized lists that SQLite ignores; they carry meaning only
		/// between BeforeSaving and Initialize.
		/// </summary>
		[SQLite.Column("RolesBlob")]
		[Newtonsoft.Json.JsonIgnore]
		public string RolesBlob { get; set; }

		[SQLite.Column("ApplicationRolesBlob")]
		[Newtonsoft.Json.JsonIgnore]
		public string ApplicationRolesBlob { get; set; }

		[SQLite.Column("DatabasesBlob")]
		[Newtonsoft.Json.JsonIgnore]
		public string DatabasesBlob { get; set; }

		public override async System.Threading.Tasks.Task BeforeSaving(SDK.Serialization.ISerializer serializer)
		{
			await base.BeforeSaving(serializer);
			RolesBlob = await serializer.SerializeAsync(Roles);
			DatabasesBlob = await serializer.SerializeAsync(Databases);
			ApplicationRolesBlob = await serializer.SerializeAsync(ApplicationRoles);
		}

		public override async System.Threading.Tasks.Task Initialize(SDK.Serialization.ISerializer serializer)
		{
			await base.Initialize(serializer);
			// Each blob is restored on its own. The profile is converted only after
			// ApplicationRoles is rebuilt, because ConvertProfile reads it.
			var roles = await serializer.DeserializeFromInternalObjectAsync<System.Collections.Generic.List<string>>(RolesBlob);
			Roles = roles ?? new System.Collections.Generic.List<string>();
			var applicationRoles = await serializer.DeserializeFromInternalObjectAsync<System.Collections.Generic.List<string>>(ApplicationRolesBlob);
			ApplicationRoles = applicationRoles ?? new System.Collections.Generic.List<string>();
			var databases = await serializer.DeserializeFromInternalObjectAsync<System.Collections.Generic.List<string>>(DatabasesBlob);
			Databases = databases ?? new System.Collections.Generic.List<string>();
			ConvertProfile();
		}

		private void ConvertProfile()
		{
			// Only a None profile is converted, so an explicit status is never overwritten.
			if (Profil == ApplicationStatus.None)
			{
				// en attendant que tous les utilisateurs aient les nouveaux status
				var obsoleteRole = this.ApplicationRoles.Select(role => (ObsoleteApplicationRoles)System.Enum.Parse(typeof(ObsoleteApplicationRoles), role)).DefaultIfEmpty(ObsoleteApplicationRoles.READER).First();
				// Select is lazy and First takes one element, so only the first legacy string is
				// parsed (case-sensitively, as an ObsoleteApplicationRoles name) and decides the
				// status. An empty list uses READER, and a first string that is not a member name
				// makes Enum.Parse throw ArgumentException.
				Profil = obsoleteRole.ObsoleteRoleToStatus();
			}
		}

		public string GetSerialNumber()
		{
			var serialNumber = "";
			// With a null or empty Databases list the result stays the empty string.
			if (this.Databases?.Any() == true)
			{
				// Example: Databases ["db1","db2"] and Username "u1" give "db1_u1", and a
				// subcontractor with RelatedId "42" gets "db1_u1_42".
				serialNumber = this.Databases.First() + "_" + this.Username;
				if (this.IsSubcontractor() && !string.IsNullOrEmpty(this.RelatedId))
				{
					serialNumber += "_" + this.RelatedId;
				}
			}

			return serialNumber;
		}

        /// <summary>
        /// Copies identity, revision, photo, attachments, names, mail, profile and preferences from
        /// src into this instance and returns it. Roles, ApplicationRoles, Databases, RelatedId,
        /// IsDisabled, AccessBSMobile, DateRevision and LastEditor keep their current values.
        /// </summary>
        public UserBase Clone(UserBase src)
        {
            Id = src.Id;
            Revision = src.Revision;
			Photo = src.Photo.Clone();
			Attachments = src.Attachments.Clone();
            Username = src.Username;
            FirstName = src.FirstName;
            LastName = src.LastName;
            Mail = src.Mail;
            Profil = src.Profil;
			IsTrackingAllowed = src.IsTrackingAllowed;
			RNILastVersionShown = src.RNILastVersionShown;
			PreferredNavigationMode = src.PreferredNavigationMode;
			return this;
        }
    }
}
