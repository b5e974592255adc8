/*
 * Stores the working areas of one plan as a site document: saved to SQLite as a JSON string and
 * exposed as transformed polygons. BeforeSaving writes the in-memory list into AreasBlob, and
 * Initialize reads it back, so _areas holds stored data only after Initialize runs.
 * GetWorkingAreasAsync loads the plan by IdPlan, maps each point through that plan's reserve
 * matrix and keeps only areas fully inside the unit square.
 */
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;
using Newtonsoft.Json;
using SkiaSharp;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.WorkingAreas
{
    [Serializable,DatabaseTable(DatabaseTableType.Standard),SiteTable]
    public class WorkingAreas : DocumentBase
    {
        [JsonIgnore,SQLite.Column(nameof(AreasBlob))]
        public string AreasBlob { get; set; }

        [JsonProperty("WorkingAreas")]
        [SQLite.Ignore]
        protected List<WorkingArea> _areas { get; set; }

        [JsonProperty(PropertyName = nameof(IdRoot))]
        [SQLite.Column(nameof(IdRoot))]
        public string IdRoot { get; set; }

        [JsonProperty(PropertyName = nameof(IdPlan))]
        [SQLite.Column(nameof(IdPlan))]
        public string IdPlan { get; set; }

        public WorkingAreas() : base()
        {
            _areas = new List<WorkingArea>();
        }

        public WorkingAreas(string id, string idRoot, string idPlan) : base(id)
        {
            _areas = new List<WorkingArea>();
            IdRoot = idRoot;
            IdPlan = idPlan;
        }

        /// <summary>
        /// The new area carries only the transformed points, and points that land on the same
        /// position collapse into one in the HashSet.
        /// </summary>
        private WorkingArea TransformArea(WorkingArea area, SKMatrix matrix)
        {
            return new WorkingArea()
            {
                Points = new HashSet<Point>(area.Points.Select(p => p.TransformedPosition(matrix).Point)),
            };
        }

        public async Task<IEnumerable<WorkingArea>> GetWorkingAreasAsync()
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(IdPlan).NoSync();

            // If the plan or its reserve plan is missing, the identity matrix is used, so stored
            // points are tested unchanged.
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            // Example: a point transformed to (1.2, 0.5) lies outside this 0-to-1 square, so its
            // whole area is dropped; areas that are only partly inside are skipped, not clipped.
            var rect = Rectangle.FromLTRB(0, 0, 1, 1);

            List<WorkingArea> areas = new List<WorkingArea>();
            foreach(var a in _areas)
            {
                var newArea = TransformArea(a,matrix);
                // Test if all area is in the visible part
                if (newArea.Points.All(p => rect.Contains(p)))
                {
                    areas.Add(newArea);
                }
            }

            return areas;
        }

        public override async Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer);
            await Task.Run(() =>
            {
                AreasBlob = JsonConvert.SerializeObject(_areas);
            });
        }
        
        public override async Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer);
            // A null result from the deserializer becomes an empty list, so _areas is never left
            // null.
            _areas = (await serializer.DeserializeFromInternalObjectAsync<List<WorkingArea>>(AreasBlob)) ?? new List<WorkingArea>();
        }


        public static string Prefix = nameof(WorkingAreas);

    }
}
