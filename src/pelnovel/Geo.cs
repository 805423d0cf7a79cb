/*
 * Point and vector helpers over Tekla geometry: distances in 3D or in XY only, equality within
 * Compare's tolerance, corner and midpoint points, a coordinate system built from a polygon, a
 * point's projection onto a line, and turning or moving a point along a direction. Tekla's Vector
 * derives from Point, so Dot, which takes Points, is also given Vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
	/// <summary>Geometry helpers on Tekla points.</summary>
	public static class Geo
	{
		public static List<Point> ConvertPolygon(Tekla.Structures.Model.RebarGeometry rebarGeometry) => ConvertPolygon(rebarGeometry.Shape);

		public static List<Point> ConvertPolygon(PolyLine polyLine) => polyLine.Points.Cast<Point>().ToList();

		/// <summary>
		/// True when the points are less than 0.0001 apart.
		/// </summary>
		public static bool CompareTwoPoints3D(Point a, Point b) => Compare.ZR(GetDistanceBeetveenTwoPoints3D(a, b));

		/// <summary>
		/// Ignores Z, so (0,0,0) and (0,0,5) compare equal.
		/// </summary>
		public static bool CompareTwoPoints2D(Point a, Point b) => Compare.ZR(GetDistanceBeetveenTwoPoints2D(a, b));

		public static Vector GetVectorLineSegment(Point a, Point b) => new Vector(b - a);

		public static double GetDistanceBeetveenTwoPoints3D(Point a, Point b) => Distance.PointToPoint(a, b);

		public static double GetDistanceBeetveenTwoPoints2D(Point a, Point b) => GetVectorLength2D(b.X - a.X, b.Y - a.Y);

		/// <summary>
		/// The result takes each coordinate's minimum separately, so it need not be either point:
		/// (0,5,1) and (3,2,4) give (0,2,1).
		/// </summary>
		public static Point GetSmallest(Point a, Point b) => new Point(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));

		public static Point GetBiggest(Point a, Point b) => new Point(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));

		public static Point GetCenterPoint3D(Point a, Point b) => new Point((a.X + b.X) / 2.0, (a.Y + b.Y) / 2.0, (a.Z + b.Z) / 2.0);

		/// <summary>
		/// From the first point along the direction to the second, turned counter-clockwise by the angle (radians), at
		/// the distance, or without one at the two points' distance.
		/// </summary>
		public static Point GetPointByAngleDistance2D(Point from, Point toward, double angle, double? distance = null)
		{
			// Atan2 gives the heading from the first point to the second, and adding the angle
			// turns it counter-clockwise. For example, from (0,0) toward (10,0) with angle π/2 and
			// no distance, the direction is π/2, the length is 10 and the result is (0,10).
			double direction = Math.Atan2(toward.Y - from.Y, toward.X - from.X) + angle;
			double length = distance ?? GetDistanceBeetveenTwoPoints2D(from, toward);
			// Z comes from the first point only, so the result stays in that point's horizontal
			// plane.
			return new Point(from.X + Math.Cos(direction) * length, from.Y + Math.Sin(direction) * length, from.Z);
		}

		internal static double Dot(Point a, Point b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

		public static double GetVectorLength2D(Point point) => GetVectorLength2D(point.X, point.Y);

		public static double GetVectorLength2D(double x, double y) => Math.Sqrt(x * x + y * y);

		/// <summary>Origin at the first point, X along the first edge, Y in the polygon's plane toward its next point off that edge.</summary>
		public static CoordinateSystem GetCoordinateSystemFromPolygon(List<Point> polygon)
		{
			Vector axisX = GetVectorLineSegment(polygon[0], polygon[1]);
			// The first edge's squared length is used to remove each later point's component along
			// X. The first two points must be apart, or this is zero.
			double lengthX2 = Dot(axisX, axisX);
			foreach (Point point in polygon.Skip(2))
			{
				Vector toPoint = GetVectorLineSegment(polygon[0], point);
				// Subtracting the projection onto X leaves only the part perpendicular to it. For
				// example, with points (0,0,0), (10,0,0), (20,0,0), (10,5,0), the third point
				// gives a zero vector and is skipped, and the fourth gives Y = (0,5,0).
				var axisY = new Vector(toPoint - axisX * (Dot(toPoint, axisX) / lengthX2));
				if (Compare.GT(axisY.GetLength(), 0.0))
					return new CoordinateSystem(new Point(polygon[0]), axisX, axisY);
			}
			// This is reached when every point lies on the first edge's line. A vertical edge then
			// gets global X as Y, and any other edge gets Z × axisX, which is horizontal and
			// perpendicular to it.
			Vector perpendicular = Parallel.VectorToVector(axisX, new Vector(0, 0, 1)) ? new Vector(1, 0, 0) : new Vector(0, 0, 1).Cross(axisX);
			return new CoordinateSystem(new Point(polygon[0]), axisX, perpendicular);
		}

		public static Point GetClosestPointBetweenPointAndLineSegment3D(Point point, LineSegment segment, bool withinSegment) =>
			GetClosestPointBetweenPointAndLineSegment3D(point, segment.Point1, segment.Point2, withinSegment);

		public static Point GetClosestPointBetweenPointAndLineSegment3D(Point point, Point start, Point end, bool withinSegment)
		{
			Vector along = GetVectorLineSegment(start, end);
			double length2 = Dot(along, along);
			// A zero-length segment gives a copy of its start.
			if (Compare.ZR(length2))
				return new Point(start);
			Point toPoint = point - start;
			// t is the position along the line, 0 at the start and 1 at the end. For example,
			// start (0,0,0), end (10,0,0) and point (15,3,0) give t = 1.5: (10,0,0) when clamped
			// to the segment, or (15,0,0) without.
			double t = Dot(toPoint, along) / length2;
			if (withinSegment)
				t = Math.Max(0.0, Math.Min(1.0, t));
			return start + along * t;
		}

		/// <summary>The angle at the first point between the other two, in radians.</summary>
		public static double GetAngle3D(Point at, Point b, Point c) => GetVectorLineSegment(at, b).GetAngleBetween(GetVectorLineSegment(at, c));

		public static Point MovePointOnLine(Point from, Point toward, double distance)
		{
			Vector direction = GetVectorLineSegment(from, toward);
			// Normalizing makes the distance the real distance moved; the second point only sets
			// the direction, and a negative distance moves away from it.
			direction.Normalize();
			return from + direction * distance;
		}
	}
}
