/*
 * Defines an audit element that carries a list of points stored in a single string column. SQLite
 * ignores Points, and BeforeSaving serializes it into PointsBlob. JSON ignores PointsBlob and
 * writes Points directly. Initialize turns the blob back into the list. Accept routes resolvers to
 * their MeterAuditElement overload, and both out-of-plan checks return the stored flag.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Audit.Elements.Resolver;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements
{
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    [Serializable]
    public class MeterAuditElement : AuditElement
    {
        [JsonIgnore]
        [Column("PointsBlob")]
        public string PointsBlob { get; set; }

        [JsonProperty("Points")]
        [Ignore]
        public List<Point> Points { get; set; }

        /// <summary>
        /// Leaves Points null; it gets a value from Initialize or from JSON deserialization.
        /// </summary>
        public MeterAuditElement()
            : base()
        {
        }

        public MeterAuditElement(
            string idRoot, string id, int number, string auditModuleId, string auditId, string idPlan, string formTemplateId)
            : base(idRoot, id, number, auditModuleId, auditId, idPlan, formTemplateId)
        {
            Points = new List<Point>();
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);

            // The base save runs first, and the blob is rebuilt from the current list on every
            // save.
            PointsBlob = await serializer.SerializeAsync(Points).NoSync();
        }

        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);

            var points = await serializer.DeserializeFromExternalObjectAsync<List<Point>>(PointsBlob).NoSync();
            // A null result from the deserializer becomes an empty list, so later code can add
            // points without a null check.
            Points = points ?? new List<Point>();
        }

        public override T Accept<T>(IAuditElementResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }

        public override async Task<bool> GetIsOutOfPlanAsync()
        {
            return IsOutOfPlan;
        }

        /// <summary>
        /// The plan argument is ignored; the stored IsOutOfPlan flag decides.
        /// </summary>
        public override bool GetIsOutOfPlan(PlanModel plan)
        {
            return IsOutOfPlan;
        }
    }
}
