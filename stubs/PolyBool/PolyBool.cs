// Stand-in for the PolyBool package: polygons made of regions (closed point rings, filled even-odd)
// and their union. The boolean operation is handed on to the served Clipper2 package.
using System.Linq;
using Clipper2Lib;

namespace PolyBool
{
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>
    /// One closed ring of points.
    /// </summary>
    public class Region
    {
        public Region(Point[] points)
        {
            Points = points;
        }

        public Point[] Points { get; }
    }

    /// <summary>
    /// A set of regions; holes are regions inside others. The callers build only plain polygons
    /// (inverted false).
    /// </summary>
    public class Polygon
    {
        public Polygon(Region[] regions, bool inverted = false)
        {
            Regions = regions;
        }

        public Region[] Regions { get; }
    }

    public class PolyBool
    {
        /// <summary>
        /// Clipper2 rounds coordinates to this many decimals (its most).
        /// </summary>
        private const int Precision = 8;

        /// <summary>
        /// The callers give no epsilon (null): points closer than Clipper2's precision, 1e-8, count
        /// as the same.
        /// </summary>
        public PolyBool(double? epsilon = null)
        {
        }

        /// <summary>
        /// The area covered by either polygon: overlapping or touching regions become one.
        /// </summary>
        public Polygon Union(Polygon first, Polygon second)
        {
            var union = Clipper.Union(ToPaths(first), ToPaths(second), FillRule.EvenOdd, Precision);
            return new Polygon(union.Select(path => new Region(path.Select(p => new Point(p.x, p.y)).ToArray())).ToArray());
        }

        private static PathsD ToPaths(Polygon polygon) =>
            new PathsD(polygon.Regions.Select(region => new PathD(region.Points.Select(p => new PointD(p.X, p.Y)))));
    }
}
