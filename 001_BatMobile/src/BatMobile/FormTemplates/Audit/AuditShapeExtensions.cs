/*
 * Builds Xamarin.Forms shapes for audit markers drawn in a square of side shapeWidth inset by
 * margin. GetShapeDrawingData maps each AuditShape to its vertex list and rotation, computed on
 * the inner square and then shifted by margin. GetMainShapeTemplate turns polygonal shapes into a
 * closed Path through those vertices and draws everything else as a circle.
 */
using BatMobile.Skeleton;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace BatMobile.FormTemplates.Audit
{
    public static class AuditShapeExtensions
    {
        private static List<Point> GetPerfectPolygonPoints(double shapeWidth, int polygonLevel, double margin)
        {
            // Fewer than two vertices cannot form a polygon, so such levels throw
            // ArgumentOutOfRangeException.
            if (polygonLevel < 2)
            {
                throw new ArgumentOutOfRangeException("Bien essayé mais au moins 2 pour le niveau du polygone s'il te plaît");
            }

            // Vertices lie on the circle inscribed in the inner square: its radius is half the
            // inner width and it is centered in that square.
            var innerWidth = shapeWidth - (margin * 2);
            var radius = innerWidth / 2;
            var center = new Point(innerWidth / 2, innerWidth / 2);
            var angles = new List<double>();
            for (var i = 0; i < polygonLevel; i++)
            {
                var step = (2 * Math.PI) / polygonLevel;
                // Start to draw at the very top of the shape (thus "-Pi / 2")
                angles.Add(-(Math.PI / 2) + i * step);
            }
            // Example: shapeWidth 100, margin 10 and level 4 give innerWidth 80, radius 40, center
            // (40,40), angles -90, 0, 90 and 180 degrees, and points (40,0), (80,40), (40,80),
            // (0,40), shifted to (50,10), (90,50), (50,90), (10,50).
            var points = angles
                .Select(rad => new Point((Math.Cos(rad) * radius) + center.X, (Math.Sin(rad) * radius) + center.Y))
                .Select(pt => pt.Offset(margin, margin))
                .ToList();
            return points;
        }

        private static List<Point> GetParallelogramPoints(double shapeWidth, double widthPercentage, double margin)
        {
            var innerWidth = shapeWidth - (margin * 2);

            // widthPercentage is the horizontal slant as a share of innerWidth: with innerWidth
            // 100 and 0.25, the corners are (25,0), (100,0), (75,100), (0,100), clockwise from the
            // top left.
            var points = new List<Point>()
            {
                new Point(widthPercentage * innerWidth, 0),
                new Point(innerWidth, 0),
                new Point(innerWidth - (widthPercentage * innerWidth), innerWidth),
                new Point(0, innerWidth),
            };
            var translatedPoints = points.Select(pt => pt.Offset(margin, margin)).ToList();
            return translatedPoints;
        }

        private static Shape GetPerfectPolygonShapeView(AuditShape shape, double shapeWidth, double margin, bool isFocused = false)
        {
            // Rotation comes from GetShapeDrawingData, so Hexagon and Hexagon2 share vertices and
            // differ only by the 90 degree turn set here.
            var (points, baseRotation) = GetShapeDrawingData(shape, shapeWidth, margin);
            var pathSegments = new PathSegmentCollection();
            // The first point becomes StartPoint and every later one becomes a line segment;
            // IsClosed draws the last edge back to the start.
            foreach (var pt in points.Skip(1).ToList())
            {
                pathSegments.Add(new LineSegment(pt));
            }
            var path = new Path
            {
                Data = new PathGeometry()
                {
                    Figures = new PathFigureCollection()
                    {
                        new PathFigure()
                        {
                            IsClosed = true,
                            StartPoint = points.First(),
                            Segments = pathSegments,
                        }
                    }
                },
                Rotation = baseRotation,
            };
            return path;
        }

        private static Shape GetParallelogramShapeView(AuditShape shape, double shapeWidth, double margin)
        {
            // Builds the same path as the polygon view but applies no rotation.
            var (points, _) = GetShapeDrawingData(shape, shapeWidth, margin);
            var pathSegments = new PathSegmentCollection();
            foreach (var pt in points.Skip(1).ToList())
            {
                pathSegments.Add(new LineSegment(pt));
            }
            var path = new Path
            {
                Data = new PathGeometry()
                {
                    Figures = new PathFigureCollection()
                    {
                        new PathFigure()
                        {
                            IsClosed = true,
                            StartPoint = points.First(),
                            Segments = pathSegments,
                        }
                    }
                },
            };
            return path;
        }

        private static Shape GetEllipseShape(double shapeWidth, double margin)
        {
            var innerWidth = shapeWidth - (margin * 2);
            // The ellipse is a circle of radius innerWidth / 2 centered in the inset square,
            // matching the circle the polygons' vertices lie on.
            return new Path
            {
                Data = new EllipseGeometry(new Point((innerWidth / 2) + margin, (innerWidth / 2) + margin), innerWidth / 2, innerWidth / 2),
            };
        }

        private static List<Point> GetSquareDrawingData(double shapeWidth, double margin)
        {
            var innerWidth = shapeWidth - (margin * 2);
            // Corners run clockwise from the top left and fill the whole inner square before the
            // margin shift.
            var points = new List<Point>()
            {
                new Point(0, 0),
                new Point(innerWidth, 0),
                new Point(innerWidth, innerWidth),
                new Point(0, innerWidth),
            };
            var translatedPoints = points.Select(pt => pt.Offset(margin, margin)).ToList();
            return translatedPoints;
        }

        private static Shape GetShapeTemplate(this AuditShape shape, double shapeWidth, double margin)
        {
            switch (shape)
            {
                // Every vertex-based shape, Parallelogram included, goes through the polygon view,
                // which fetches its points from GetShapeDrawingData.
                case AuditShape.Square:
                case AuditShape.Diamond:
                case AuditShape.Hexagon:
                case AuditShape.Hexagon2:
                case AuditShape.Parallelogram:
                case AuditShape.Pentagon:
                    return GetPerfectPolygonShapeView(shape, shapeWidth, margin);
                case AuditShape.Circle:
                // Circle and any unlisted value are drawn as a circle.
                default:
                    return GetEllipseShape(shapeWidth, margin);
            }
        }

        public static Shape GetMainShapeTemplate(this AuditShape shape, double shapeWidth, double margin) => shape.GetShapeTemplate(shapeWidth, margin);

        public static (List<Point> Points, double RotationInDegrees) GetShapeDrawingData(this AuditShape shape, double shapeWidth, double margin = 0)
        {
            switch (shape)
            {
                case AuditShape.Square:
                    return (GetSquareDrawingData(shapeWidth, margin), 0);
                case AuditShape.Diamond:
                    return (GetPerfectPolygonPoints(shapeWidth, 4, margin), 0);
                case AuditShape.Hexagon:
                    return (GetPerfectPolygonPoints(shapeWidth, 6, margin), 90);
                case AuditShape.Hexagon2:
                    return (GetPerfectPolygonPoints(shapeWidth, 6, margin), 0);
                case AuditShape.Parallelogram:
                    return (GetParallelogramPoints(shapeWidth, 0.25, margin), 0);
                case AuditShape.Pentagon:
                    return (GetPerfectPolygonPoints(shapeWidth, 5, margin), 0);
                case AuditShape.Circle:
                    // Circle yields only its center point, computed from the full shapeWidth
                    // without the margin.
                    return (new List<Point>() { new Point(shapeWidth / 2, shapeWidth / 2) }, 0);
                default:
                    // Unlisted shapes return null points, so callers must handle a null list.
                    return (null, 0);
            }
        }
    }
}
