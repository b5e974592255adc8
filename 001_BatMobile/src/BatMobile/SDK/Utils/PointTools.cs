/*
 * Geometry helpers for plan drawings in Xamarin.Forms points. They map a point through a SkiaSharp
 * matrix into the unit square, convert between relative 0–1 and absolute coordinates for a size,
 * and measure polyline length and polygon area using a plan scale. They also find a polyline's
 * midpoint and a polygon's label point. MeasureDistance and GetCenterPolyline build on the
 * per-segment MeasurePixelDistance, and GetPolyLabelPoint drains a sorted queue of Cell objects.
 * SKMatrixExtensions adds an all-zero test for matrices.
 */
using SolbeRia.PCL.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils
{
    public static class PointTools
    {
        /// <summary>
        /// Returns the mapped point and a flag that is true outside the closed unit square, so (1,
        /// 0.5) is inside and (1.01, 0.5) is out. A null matrix throws.
        /// </summary>
        public static (Point, bool) TransformedPosition(this Point position, SKMatrix? matrix)
        {
            if (matrix != null)
            {
                var transformedPoint = matrix.Value.MapPoint(position.ToSKPoint()).ToFormsPoint();

                var isOut = !(transformedPoint.X >= 0 && transformedPoint.X <= 1 && transformedPoint.Y >= 0 && transformedPoint.Y <= 1);

                return (transformedPoint, isOut);
            }

            throw new ArgumentNullException("No matrix");
        }

        public static SKMatrix Inverted(this SKMatrix matrix)
        {
            // The method works on a copy of the struct, so the caller's matrix is left unchanged.
            var invertedMatrix = matrix;
            invertedMatrix.TryInvert(out invertedMatrix);
            return invertedMatrix;
        }

        /// <summary>
        /// Uses the shoelace formula. It closes the ring by repeating the first point, sums
        /// X[i]*Y[i+1] and Y[i]*X[i+1], halves the difference and divides by the squared scale,
        /// because area grows with length squared. For the unit square (0,0),(1,0),(1,1),(0,1), x=2
        /// and x2=0, so the area is 1, or 0.25 at planScale 2. An empty sequence throws from First.
        /// </summary>
        public static double MeasuringSurface(this IEnumerable<Point> points, double planScale)
        {
            if (planScale > 0)
            {
                var points2 = new List<Point>(points);
                points2.Add(points.First());

                double x = 0;
                double x2 = 0;

                for (int i = 0; i < points2.Count - 1; i++)
                {
                    x += (points2[i].X * points2[i + 1].Y);
                }

                for (int i = 0; i < points2.Count - 1; i++)
                {
                    x2 += (points2[i].Y * points2[i + 1].X);
                }

                var result = (x - x2) / 2;

                var scale = planScale * planScale;

                // Abs makes the result the same for clockwise and counter-clockwise point order.
                return Math.Abs(result / scale);
            }
            else
            {
                return 0;
            }
        }

        public static double MeasureDistance(this IEnumerable<Point> points, double planScale)
        {
            if (planScale > 0)
            {
                // Pixel length divided by planScale gives plan units, so 200 pixels at scale 50 is
                // 4, and a scale of zero or below gives 0.
                return points.MeasurePixelDistance() / planScale;
            }
            else
            {
                return 0;
            }
        }

        public static double MeasurePixelDistance(this IEnumerable<Point> points)
        {
            var distance = 0.0;

            var pointList = points.ToList();

            // Sums the lengths of consecutive segments without closing the ring, and fewer than
            // two points give 0.
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                distance += pointList[i].MeasurePixelDistance(pointList[i + 1]);
            }

            return distance;
        }

        public static double MeasurePixelDistance(this Point point1, Point point2)
        {
            // The difference is narrowed to float before its Length is taken.
            var vector = new SolbeRia.Annotations.Utils.Vector(
                (float)(point1.X - point2.X), (float)(point1.Y - point2.Y));

            return vector.Length();
        }

        public static Point GetCenterPolyline(this IEnumerable<Point> points)
        {
            // Walks the segments until the running length would pass half the total, then
            // interpolates within that segment. For (0,0),(4,0),(4,2) the length is 6 and half is
            // 3; the first segment of 4 already passes 3, so the fraction 3/4 gives (3,0).
            var TotalDistance = points.MeasurePixelDistance();

            var halfDistance = TotalDistance / 2;
            var currentDistance = 0.0;
            var index = 0;
            var currentMeasure = 0.0;

            // Count and ElementAt enumerate the sequence again on each pass, so it must yield the
            // same points every time.
            for (int i = 0; i < points.Count() - 1; i++)
            {
                currentMeasure = points.ElementAt(i).MeasurePixelDistance(points.ElementAt(i + 1));

                if (currentDistance + currentMeasure > halfDistance)
                {
                    index = i;
                    break;
                }
                else
                {
                    currentDistance += currentMeasure;
                }
            }

            // At least two points are needed, because index + 1 is read here.
            var point1 = points.ElementAt(index);
            var point2 = points.ElementAt(index + 1);

            // This is the fraction of the chosen segment still needed to reach half the total
            // length.
            var segmentAliquot = (halfDistance - currentDistance) / currentMeasure;

            return new Point(((point2.X - point1.X) * segmentAliquot) + point1.X,
                ((point2.Y - point1.Y) * segmentAliquot) + point1.Y);
        }

        public static Point ToAbsolut(this Point point, Size size)
        {
            // Scales relative 0–1 coordinates up to the given size.
            return new Point(point.X * size.Width, point.Y * size.Height);
        }

        public static IEnumerable<Point> ToAbsolut(this IEnumerable<Point> points, Size size)
        {
            // Both list overloads materialise with ToList, so the conversion runs once and not on
            // every enumeration.
            return points.Select((Point point) => ToAbsolut(point, size)).ToList();
        }

        public static Point ToRelative(this Point point, Size size)
        {
            // Dividing by a zero width or height gives infinite or NaN coordinates.
            return new Point(point.X / size.Width, point.Y / size.Height);
        }

        public static IEnumerable<Point> ToRelative(this IEnumerable<Point> points, Size size)
        {
            return points.Select((Point point) => ToRelative(point, size)).ToList();
        }

        /// <summary>
        /// Searches for an interior label point by grid refinement. Cells are queued in Cell's sort
        /// order and the first key is processed next. A cell is split into four until its Max
        /// exceeds the best Distance by no more than precision.
        /// </summary>
        public static Point GetPolyLabelPoint(this IEnumerable<Point> points, double precision = 0.1)
        {
            var polygon = points.ToList();

            // Closes the ring so the bounding-box loop and every Cell see the last edge back to
            // the first point.
            polygon.Add(polygon.First());

            var cellQueue = new SortedList<Cell, Cell>();

            // find the bounding box of the outer ring
            var minX = 0d;
            var minY = 0d;
            var maxX = 0d;
            var maxY = 0d;
            for (int i = 0; i < polygon.Count; i++)
            {
                Point p = polygon[i];
                if (i == 0 || p.X < minX) minX = p.X;
                if (i == 0 || p.Y < minY) minY = p.Y;
                if (i == 0 || p.X > maxX) maxX = p.X;
                if (i == 0 || p.Y > maxY) maxY = p.Y;
            }

            var width = maxX - minX;
            var height = maxY - minY;
            // The initial cell side is the smaller box dimension. A 10 by 4 box gives halfCell 2
            // and cells at x = 0, 4 and 8 in one row, because y = 4 is not below maxY.
            var minSize = Math.Min(width, height);
            var halfCell = minSize / 2;

            // a special case for degenerate polygons
            if (minSize == 0)
            {
                // A zero-width or zero-height box returns the origin, not a point on the shape.
                return new Point(0, 0);
            }

            // cover polygon with initial cells
            for (double x = minX; x < maxX; x += minSize)
            {
                for (double y = minY; y < maxY; y += minSize)
                {
                    var cell = new Cell(x + halfCell, y + halfCell, halfCell, polygon);
                    // SortedList throws on a duplicate key, so Cell's comparison must tell any two
                    // queued cells apart.
                    cellQueue.Add(cell, cell);
                }
            }

            // take centroid as the first best guess
            var bestCell = Cell.GetCentroidCell(polygon);

            // For rectangles the centroid cell is returned directly, skipping the search.
            if (GeometryHelper.IsRect(points))
            {
                return new Point(bestCell.X, bestCell.Y);
            }

            // second guess: bounding box centroid
            var bboxCell = new Cell(minX + width / 2, minY + height / 2, 0, polygon);
            if (bboxCell.Distance > bestCell.Distance)
            {
                bestCell = bboxCell;
            }

            while (cellQueue.Any())
            {
                // pick the most promising cell from the queue
                var cell = cellQueue.Keys[0];
                // The loop ends once every queued cell has been either pruned or split.
                cellQueue.RemoveAt(0);

                // update the best cell if we found a better one
                if (cell.Distance > bestCell.Distance)
                {
                    bestCell = cell;
                }

                // do not drill down further if there's no chance of a better solution
                if (cell.Max - bestCell.Distance <= precision)
                {
                    continue;
                }

                // split the cell into four cells
                halfCell = cell.HalfLength / 2;
                var cell1 = new Cell(cell.X - halfCell, cell.Y - halfCell, halfCell, polygon);
                var cell2 = new Cell(cell.X + halfCell, cell.Y - halfCell, halfCell, polygon);
                var cell3 = new Cell(cell.X - halfCell, cell.Y + halfCell, halfCell, polygon);
                var cell4 = new Cell(cell.X + halfCell, cell.Y + halfCell, halfCell, polygon);

                cellQueue.Add(cell1, cell1);
                cellQueue.Add(cell2, cell2);
                cellQueue.Add(cell3, cell3);
                cellQueue.Add(cell4, cell4);
            }

            return new Point(bestCell.X, bestCell.Y);
        }
    }

    public static class SKMatrixExtensions
    {
        /// <summary>
        /// True only when every value in the matrix is exactly 0, as in default(SKMatrix).
        /// </summary>
        public static bool IsZero(this SKMatrix matrix) => matrix.Values.All((float v) => v == 0.0f);
    }
}
