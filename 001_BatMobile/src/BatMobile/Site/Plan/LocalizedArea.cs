/*
 * Tests whether a position lies inside the polygon formed by the area's points, flipping a flag
 * for each edge crossed by a ray running rightward from the position.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BatMobile.Site.Plan
{
    [Serializable]
    public class LocalizedArea
    {
        [JsonProperty("Points")]
        public System.Collections.Generic.HashSet<Point> Points { get; set; }

        [JsonProperty("Localisation")]
        public string Localisation { get; set; }

        /// <summary>
        /// True when the position lies inside the polygon that the points draw, in their order
        /// (even-odd rule).
        /// </summary>
        public bool ContainsPoint(Point position)
        {
            // A null Points set gives an empty list, so the result is false.
            var points = new List<Point>(Points ?? new HashSet<Point>());
            var inside = false;
            // j trails i, so the first pass checks the closing edge from the last point back to
            // the first.
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                // The division only runs when the edge straddles position.Y, so its two Y values
                // differ and the divisor is never zero.
                if ((points[i].Y > position.Y) != (points[j].Y > position.Y)
                    && position.X < (points[j].X - points[i].X) * (position.Y - points[i].Y) / (points[j].Y - points[i].Y) + points[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
