using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.SkeletonImpl.Users
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    public class ApplicationProfil : DocumentBase
    {
        public ApplicationProfil()
        {
        }

        public ApplicationProfil(string id)
            : base(id)
        {
            // Only this constructor creates the list; the parameterless one leaves Rights null
            // until deserialization or Initialize assigns it.
            Rights = new List<ApplicationRights>();
        }

        [JsonProperty("Title")]
        public string Title { get; set; }

        /// <summary>
        /// JSON skips this column and SQLite skips Rights, so each store holds the rights in only
        /// one form.
        /// </summary>
        [JsonIgnore]
        [Column("RightsBlob")]
        public string RightsBlob
        {
            get;
            set;
        }

        [JsonProperty(nameof(Rights))]
        [Ignore]
        public List<ApplicationRights> Rights { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            ConvertRigths();
        }

        private void ConvertRigths()
        {
            if (System.Version.TryParse(Version, out var version) && version <= new System.Version("1.19.0.0"))
            {
                // Add does not check for existing entries, so the added rights appear once per
                // run.
                if (Rights.Contains(ApplicationRights.OBVOBEX_access))
                {
                    Rights.Add(ApplicationRights.OBVOBEX_contacts_access);
                    Rights.Add(ApplicationRights.OBVOBEX_defect_access);
                    Rights.Add(ApplicationRights.OBVOBEX_payment_access);
                }

                if (Rights.Contains(ApplicationRights.OBVOBEX_write))
                {
                    Rights.Add(ApplicationRights.OBVOBEX_contacts_write);
                    Rights.Add(ApplicationRights.OBVOBEX_defect_write);
                    Rights.Add(ApplicationRights.OBVOBEX_payment_write);
                }
            }
        }

        public override async Task BeforeSaving(BatMobile.SDK.Serialization.ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            RightsBlob = await serializer.SerializeAsync(Rights);
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            Rights = await serializer.DeserializeFromInternalObjectAsync<List<ApplicationRights>?>(RightsBlob);
            // A blob that deserializes to null still yields an empty list, which ConvertRigths
            // needs because it calls Contains.
            if (Rights == null)
                Rights = new List<ApplicationRights>();
            ConvertRigths();
        }
    }
}
