/*
 * Planar geometry helpers for lists of points. Self-intersection tests combine an orientation test
 * with a bounds check to judge whether a polygon, polyline or axis-aligned rectangle is well
 * formed. Clamping and shifting helpers keep points inside the 0 to 1 square. GetPolylabelPoint,
 * with the Cell class, finds an interior point far from every edge: it keeps a descending-distance
 * queue of square cells and splits the promising ones until no cell can beat the best point by
 * more than the precision.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils
{
    public static class GeometryHelper
    {
        #region Polygon collision
        /// <summary>
        /// True when the segment p1-p2 crosses none of the consecutive segments in segmentsPoints.
        /// </summary>
        private static bool IsSegmentValid(List<Point> segmentsPoints, Point p1, Point p2)
        {
            var len = segmentsPoints.Count;
            for (int i = 0; i < len - 1; i++)
            {
                // Segments that share an endpoint with p1-p2, including p1-p2 itself, are skipped,
                // so neighbours meeting at a vertex do not count as crossings.
                if (p1 == segmentsPoints[i] || p2 == segmentsPoints[i + 1] || p2 == segmentsPoints[i] || p1 == segmentsPoints[i + 1])
                    continue;

                if (DoSegmentsIntersect(p1, p2, segmentsPoints[i], segmentsPoints[i + 1]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Standard orientation test: the segments cross when each one's endpoints lie on opposite
        /// sides of the other, or when a collinear endpoint falls inside the other segment's
        /// bounds.
        /// </summary>
        private static bool DoSegmentsIntersect(Point p1, Point p2, Point p3, Point p4)
        {
            int o1 = GetOrientation(p1, p2, p3);
            int o2 = GetOrientation(p1, p2, p4);
            int o3 = GetOrientation(p3, p4, p1);
            int o4 = GetOrientation(p3, p4, p2);

            if ((o1 != o2 && o3 != o4) ||
                (o1 == 0 && OnSegment(p1, p2, p3)) ||
                (o2 == 0 && OnSegment(p1, p2, p4)) ||
                (o3 == 0 && OnSegment(p3, p4, p1)) ||
                (o4 == 0 && OnSegment(p3, p4, p2)))
                return true;

            return false;
        }

        /// <summary>
        /// Only checks that p3 lies inside the bounding box of p1-p2, so it is meaningful only once
        /// collinearity is known.
        /// </summary>
        private static bool OnSegment(Point p1, Point p2, Point p3)
        {
            if (p3.X <= Math.Max(p1.X, p2.X) && p3.X >= Math.Min(p1.X, p2.X) &&
                p3.Y <= Math.Max(p1.Y, p2.Y) && p3.Y >= Math.Min(p1.Y, p2.Y))
                return true;

            return false;
        }

        /// <summary>
        /// Sign of the cross product of p1→p2 and p2→p3: 0 for collinear, while 1 and 2 mark the
        /// two opposite turn directions.
        /// </summary>
        private static int GetOrientation(Point p1, Point p2, Point p3)
        {
            var val = ((p2.Y - p1.Y) * (p3.X - p2.X)) -
                            ((p2.X - p1.X) * (p3.Y - p2.Y));

            if (val == 0) return 0;
            return (val > 0) ? 1 : 2;
        }
        #endregion

        #region Rect helpers
        /// <summary>
        /// Check if the polyline formed by the points is a rectangle
        /// </summary>
        public static bool IsRect(this IEnumerable<Point> points)
        {
            // Needs exactly four points forming a closed shape whose edges do not cross.
            if (points.Count() != 4 || !IsPolygonValid(points))
            {
                return false;
            }

            bool areRectValues = true;
            foreach (var point in points)
            {
                // Each X value and each Y value must appear exactly twice. For
                // (0,0),(2,0),(2,1),(0,1), X=0, X=2, Y=0 and Y=1 each occur twice, giving an
                // axis-aligned rectangle.
                areRectValues &= points.Count(p => p.X == point.X) == 2 && points.Count(p => p.Y == point.Y) == 2;
            }
            return areRectValues;
        }
        #endregion

        #region Geometry validiy
        /// <summary>
        /// Detect intersecting segments
        /// </summary>
        public static bool IsPolygonValid(this IEnumerable<Point> surfacePoints, bool isPolyline = false)
        {
            // Fewer than three points cannot enclose a surface, even as a polyline.
            if (surfacePoints.Count() < 3)
                return false;

            var lstPoints = surfacePoints.ToList();
            if (!isPolyline)
            {
                // Repeating the first point adds the closing edge, so it is tested against the
                // other edges too.
                lstPoints.Add(surfacePoints.First());
            }

            for (int i = 0; i < lstPoints.Count - 1; i++)
            {
                if (!IsSegmentValid(lstPoints, lstPoints[i], lstPoints[i + 1]))
                    return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Rotates the point in place about the origin by angle in radians. Both new coordinates
        /// are computed before either is written, so the old X still feeds the new Y.
        /// </summary>
        public static void RotatePoint(this ref SKPoint point, double angle)
        {
            var xxx = (float)(point.X * Math.Cos(angle) - point.Y * Math.Sin(angle));
            var yyy = (float)(point.X * Math.Sin(angle) + point.Y * Math.Cos(angle));
            point.X = xxx;
            point.Y = yyy;
        }

        /// <summary>
        /// Treats coordinates as normalized to the 0 to 1 square. On each axis at most one flag is
        /// set, and the X and Y flags are combined.
        /// </summary>
        public static OverflowPosition CheckPositionOverflow(Point location)
        {
            OverflowPosition position = OverflowPosition.None;
            var overFlowL = location.X < 0;
            var overFlowR = location.X > 1;
            var overFlowT = location.Y < 0;
            var overFlowB = location.Y > 1;

            // A zero here leaves position unchanged when the axis is in range.
            position |= overFlowL ? OverflowPosition.Left : overFlowR ? OverflowPosition.Right : 0;
            position |= overFlowT ? OverflowPosition.Top : overFlowB ? OverflowPosition.Bottom : 0;

            return position;
        }

        /// <summary>
        /// Clamps each coordinate to 0 to 1; an in-range point is returned unchanged.
        /// </summary>
        public static Point GetBoundedPoint(this Point location)
        {
            var position = CheckPositionOverflow(location);
            var newX = location.X;
            var newY = location.Y;
            if (position.HasFlag(OverflowPosition.Top))
            {
                newY = 0;
            }
            if (position.HasFlag(OverflowPosition.Bottom))
            {
                newY = 1;
            }
            if (position.HasFlag(OverflowPosition.Left))
            {
                newX = 0;
            }
            if (position.HasFlag(OverflowPosition.Right))
            {
                newX = 1;
            }
            return new Point(newX, newY);
        }

        /// <summary>
        /// Moves the whole group by the shifts. If that pushes any point past an edge, the shift on
        /// that axis is replaced so the extreme original point sits on that edge, which keeps the
        /// group's shape. For example, with Y in 0.2 to 0.6 and yShift 0.5, the maximum would be
        /// 1.1, so yShift becomes 1 - 0.6 = 0.4.
        /// </summary>
        public static IEnumerable<Point> GetBoundedPoints(this IEnumerable<Point> points, double xShift, double yShift)
        {
            var boundedPoints = points.Select(p => new Point(p.X + xShift, p.Y + yShift)).ToList();

            bool haveBeenModified = false;

            // Overflow past the top edge is checked first, and the bottom edge is checked only if
            // there is none; X follows the same order with left before right.
            var findTopOverflow = boundedPoints.Any(p => p.Y < 0);
            if (findTopOverflow)
            {
                var ytop = points.Min(p => p.Y);
                yShift = -ytop;
                haveBeenModified = true;
            }
            else
            {
                var findBottomOverflow = boundedPoints.Any(p => p.Y > 1);
                if (findBottomOverflow)
                {
                    var yBottom = points.Max(p => p.Y);
                    yShift = 1 - yBottom;
                    haveBeenModified = true;
                }
            }

            var findLeftOverflow = boundedPoints.Any(p => p.X < 0);
            if (findLeftOverflow)
            {
                var xLeft = points.Min(p => p.X);
                xShift = -xLeft;
                haveBeenModified = true;
            }
            else
            {
                var findRightOverflow = boundedPoints.Any(p => p.X > 1);
                if (findRightOverflow)
                {
                    var xRight = points.Max(p => p.X);
                    xShift = 1 - xRight;
                    haveBeenModified = true;
                }
            }

            // Without overflow, the already shifted list is reused.
            return haveBeenModified ? points.Select(p =>
                new Point(p.X + xShift, p.Y + yShift)).ToList() : boundedPoints;
        }


        /// <summary>
        /// Returns a point inside the polygon far from its edges, found to within precision. It
        /// appends the first point to the caller's list to close it, so the passed list grows by
        /// one on every call.
        /// </summary>
        public static Point GetPolylabelPoint(List<Point> polygonPoints, double precision = 0.0005)
        {
            polygonPoints.Add(polygonPoints.First());

            /// Surface ordered by distance from the center hint : can be VERY switched to be ordered by max surface positive distance
            var cellList = new SortedList<Cell,Cell>();

            double xmin = 0;
            double ymin = 0;
            double xmax = 0;
            double ymax = 0;


            for (int i = 0; i < polygonPoints.Count; i++)
            {
                var p = polygonPoints[i];

                if (i == 0 || p.X < xmin)
                    xmin = p.X;
                if (i == 0 || p.Y < ymin)
                    ymin = p.Y;
                if (i == 0 || p.X > xmax)
                    xmax = p.X;
                if (i == 0 || p.Y > ymax)
                    ymax = p.Y;
            }


            var width = xmax - xmin;
            var height = ymax - ymin;
            // Starting cells are squares sized to the shorter side. For a 4 by 2 box, cellSize is
            // 2, giving cells centred at (1,1) and (3,1) with half-length 1.
            var cellSize = Math.Min(width, height);
            var halfCellSize = cellSize / 2;

            // No cell size mean : no points / no surface
            if (cellSize == 0)
            {
                return new Point(0,0);
            }

            // Split polygon into cells
            for (var x = xmin; x < xmax; x+= cellSize) 
            {
                for (var y = ymin; y < ymax; y+= cellSize) 
                {
                    // Cells are keyed by themselves; because Cell.CompareTo never returns 0, equal
                    // distances never collide as duplicate keys.
                    var c = new Cell(x + halfCellSize, y + halfCellSize, halfCellSize, polygonPoints);
                    cellList.Add(c,c);
                }
            }

            // The centroid and the bounding-box centre seed the best guess, so pruning works from
            // the first popped cell.
            Cell best = Cell.GetCentroidCell(polygonPoints);

            var bboxCell = new Cell(xmin + width / 2, ymin + height / 2, 0, polygonPoints);
            if (bboxCell.Distance > best.Distance)
            {
                best = bboxCell;
            }

            while (cellList.Any()) 
            {
                // Index 0 holds the cell whose centre is farthest inside the polygon, because the
                // sort is by descending Distance.
                var cell = cellList.Keys[0];
                cellList.RemoveAt(0);

                if (cell.Distance > best.Distance)
                    best = cell;

                // Max bounds any distance reachable inside the cell, so a cell that cannot beat
                // best by more than precision is dropped without splitting.
                if (cell.Max - best.Distance <= precision)
                    continue;

                // Divide this cell
                // Expand cells, if there remining ones to treat
                halfCellSize = cell.HalfLength / 2;

                // We clone the base cell with the difference on X and Y
                // this is "using it throught an Immutable way"
                var c1 = new Cell(cell.X - halfCellSize, cell.Y - halfCellSize, halfCellSize, polygonPoints);
                // The four quadrants of the parent cell, each with half the parent's half-length.
                var c2 = new Cell(cell.X + halfCellSize, cell.Y - halfCellSize, halfCellSize, polygonPoints);
                var c3 = new Cell(cell.X - halfCellSize, cell.Y + halfCellSize, halfCellSize, polygonPoints);
                var c4 = new Cell(cell.X + halfCellSize, cell.Y + halfCellSize, halfCellSize, polygonPoints);

                cellList.Add(c1,c1);
                cellList.Add(c2,c2);
                cellList.Add(c3,c3);
                cellList.Add(c4,c4);
            }

            return new Point(best.X, best.Y);
        }
    }


    /// <summary>
    /// Square search cell for the pole search, with its centre's signed distance to the polygon and
    /// an upper bound for any point inside it.
    /// </summary>
    public class Cell : IComparable<Cell>
    {
        private static readonly double Sqrt2 = Math.Sqrt(2);
        
        public double X { get; private set; }
        public double Y { get; private set; }
        public double HalfLength { get; private set; }
        
        public List<Point> ClosedPolygonPoints { get; private set; }
        /// <summary>
        /// Upper bound on Distance anywhere in the cell.
        /// </summary>
        public double Max { get; private set; }
        public double Distance { get; private set; }
        
        /// <summary>
        /// The polygon must be closed, with its first point repeated at the end, for the distance
        /// and inside test to cover every edge.
        /// </summary>
        public Cell(double x, double y, double halfLength, List<Point> closedPolygonPoints ) 
        {
            this.X = x;
            this.Y = y;
            this.HalfLength = halfLength;
            this.ClosedPolygonPoints = closedPolygonPoints;
            this.Distance = PointToPolygonDist(x, y, closedPolygonPoints);
            // No point in a square lies farther from its centre than half the diagonal, HalfLength
            // times √2; for example, HalfLength 1 gives Max = Distance + 1.414.
            this.Max = Distance + HalfLength * Sqrt2;
        }

        /// <summary>
        /// Signed distance to the nearest edge: positive inside, negative outside, 0 on an edge.
        /// </summary>
        private double PointToPolygonDist(double x, double y, List<Point> closedPolygonPoints)
        {
            bool inside = false;
            double minDistSq = double.PositiveInfinity;

            // Pairs each vertex j with the previous one i, wrapping from the last to the first.
            for (int i = closedPolygonPoints.Count - 1, j = 0; j < closedPolygonPoints.Count; i = j++)
            {
                var a = closedPolygonPoints[j];
                var b = closedPolygonPoints[i];

                // Ray casting: each edge that straddles y and crosses the horizontal ray to the
                // right of x flips inside.
                if ((a.Y > y != b.Y > y) &&
                (x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X))
                    inside = !inside;
  
                minDistSq = Math.Min(minDistSq, GetSegDistSq(x, y, a, b));																// distance from point to a segment
            }

            return minDistSq == 0 ? 0 : ((inside ? 1 : -1) * Math.Sqrt(minDistSq));
        }
        
        /// <summary>
        /// Squared distance from (px,py) to segment p1-p2.
        /// </summary>
        private double GetSegDistSq(double px, double py, Point p1, Point p2)
        {
            // Return minimum distance between line segment vw and point p
            var x = p1.X;  // start of line segment
            var y = p1.Y;

            var vx = p2.X - x; // vector of line segment
            var vy = p2.Y - y;

            if (vx != 0 || vy != 0)
            {
                // t is the projection of p onto the segment as a fraction of its length: t ≤ 0
                // keeps p1, t > 1 uses p2, and values between give the perpendicular foot.
                var t = (((px - x) * vx) + ((py - y) * vy)) /
                    ((vx * vx) + (vy * vy));

                if (t > 1)
                {
                    x = p2.X;
                    y = p2.Y;
                }
                else if (t > 0)
                {
                    // intersection point of line perpendicular to this one and crossing p
                    x += vx * t;
                    y += vy * t;
                }
            }

            vx = px - x;
            vy = py - y;

            return vx * vx + vy * vy;
        }

        // get polygon centroid
        public static Cell GetCentroidCell(List<Point> closedPolygonPoints)
        {
            // Shoelace centroid: f is twice the signed area of each vertex triangle with the
            // origin.
            double x = 0;
            double y = 0;
            double area = 0;
            var points = closedPolygonPoints;
            for (int i = closedPolygonPoints.Count - 1, j = 0; j < closedPolygonPoints.Count; i = j++)
            {
                var p1 = points[j];
                var p2 = points[i];
                var f = p1.X * p2.Y - p2.X * p1.Y;
                x += (p1.X + p2.X) * f;
                y += (p1.Y + p2.Y) * f;
                // area collects 6A, where A is the signed polygon area, which is the divisor the
                // centroid formula needs; the sign cancels in x/area and y/area.
                area += f * 3;
            }

            // A zero area, as in collinear points, falls back to the first vertex.
            if (area == 0)
                return new Cell(points[0].X, points[0].Y, 0, closedPolygonPoints);
            return new Cell(x / area, y / area, 0, closedPolygonPoints);
        }

        /// <summary>
        /// Sorts by descending Distance and never returns 0, so equal cells still get distinct
        /// places in a SortedList.
        /// </summary>
        public int CompareTo(Cell other) => this.Distance > other.Distance ? -1 : 1;
    }
}
