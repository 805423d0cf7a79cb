using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
	public static class Intersect
	{
		/// <summary>Where the ray (or, when ray is false, the whole line) meets the plane; null when parallel.</summary>
		public static Point RayToPlaneIntersection3D(Point origin, Vector direction, Vector normal, Point planePoint, bool ray)
		{
			double along = Geo.Dot(direction, normal);
			if (Compare.ZR(along))
				return null;
			double t = Geo.Dot(planePoint - origin, normal) / along;
			if (ray && t < 0.0)
				return null;
			return origin + direction * t;
		}

		/// <summary>The 0 to 2 points where the line through two points meets the circle, in XY.</summary>
		public static void IntersectLineToCircle2D(Point linePoint1, Point linePoint2, Point center, double radius, ref List<Point> points)
		{
			points = new List<Point>();
			double dx = linePoint2.X - linePoint1.X, dy = linePoint2.Y - linePoint1.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (Compare.ZR(length))
				return;
			dx /= length;
			dy /= length;
			double along = (center.X - linePoint1.X) * dx + (center.Y - linePoint1.Y) * dy;
			var foot = new Point(linePoint1.X + dx * along, linePoint1.Y + dy * along, linePoint1.Z);
			double distance = Geo.GetDistanceBeetveenTwoPoints2D(foot, center);
			if (Compare.EQ(distance, radius))
				points.Add(foot);
			else if (distance < radius)
			{
				double half = Math.Sqrt(radius * radius - distance * distance);
				points.Add(new Point(foot.X - dx * half, foot.Y - dy * half, foot.Z));
				points.Add(new Point(foot.X + dx * half, foot.Y + dy * half, foot.Z));
			}
		}
	}
}
