/*
 * Serializable shape for one working area: a set of points, stored in JSON under "Points".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.WorkingAreas
{
    [Serializable]
    public class WorkingArea
    {
        [JsonProperty("Points")]
        public HashSet<Point> Points { get; set; }
    }
}
