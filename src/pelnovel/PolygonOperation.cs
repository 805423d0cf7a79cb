/*
 * Finds a polygon's winding in XY from the sign of its shoelace sum, where a negative sum means
 * clockwise.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
	public static class PolygonOperation
	{
		/// <summary>True for a clockwise polygon in XY.</summary>
		public static bool GetPolygonOrientation(List<Point> polygon)
		{
			double doubleArea = 0.0;
			for (int i = 0; i < polygon.Count; i++)
			{
				// The modulo pairs the last point with the first, closing the polygon.
				Point point = polygon[i], next = polygon[(i + 1) % polygon.Count];
				doubleArea += point.X * next.Y - next.X * point.Y;
			}
			// For example, (0,0), (0,1), (1,1) sum to -1, which is clockwise.
			return doubleArea < 0.0;
		}
	}
}
