/*
 * Breaks a Tekla reinforcing bar into straight segments, each with a length, a rotation angle and
 * a bending angle, and records which segments are longest in plan and in 3D. The constructor wraps
 * the hooked and unhooked geometries in the nested RebarGeometry and parses the bar diameter from
 * its size text. It then runs a fixed pipeline: PrepareCircleGeometry, CreateSegments,
 * CorrectLengthsByDiameter, UpdateHooks, the diameter and rounding adjustments,
 * UpdateCircleSegments and FindLongestSegments. Each step reads and rewrites the shared segment
 * list and the RotationXAngles and BendingYAngles lists, which CreateSegments fills with one entry
 * per segment, so the steps must run in this order. Most geometric work happens in local
 * coordinate systems opened with SetPlane and closed again before each method returns.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace pelnovel
{
	public partial class RebarInfo : List<RebarInfo.Segment>
	{
		public partial class RebarGeometry : List<Point>
		{
			/// <summary>
			/// Bend radii from the Tekla geometry. The index arithmetic in this file treats entry k
			/// as the bend at shape point k + 1. UpdatePoints may remove entries for hook bends.
			/// </summary>
			private ArrayList bendingRadiuses;

			private double diameter;

			private RebarHookData endHook;

			/// <summary>
			/// Twice the bend radius when every bend radius is equal. It is zero when there are no
			/// bends or when the radii differ.
			/// </summary>
			private double mandrelSize;

			private string rebarSize;

			/// <summary>
			/// The hooked polyline. Reverse and UpdatePoints reverse its Points in place.
			/// </summary>
			private PolyLine shape;

			private RebarHookData startHook;

			public ArrayList BendingRadiuses
			{
				get
				{
					return bendingRadiuses;
				}
				private set
				{
					bendingRadiuses = value;
				}
			}

			public double Diameter
			{
				get
				{
					return diameter;
				}
				private set
				{
					diameter = value;
				}
			}

			public RebarHookData EndHook
			{
				get
				{
					return endHook;
				}
				private set
				{
					endHook = value;
				}
			}

			public double MandrelSize
			{
				get
				{
					return mandrelSize;
				}
				private set
				{
					mandrelSize = value;
				}
			}

			public string RebarSize
			{
				get
				{
					return rebarSize;
				}
				private set
				{
					rebarSize = value;
				}
			}

			public PolyLine Shape
			{
				get
				{
					return shape;
				}
				private set
				{
					shape = value;
				}
			}

			public RebarHookData StartHook
			{
				get
				{
					return startHook;
				}
				private set
				{
					startHook = value;
				}
			}

			/// <summary>
			/// Throws ArgumentNullException if any argument is null. Otherwise it copies the
			/// diameter, radii and polyline from the hooked geometry and takes the hook data from
			/// the reinforcement.
			/// </summary>
			public RebarGeometry(Reinforcement reinforcement, Tekla.Structures.Model.RebarGeometry rebarGeometry, Tekla.Structures.Model.RebarGeometry rebarGeometryNoHooks)
			{
				if (reinforcement == null || rebarGeometry == null || rebarGeometryNoHooks == null)
				{
					throw new ArgumentNullException();
				}
				Diameter = rebarGeometry.Diameter;
				BendingRadiuses = rebarGeometry.BendingRadiuses;
				Shape = rebarGeometry.Shape;
				// Both hooks default to NO_HOOK, so reinforcement types not matched below still
				// have hook objects.
				StartHook = new RebarHookData();
				StartHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
				EndHook = new RebarHookData();
				EndHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
				if (BendingRadiuses.Count > 0)
				{
					// The loop stops at the first pair of neighbouring radii that differ beyond
					// Compare's tolerance.
					bool sameRadiuses = true;
					for (int i = 1; i < BendingRadiuses.Count && sameRadiuses; i++)
					{
						if (Compare.NE((double)BendingRadiuses[i - 1], (double)BendingRadiuses[i]))
						{
							sameRadiuses = false;
						}
					}
					if (sameRadiuses)
					{
						// Example: radii 40, 40, 40 give a mandrel of 80. Radii 40 and 60 leave
						// MandrelSize at its default of 0.
						MandrelSize = (double)BendingRadiuses[0] * 2.0;
					}
				}
				else
				{
					MandrelSize = 0.0;
				}
				// Only these four reinforcement types supply hook data. Any other type keeps the
				// NO_HOOK defaults.
				if (reinforcement is SingleRebar)
				{
					SingleRebar singleRebar = reinforcement as SingleRebar;
					StartHook = singleRebar.StartHook;
					EndHook = singleRebar.EndHook;
				}
				else if (reinforcement is RebarGroup)
				{
					RebarGroup rebarGroup = reinforcement as RebarGroup;
					StartHook = rebarGroup.StartHook;
					EndHook = rebarGroup.EndHook;
				}
				else if (reinforcement is RebarMesh)
				{
					RebarMesh rebarMesh = reinforcement as RebarMesh;
					StartHook = rebarMesh.StartHook;
					EndHook = rebarMesh.EndHook;
				}
				else if (reinforcement is CircleRebarGroup)
				{
					CircleRebarGroup circleRebarGroup = reinforcement as CircleRebarGroup;
					StartHook = circleRebarGroup.StartHook;
					EndHook = circleRebarGroup.EndHook;
				}
				// When the hooked and unhooked polylines share an end point, the hook adds no
				// geometry at that end, so its shape is set to NO_HOOK whatever the reinforcement
				// reports.
				List<Point> pointsWithoutHooks = Geo.ConvertPolygon(rebarGeometryNoHooks);
				List<Point> pointsWithHooks = Geo.ConvertPolygon(Shape);
				if (Geo.CompareTwoPoints3D(pointsWithoutHooks.First(), pointsWithHooks.First()))
				{
					StartHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
				}
				if (Geo.CompareTwoPoints3D(pointsWithoutHooks.Last(), pointsWithHooks.Last()))
				{
					EndHook.Shape = RebarHookData.RebarHookShapeEnum.NO_HOOK;
				}
				// Runs after the end-point checks, so it sees the adjusted hook shapes.
				UpdateRebarHooks(reinforcement);
				// The list itself holds the hooked polyline points, in Shape order.
				AddRange(Shape.Points.ToArray().Cast<Point>().ToList());
			}

			/// <summary>
			/// Reverses the point list and Shape.Points and swaps the two hooks. BendingRadiuses
			/// keeps its order.
			/// </summary>
			public virtual void Reverse()
			{
				base.Reverse();
				Shape.Points.Reverse();
				RebarHookData rebarHookData = StartHook;
				StartHook = EndHook;
				EndHook = rebarHookData;
			}

			/// <summary>
			/// Checks the start hook first. It then reverses BendingRadiuses and Shape.Points so
			/// the same index-based check in UpdateRebarHook applies to the end hook, and reverses
			/// both back. Item1 and Item2 report whether a radius was removed at the start and at
			/// the end; RebarInfo.UpdateHooks merges segments based on these flags.
			/// </summary>
			public Tuple<bool, bool> UpdatePoints()
			{
				bool startBendRemoved = UpdateRebarHook(StartHook);
				BendingRadiuses.Reverse();
				Shape.Points.Reverse();
				bool endBendRemoved = UpdateRebarHook(EndHook);
				BendingRadiuses.Reverse();
				Shape.Points.Reverse();
				return new Tuple<bool, bool>(startBendRemoved, endBendRemoved);
			}

			/// <summary>
			/// Removes BendingRadiuses[1] only for a real hook on a polyline of more than three
			/// points whose angle lies in [-180, -90) or (90, 180] degrees. Example: a hook angle
			/// of 135 removes the entry; 90 or -90 does not.
			/// </summary>
			private bool UpdateRebarHook(RebarHookData rebarHook)
			{
				bool result = false;
				if (rebarHook.Shape == RebarHookData.RebarHookShapeEnum.NO_HOOK)
				{
					return result;
				}
				if (Shape.Points.Count > 3 && ((Compare.GE(rebarHook.Angle, -180.0) && Compare.LT(rebarHook.Angle, -90.0)) || (Compare.GT(rebarHook.Angle, 90.0) && Compare.LE(rebarHook.Angle, 180.0))))
				{
					result = true;
					BendingRadiuses.RemoveAt(1);
				}
				return result;
			}
		}

		/// <summary>
		/// A straight leg of the bar. Length holds the computed length, which later steps adjust so
		/// it can differ from the distance between the stored points. The points are the polyline
		/// vertices the leg came from.
		/// </summary>
		[DebuggerDisplay("{Length}, Count = {Count}")]
		public class Segment : List<Point>
		{
			private double length;

			public double Length
			{
				get
				{
					return length;
				}
				set
				{
					length = value;
				}
			}

			/// <summary>
			/// Start of the longest pair of consecutive points, or null when the segment is empty.
			/// </summary>
			public Point MainPoint1
			{
				get
				{
					return GetMainPoint(true);
				}
			}

			/// <summary>
			/// End of that longest pair. It needs at least two points, because with a single point
			/// index 1 is out of range.
			/// </summary>
			public Point MainPoint2
			{
				get
				{
					return GetMainPoint(false);
				}
			}

			public Segment()
			{
				Length = 0.0;
			}

			public Segment(double length)
				: this()
			{
				Length = length;
			}

			public Segment(double length, params Point[] points)
				: this()
			{
				Length = length;
				AddRange(points);
			}

			/// <summary>
			/// Sums the two lengths but keeps only the points of segment1.
			/// </summary>
			public static Segment operator +(Segment segment1, Segment segment2)
			{
				if (segment1 == null || segment2 == null)
				{
					throw new ArgumentNullException();
				}
				return new Segment(segment1.Length + segment2.Length, segment1.ToArray());
			}

			/// <summary>
			/// Returns a new segment, so `base[j] += x` in CorrectLengthsByDiameter replaces the
			/// list entry instead of changing the existing segment.
			/// </summary>
			public static Segment operator +(Segment segment1, double segment2)
			{
				if (segment1 == null)
				{
					throw new ArgumentNullException();
				}
				return new Segment(segment1.Length + segment2, segment1.ToArray());
			}

			/// <summary>
			/// Compares lengths within Compare's tolerance. A null on either side gives false for
			/// both &lt; and &gt;.
			/// </summary>
			public static bool operator <(Segment segment1, Segment segment2)
			{
				if (segment1 == null || segment2 == null)
				{
					return false;
				}
				return Compare.LT(segment1.Length, segment2.Length);
			}

			public static bool operator >(Segment segment1, Segment segment2)
			{
				if (segment1 == null || segment2 == null)
				{
					return false;
				}
				return Compare.GT(segment1.Length, segment2.Length);
			}

			/// <summary>
			/// Similar means equal length within tolerance and main directions, taken through
			/// MainPoint1 and MainPoint2, that are parallel or opposite. Throws on a null other.
			/// </summary>
			public bool AreSimilar(Segment other)
			{
				if (other == null)
				{
					throw new ArgumentNullException();
				}
				bool result = Compare.EQ(Length, other.Length);
				if (result)
				{
					Vector vector = Geo.GetVectorLineSegment(MainPoint1, MainPoint2);
					Vector vector2 = Geo.GetVectorLineSegment(other.MainPoint1, other.MainPoint2);
					// The angle is in degrees; 0, ±180 and ±360 all count as parallel.
					double angle = vector.GetAngleBetween(vector2) * Constants.RAD_TO_DEG;
					result = Compare.ZR(angle) || Compare.EQ(angle, 180.0) || Compare.EQ(angle, 360.0) || Compare.EQ(angle, -180.0) || Compare.EQ(angle, -360.0);
				}
				return result;
			}

			public void Round(int digits)
			{
				Length = Math.Round(Length, digits);
			}

			/// <summary>
			/// Scans neighbouring point pairs for the longest one. Only a strictly greater distance
			/// replaces the current best, so on ties the earliest pair wins, and if every pair has
			/// zero length, pair 0-1 is used.
			/// </summary>
			private Point GetMainPoint(bool first)
			{
				if (Count == 0)
				{
					return null;
				}
				int longestIndex = 0;
				double longestDistance = 0.0;
				for (int i = 0; i < Count - 1; i++)
				{
					double distance = Geo.GetDistanceBeetveenTwoPoints3D(base[i], base[i + 1]);
					if (Compare.GT(distance, longestDistance))
					{
						longestIndex = i;
						longestDistance = distance;
					}
				}
				return base[first ? longestIndex : (longestIndex + 1)];
			}
		}

		/// <summary>
		/// Selects how the constructor and UpdateCircleSegments finish lengths. RealTeklaLength
		/// adds the bar diameter to segment lengths and reports a circle as a single developed
		/// length.
		/// </summary>
		public enum SummaryType
		{
			RealTeklaLength
		}

		/// <summary>
		/// Decimal places used by CreateSegments and CorrectLengthsByDiameter for legs whose index
		/// has no bend-radius entry. Legs that have an entry keep full precision.
		/// </summary>
		private const int RoundingDigits = 2;

		/// <summary>
		/// Set once by the constructor before any step reads it.
		/// </summary>
		private SummaryType summaryType;

		/// <summary>
		/// Per-segment bending angle in degrees from GetSegmentAngles, within -180..180. Hook
		/// merging and circle handling add or remove entries.
		/// </summary>
		private List<double> bendingYAngles;

		/// <summary>
		/// Replaced by PrepareCircleGeometry for qualifying circle groups.
		/// </summary>
		private RebarGeometry geometry;

		/// <summary>
		/// Index into this list. FindLongestSegments sets both indexes as the last step of
		/// construction.
		/// </summary>
		private int indexOfLongestSegment2D;

		private int indexOfLongestSegment3D;

		/// <summary>
		/// Copied from Geometry. UpdateCircleSegments resets it to 0.
		/// </summary>
		private double mandrelSize;

		/// <summary>
		/// The text the constructor parses into the bar diameter.
		/// </summary>
		private string nominalDiameter;

		private Reinforcement parent;

		/// <summary>
		/// Per-segment rotation angle in degrees. CreateSegments indexes it alongside the segments.
		/// </summary>
		private List<double> rotationXAngles;

		public List<double> BendingYAngles
		{
			get
			{
				return bendingYAngles;
			}
			private set
			{
				bendingYAngles = value;
			}
		}

		public RebarGeometry Geometry
		{
			get
			{
				return geometry;
			}
			private set
			{
				geometry = value;
			}
		}

		public int IndexOfLongestSegment2D
		{
			get
			{
				return indexOfLongestSegment2D;
			}
			private set
			{
				indexOfLongestSegment2D = value;
			}
		}

		public int IndexOfLongestSegment3D
		{
			get
			{
				return indexOfLongestSegment3D;
			}
			private set
			{
				indexOfLongestSegment3D = value;
			}
		}

		/// <summary>
		/// Throws if the stored index is not below Count.
		/// </summary>
		public Segment LongestSegment2D => base[IndexOfLongestSegment2D];

		public Segment LongestSegment3D => base[IndexOfLongestSegment3D];

		public double MandrelSize
		{
			get
			{
				return mandrelSize;
			}
			private set
			{
				mandrelSize = value;
			}
		}

		public string NominalDiameter
		{
			get
			{
				return nominalDiameter;
			}
			private set
			{
				nominalDiameter = value;
			}
		}

		public Reinforcement Parent
		{
			get
			{
				return parent;
			}
			private set
			{
				parent = value;
			}
		}

		public List<double> RotationXAngles
		{
			get
			{
				return rotationXAngles;
			}
			private set
			{
				rotationXAngles = value;
			}
		}

		/// <summary>
		/// Returns the length to add to a leg's chord for one bend, where angle is the deflection
		/// in radians between the leg directions. Up to 90 degrees the result is half the diameter
		/// over tan of half the interior angle: at 90 degrees tan(45) is 1, so a 20 mm bar gets 10.
		/// Beyond 90 degrees the bend radius enters the formula: at 120 degrees with radius 40 and
		/// diameter 20, tan(30) is 0.577 and the result is 60 - 50 / 0.577, about -26.6.
		/// </summary>
		private static double GetBendCorrection(double diameter, double angle, double radius)
		{
			if (angle <= System.Math.PI / 2.0)
			{
				return diameter / 2.0 / Math.Tan((System.Math.PI - angle) / 2.0);
			}
			return radius + diameter - (radius + diameter / 2.0) / Math.Tan((System.Math.PI - angle) / 2.0);
		}

		/// <summary>
		/// Returns one length per leg of Shape.Points: the chord, plus a GetBendCorrection for the
		/// bend at the leg's start (radius entry i-2) and another for the bend at its end (radius
		/// entry i-1). The first and last legs get one correction each, and a two-point shape gets
		/// its plain length. BendingRadiuses must have an entry for every interior point.
		/// </summary>
		private static IList<double> GetDevelopedLengths(RebarGeometry geometry)
		{
			List<double> list = new List<double>();
			Vector previousVector = null;
			for (int i = 1; i < geometry.Shape.Points.Count; i++)
			{
				Vector vector = new Vector((Point)geometry.Shape.Points[i] - (Point)geometry.Shape.Points[i - 1]);
				double length = vector.GetLength();
				if (previousVector != null)
				{
					double angle = previousVector.GetAngleBetween(vector);
					length += GetBendCorrection(geometry.Diameter, angle, (double)geometry.BendingRadiuses[i - 2]);
				}
				if (i < geometry.Shape.Points.Count - 1)
				{
					Vector nextVector = new Vector((Point)geometry.Shape.Points[i + 1] - (Point)geometry.Shape.Points[i]);
					double angleBetween = vector.GetAngleBetween(nextVector);
					length += GetBendCorrection(geometry.Diameter, angleBetween, (double)geometry.BendingRadiuses[i - 1]);
				}
				list.Add(length);
				previousVector = vector;
			}
			return list;
		}

		/// <summary>
		/// Computes two angles in degrees for the leg, measured in whatever coordinate system is
		/// current. rotationXAngle comes from the leg's projection onto the YZ plane measured
		/// against +Z. bendingYAngle comes from the leg measured against +X.
		/// </summary>
		private static void GetSegmentAngles(LineSegment segment, ref double rotationXAngle, ref double bendingYAngle)
		{
			Point point = segment.Point1;
			Point point2 = segment.Point2;
			Vector vector = new Vector(point2 - point);
			Vector vector2 = new Vector(0.0, 0.0, 1.0);
			double angle = 0.0;
			vector.X = 0.0;
			// A leg along X has no YZ projection, so its rotation is 0.
			if (Compare.EQ(vector.Z, 0.0) && Compare.EQ(vector.Y, 0.0))
			{
				angle = 0.0;
			}
			else
			{
				// Example: direction (0, 1, 0) is 90 degrees from Z. Z cross that projection is
				// (-1, 0, 0), which has a negative X, so the rotation becomes -90.
				angle = vector2.GetAngleBetween(vector) * Constants.RAD_TO_DEG;
				if (Compare.LT(vector.Z, 0.0))
				{
					angle = 180.0 - angle;
				}
				Vector vector3 = vector2.Cross(vector);
				if (Compare.LT(vector3.Z, 0.0) || Compare.LT(vector3.Y, 0.0) || Compare.LT(vector3.X, 0.0))
				{
					angle = 0.0 - angle;
				}
			}
			rotationXAngle = angle;
			vector = new Vector(point2 - point);
			vector2 = new Vector(1.0, 0.0, 0.0);
			// The angle from X is folded into 0..90, mirrored to 90..180 when X is negative, and
			// negated when Z is negative. Example: (-1, 0, -1) gives 135, folds to 45, mirrors to
			// 135 and is negated to -135.
			double angleBetween = vector.GetAngleBetween(vector2);
			angle = angleBetween * Constants.RAD_TO_DEG;
			if (Compare.GT(angle, 90.0))
			{
				angle = 180.0 - angle;
			}
			if (Compare.LT(vector.X, 0.0))
			{
				angle = 180.0 - angle;
			}
			if (Compare.LT(vector.Z, 0.0))
			{
				angle = 0.0 - angle;
			}
			// A negative bending angle also flips the sign of the rotation angle.
			if (Compare.LT(angle, 0.0))
			{
				rotationXAngle = 0.0 - rotationXAngle;
			}
			bendingYAngle = angle;
		}

		/// <summary>
		/// Estimates the axis of a circle or spiral polyline. Item1 is the axis start, Item2 the
		/// unit axis direction, Item3 a unit direction perpendicular to the axis, and Item4 the
		/// axis length.
		/// </summary>
		private static Tuple<Point, Vector, Vector, double> GetSpiralAxis(List<Point> points)
		{
			Point point = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
			Point point2 = new Point(double.MinValue, double.MinValue, double.MinValue);
			Point point3 = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
			Point point4 = new Point(double.MinValue, double.MinValue, double.MinValue);
			Point point5 = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
			Point point6 = new Point(double.MinValue, double.MinValue, double.MinValue);
			// Each consecutive triple widens two sets of bounding boxes: one for the points, and
			// one each for the triple's unit normal scaled by +100 and by -100. A polyline with
			// fewer than three points leaves every box unset.
			for (int i = 0; i < points.Count - 2; i++)
			{
				int num = i + 1;
				int num2 = i + 2;
				point = Geo.GetSmallest(points[i], point);
				point2 = Geo.GetBiggest(points[i], point2);
				point = Geo.GetSmallest(points[num], point);
				point2 = Geo.GetBiggest(points[num], point2);
				point = Geo.GetSmallest(points[num2], point);
				point2 = Geo.GetBiggest(points[num2], point2);
				Vector vector = new Vector(points[num] - points[i]);
				vector.Normalize();
				Vector vector2 = new Vector(points[num] - points[num2]);
				vector2.Normalize();
				Vector vector3 = vector.Cross(vector2);
				vector3.Normalize();
				point3 = Geo.GetSmallest(vector3 * 100.0, point3);
				point4 = Geo.GetBiggest(vector3 * 100.0, point4);
				point5 = Geo.GetSmallest(vector3 * -100.0, point5);
				point6 = Geo.GetBiggest(vector3 * -100.0, point6);
			}
			// The axis runs from the centre of the +normal box to the centre of the -normal box.
			// The line through the centre of the point box along that axis first gets the box
			// diagonal as its half-length on each side.
			Point centerPoint3D = Geo.GetCenterPoint3D(point3, point4);
			Vector axis = new Vector(Geo.GetCenterPoint3D(point5, point6) - centerPoint3D);
			axis.Normalize();
			double distanceBeetveenTwoPoints3D = Geo.GetDistanceBeetveenTwoPoints3D(point, point2);
			Point centerPoint3D2 = Geo.GetCenterPoint3D(point, point2);
			LineSegment lineSegment = new LineSegment(centerPoint3D2 + axis * distanceBeetveenTwoPoints3D, centerPoint3D2 - axis * distanceBeetveenTwoPoints3D);
			// The line's ends are replaced by the RayToPlaneIntersection3D results for the first
			// and last polyline points whenever those results are not null. The axis is then
			// re-derived from the new ends if the ends differ.
			Point point7 = Intersect.RayToPlaneIntersection3D(centerPoint3D2 + axis, axis, axis, points.First(), false);
			Point point8 = Intersect.RayToPlaneIntersection3D(centerPoint3D2 + axis, axis, axis, points.Last(), false);
			if (point7 != null)
			{
				lineSegment.Point1 = point7;
			}
			if (point8 != null)
			{
				lineSegment.Point2 = point8;
			}
			double distanceBeetveenTwoPoints3D2 = Geo.GetDistanceBeetveenTwoPoints3D(lineSegment.Point2, lineSegment.Point1);
			if (Compare.GT(distanceBeetveenTwoPoints3D2, 0.0))
			{
				axis = new Vector(lineSegment.Point2 - lineSegment.Point1);
				axis.Normalize();
			}
			// Chooses Item3. A horizontal axis gets +Z, and a zero horizontal projection gets -X.
			// Otherwise it is the perpendicular to the axis in its vertical plane with the larger
			// Z, taking vector8 when the Z values tie.
			Vector vector4 = new Vector(axis);
			vector4.Z = 0.0;
			vector4.Normalize();
			Vector vector5;
			if (Compare.EQ(vector4.Z, axis.Z))
			{
				vector5 = new Vector(0.0, 0.0, 1.0);
			}
			else if (Geo.CompareTwoPoints3D(vector4, new Point(0.0, 0.0, 0.0)))
			{
				vector5 = new Vector(-1.0, 0.0, 0.0);
			}
			else
			{
				Vector vector6 = axis.Cross(vector4);
				vector6.Normalize();
				Vector vector7 = vector6.Cross(axis);
				vector7.Normalize();
				Vector vector8 = vector7 * -1.0;
				vector5 = ((!Compare.LT(vector8.Z, vector7.Z)) ? vector8 : vector7);
			}
			return new Tuple<Point, Vector, Vector, double>(lineSegment.Point1, axis, vector5, distanceBeetveenTwoPoints3D2);
		}

		/// <summary>
		/// Returns the plan angle of point around center in 0..360, in degrees or radians depending
		/// on inRadians. It is measured on the point GetPointByAngleDistance2D gives for a quarter
		/// turn. Coincident points give 0.
		/// </summary>
		private static double GetAngle2D(Point center, Point point, bool inRadians = true)
		{
			if (Geo.CompareTwoPoints2D(center, point))
			{
				return 0.0;
			}
			Point point2 = Geo.GetPointByAngleDistance2D(center, point, Math.PI / 2.0);
			double dx = point2.X - center.X;
			double dy = point2.Y - center.Y;
			double angle = Math.Atan(dy / dx) / Math.PI * 180.0;
			// Quadrant fixes: dx < 0 adds 180, and dx > 0 with dy < 0 ends up as atan plus 360.
			// Example: dx = 1, dy = -1 gives -45, then +180, then -180, then +360, which is 315.
			if (dx < 0.0 || dy < 0.0)
			{
				angle += 180.0;
			}
			if (dx > 0.0 && dy < 0.0)
			{
				angle -= 180.0;
			}
			if (angle < 0.0)
			{
				angle += 360.0;
			}
			double normalizedAngle = angle % 360.0;
			// With dx exactly 0 and dy negative, atan gives -90, which the steps above turn into
			// 90; this test moves it to 270.
			if (Compare.EQ(normalizedAngle, 90.0) && Compare.LT(point2.Y, center.Y))
			{
				normalizedAngle += 180.0;
			}
			return normalizedAngle * (inRadians ? Constants.DEG_TO_RAD : 1.0);
		}

		/// <summary>
		/// Moves point in plan against the vector (deltaX, deltaY), whose length is given, by
		/// distance. Example: point (10, 0), delta (10, 0), length 10 and distance 4 give (6, 0).
		/// </summary>
		private static Point MovePointBack(Point point, double distance, double length, double deltaX, double deltaY)
		{
			double ratio = distance / length;
			return new Point(point.X - deltaX * ratio, point.Y - deltaY * ratio);
		}

		/// <summary>
		/// Fits a fillet of the given radius into the corner at corner between first and second. It
		/// works in plan inside a SetPlane built from the three points and returns six points on
		/// the fillet circle. Throws ArgumentNullException on any null point. Callers read entries
		/// 1 and 2 as candidates and project them onto a leg.
		/// </summary>
		private static List<Point> GetFilletPoints(Point corner, Point first, Point second, double radius)
		{
			if (corner == null || first == null || second == null)
			{
				throw new ArgumentNullException();
			}
			SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
			setPlane.Add(new Point[] { corner, first, second });
			setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(new List<Point>
			{
				first,
				corner,
				second
			}));
			Point point = new Point(corner - first);
			Point point2 = new Point(corner - second);
			// distance is the absolute tan of half the difference between the directions of the
			// two vectors from first and second to the corner, and tangentLength is radius /
			// distance. Example: at a right-angle corner that half difference is 45 degrees, tan
			// is 1, and tangentLength equals the radius.
			double distance = Math.Abs(Math.Tan((Math.Atan2(point.Y, point.X) - Math.Atan2(point2.Y, point2.X)) / 2.0));
			double tangentLength = radius / distance;
			double filletRadius = radius;
			double vectorLength2D = Geo.GetVectorLength2D(point);
			double vectorLength2D2 = Geo.GetVectorLength2D(point2);
			double shorterLeg = Math.Min(vectorLength2D, vectorLength2D2);
			// If the tangent length would run past the shorter leg, it is clamped to that leg and
			// the radius shrinks to match. Example: radius 50 on legs of 30 and 100 at a right
			// angle gives tangent length 30 and radius 30.
			if (tangentLength > shorterLeg)
			{
				tangentLength = shorterLeg;
				filletRadius = shorterLeg * distance;
			}
			Point point3 = MovePointBack(corner, tangentLength, vectorLength2D, point.X, point.Y);
			Point point4 = MovePointBack(corner, tangentLength, vectorLength2D2, point2.X, point2.Y);
			// bisector is the sum of the vectors from the two tangent points to the corner. The
			// centre is moved back from the corner along it by GetVectorLength2D(tangentLength,
			// filletRadius).
			Point bisector = new Point(corner.X * 2.0 - point3.X - point4.X, corner.Y * 2.0 - point3.Y - point4.Y);
			double vectorLength2D3 = Geo.GetVectorLength2D(bisector);
			double vectorLength2D4 = Geo.GetVectorLength2D(tangentLength, filletRadius);
			Point point5 = MovePointBack(corner, vectorLength2D4, vectorLength2D3, bisector.X, bisector.Y);
			// The angles are in degrees because inRadians is false.
			double startAngle = Math.Min(GetAngle2D(point5, point4, false), GetAngle2D(point5, point3, false));
			double endAngle = Math.Max(GetAngle2D(point5, point4, false), GetAngle2D(point5, point3, false));
			List<Point> list = new List<Point>();
			List<double> angles = new List<double>();
			angles.Add(startAngle);
			angles.Add(startAngle - 90.0);
			angles.Add(endAngle + 90.0);
			angles.Add(endAngle);
			angles.Add(startAngle + 90.0);
			angles.Add(endAngle - 90.0);
			foreach (double item in angles)
			{
				double x = point5.X + Math.Cos(item * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
				double y = point5.Y + Math.Sin(item * Math.PI / 180.0 - Math.PI / 2.0) * filletRadius;
				Point point6 = new Point(x, y);
				list.Add(point6);
			}
			// If the start+90 point lies nearer the corner than the start-90 point, entries 1 and
			// 2 are replaced by entries 4 and 5. Callers reading entries 1 and 2 then get the pair
			// whose first point is nearer the corner.
			if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints2D(list[4], corner), Geo.GetDistanceBeetveenTwoPoints2D(list[1], corner)))
			{
				list[1] = new Point(list[4]);
				list[2] = new Point(list[5]);
			}
			// The result points are added to the plane before End, joining the inputs added at the
			// start.
			setPlane.Add(list);
			setPlane.End();
			return list;
		}

		/// <summary>
		/// Returns corner when no point is found. It offsets both legs by
		/// BendingRadiuses[radiusIndex] plus half the diameter and intersects the offsets to get a
		/// bend centre. It then searches the start-corner leg by halving for a point whose
		/// perpendicular line touches the circle of radius plus the full diameter around that
		/// centre.
		/// </summary>
		private static Point GetBendTangentPoint(Point start, Point corner, Point end, RebarGeometry geometry, int radiusIndex)
		{
			SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
			setPlane.Add(new Point[] { start, corner, end });
			setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(new List<Point>
			{
				start,
				corner,
				end
			}));
			double num = (double)geometry.BendingRadiuses[radiusIndex];
			double num2 = geometry.Diameter;
			List<Point> polygon = new List<Point>();
			polygon.Add(start);
			polygon.Add(corner);
			polygon.Add(end);
			// A quarter turn whose sign comes from GetPolygonOrientation of start, corner and end,
			// so both offsets fall on the same side of the turn.
			double num3 = (PolygonOperation.GetPolygonOrientation(polygon) ? (-1.0) : 1.0) * (Math.PI / 2.0);
			double distance = num + num2 / 2.0;
			Point point = Geo.GetPointByAngleDistance2D(start, corner, num3, distance);
			Point point2 = Geo.GetPointByAngleDistance2D(corner, start, 0.0 - num3, distance);
			Point point3 = Geo.GetPointByAngleDistance2D(corner, end, num3, distance);
			Point point4 = Geo.GetPointByAngleDistance2D(end, corner, 0.0 - num3, distance);
			LineSegment lineSegment = Intersection.LineToLine(new Line(point, point2), new Line(point3, point4));
			List<Point> list = new List<Point>();
			Intersect.IntersectLineToCircle2D(start, corner, lineSegment.Point1, distance, ref list);
			Point point5 = null;
			if (list.Count > 0)
			{
				Point point6 = list[0];
				Point point7 = corner;
				// Halving search between point6 and point7. One intersection with the outer circle
				// ends the search at point6. Two or more intersections move point6 to the midpoint
				// and end the search when they lie within 5 units of each other. None moves point7
				// to the midpoint. The loop stops when point6 and point7 meet.
				while (point5 == null && Compare.NZ(Geo.GetDistanceBeetveenTwoPoints3D(point6, point7)))
				{
					Point point8 = Geo.MovePointOnLine(point6, point7, Geo.GetDistanceBeetveenTwoPoints3D(point6, point7) / 2.0);
					Point pointByAngleDistance2D = Geo.GetPointByAngleDistance2D(point8, point7, num3, 1000.0);
					Intersect.IntersectLineToCircle2D(point8, pointByAngleDistance2D, lineSegment.Point1, num + num2, ref list);
					if (list.Count == 1)
					{
						point5 = point6;
					}
					else if (list.Count > 0)
					{
						point6 = point8;
						if (Compare.LE(Geo.GetDistanceBeetveenTwoPoints3D(list[0], list[list.Count - 1]), 5.0))
						{
							point5 = point6;
						}
					}
					else
					{
						point7 = point8;
					}
				}
			}
			if (point5 == null)
			{
				point5 = corner;
			}
			setPlane.Add(new Point[] { point5 });
			setPlane.End();
			return point5;
		}

		/// <summary>
		/// Applies only to a CircleRebarGroup with bends, no hooks and, for spirals, a single
		/// spacing value. It replaces Geometry with one built from the unhooked geometry and
		/// replaces points with two points: one offset from the axis start by the first radius
		/// against Item3, and one a unit step along the circle's tangent. In every other case it
		/// returns with polygon, circleGeometry and axis null, which makes UpdateCircleSegments do
		/// nothing.
		/// </summary>
		private void PrepareCircleGeometry(Tekla.Structures.Model.RebarGeometry geometryWithoutHooks, ref List<Point> points, out List<Point> polygon, out Tekla.Structures.Model.RebarGeometry circleGeometry, out LineSegment axis, out bool reverse, out double rotationXAngle)
		{
			polygon = null;
			circleGeometry = null;
			axis = null;
			reverse = false;
			rotationXAngle = 0.0;
			if (!(Parent is CircleRebarGroup) || Geometry.BendingRadiuses.Count <= 0)
			{
				return;
			}
			CircleRebarGroup circleRebarGroup = (CircleRebarGroup)Parent;
			bool hasStartHook = circleRebarGroup.StartHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK;
			bool hasEndHook = circleRebarGroup.EndHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK;
			bool irregular = hasStartHook || hasEndHook;
			if (circleRebarGroup.StirrupType == CircleRebarGroup.CircleRebarGroupStirrupTypeEnum.STIRRUP_TYPE_SPIRAL && !irregular)
			{
				// Spacings are compared as distinct doubles, so 100 and 100.0001 count as
				// different spacings.
				irregular = circleRebarGroup.Spacings.Cast<double>().ToList().Distinct().Count() > 1;
			}
			if (irregular)
			{
				return;
			}
			Point point = new Point(0.0, 0.0, 0.0);
			circleGeometry = geometryWithoutHooks;
			polygon = Geo.ConvertPolygon(circleGeometry);
			Geometry = new RebarGeometry(Parent, circleGeometry, circleGeometry);
			Tuple<Point, Vector, Vector, double> spiralAxis = GetSpiralAxis(polygon);
			Vector radialDirection = spiralAxis.Item3;
			axis = new LineSegment(spiralAxis.Item1, spiralAxis.Item1 + spiralAxis.Item2 * spiralAxis.Item4);
			// The axis is flipped so that its start is the end nearer the origin of the current
			// coordinate system.
			if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints3D(point, axis.Point2), Geo.GetDistanceBeetveenTwoPoints3D(point, axis.Point1)))
			{
				spiralAxis = new Tuple<Point, Vector, Vector, double>(axis.Point2, spiralAxis.Item2 * -1.0, spiralAxis.Item3, spiralAxis.Item4);
				axis = new LineSegment(spiralAxis.Item1, spiralAxis.Item1 + spiralAxis.Item2 * spiralAxis.Item4);
			}
			// rotationXAngle is the angle between a sloped axis and its horizontal projection. It
			// is 90 for a vertical axis and is negated when the axis points upward; a horizontal
			// axis leaves it at 0.
			if (Compare.NE(spiralAxis.Item2.Z, 0.0))
			{
				Point point2 = new Point(spiralAxis.Item2);
				Point point3 = new Point(spiralAxis.Item2);
				point3.Z = 0.0;
				rotationXAngle = (Geo.CompareTwoPoints3D(point3, point) ? 90.0 : (Geo.GetAngle3D(point, point2, point3) * Constants.RAD_TO_DEG));
				if (Compare.LT(point3.Z, point2.Z))
				{
					rotationXAngle = 0.0 - rotationXAngle;
				}
			}
			Point point4 = spiralAxis.Item1 - radialDirection * (double)circleRebarGroup.RadiusValues[0];
			Vector vector = spiralAxis.Item2.Cross(radialDirection);
			vector.Normalize();
			Point point5 = point4 + vector;
			// Of the two points, the one nearer the origin goes first. Swapping them sets reverse;
			// otherwise rotationXAngle is negated instead.
			if (Compare.LT(Geo.GetDistanceBeetveenTwoPoints3D(point, point5), Geo.GetDistanceBeetveenTwoPoints3D(point, point4)))
			{
				Point point6 = point4;
				point4 = point5;
				point5 = point6;
				reverse = true;
			}
			else
			{
				rotationXAngle = 0.0 - rotationXAngle;
			}
			points = new List<Point>
			{
				point4,
				point5
			};
			// Shape is cut down to the two points only for summaries other than RealTeklaLength.
			// With RealTeklaLength it keeps the full polyline, which CorrectLengthsByDiameter and
			// UpdateCircleSegments then use.
			if (summaryType != SummaryType.RealTeklaLength)
			{
				Geometry.Shape.Points = new ArrayList
				{
					point4,
					point5
				};
			}
		}

		/// <summary>
		/// Mirrors UpdateStartHook at the end of the bar, with indexes counted from the end. It
		/// applies when UpdatePoints removed the end bend radius and there is more than one
		/// segment. It recomputes the last two segments around the intersection of the hook leg
		/// with the leg before it, then merges them. Needs at least four points. Returns the
		/// GetBendTangentPoint result, or null when nothing was merged or the hook angle is ±180.
		/// </summary>
		private Point UpdateEndHook(List<Point> points, Tuple<bool, bool> removedBends)
		{
			Point result = null;
			if (removedBends.Item2 && Count > 1)
			{
				SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
				setPlane.Add(points);
				setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(points));
				if (Compare.NE(Math.Abs(Geometry.EndHook.Angle), 180.0))
				{
					List<Point> list = new List<Point>
					{
						points[points.Count - 3],
						points[points.Count - 2],
						points[points.Count - 1]
					};
					Point point2 = points[points.Count - 1];
					Point point3 = points[points.Count - 4];
					// If the bend before the hook is sharper than a right angle, point3 moves to a
					// fillet tangent on its leg, using the second-last bend radius.
					if (points.Count - 5 >= 0 && Compare.LT(Geo.GetAngle3D(point3, points[points.Count - 5], points[points.Count - 3]), Constants.PI / 2.0))
					{
						LineSegment lineSegment = new LineSegment(points[points.Count - 3], point3);
						double distance = (double)Geometry.BendingRadiuses[Geometry.BendingRadiuses.Count - 2];
						List<Point> list2 = GetFilletPoints(point3, points[points.Count - 3], points[points.Count - 5], distance);
						Point closestPointBetweenPointAndLineSegment3D = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[1], lineSegment, true);
						Point closestPointBetweenPointAndLineSegment3D2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[2], lineSegment, true);
						// Of the two fillet candidates projected onto the leg, the code keeps the
						// projection of the candidate farther from the leg, or the second
						// candidate on a tie.
						point3 = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D, list2[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D2, list2[2]))) ? closestPointBetweenPointAndLineSegment3D2 : closestPointBetweenPointAndLineSegment3D);
					}
					Line line = new Line(point2, points[points.Count - 2]);
					Line second = new Line(points[points.Count - 3], point3);
					LineSegment lineSegment2 = Intersection.LineToLine(line, second);
					GetBendTangentPoint(point2, lineSegment2.Point1, point3, Geometry, Geometry.BendingRadiuses.Count - 1);
					// Hooks bent beyond 90 degrees measure both legs to the ends of a fillet of
					// hook radius plus half the diameter. Other hooks measure to the leg
					// intersection itself.
					if (Compare.GT(Math.Abs(Geometry.EndHook.Angle), 90.0))
					{
						double distance2 = Geometry.EndHook.Radius + Geometry.Diameter / 2.0;
						List<Point> list3 = GetFilletPoints(lineSegment2.Point1, point2, point3, distance2);
						Point closestToEnd = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[1], lineSegment2.Point1, point2, true);
						Point closestToEnd2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[2], lineSegment2.Point1, point2, true);
						Point closestToPrevious = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[1], lineSegment2.Point1, point3, true);
						Point closestToPrevious2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[2], lineSegment2.Point1, point3, true);
						Segment segment = (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestToEnd, list3[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestToEnd2, list3[2])) ? new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, closestToEnd), list.ToArray()) : new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, closestToEnd2), list.ToArray()));
						Segment segment2 = (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestToPrevious, list3[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestToPrevious2, list3[2])) ? new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, closestToPrevious), list.ToArray()) : new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, closestToPrevious2), list.ToArray()));
						base[Count - 1] = segment;
						base[Count - 2] = segment2;
					}
					else
					{
						base[Count - 1] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, lineSegment2.Point1), list.ToArray());
						base[Count - 2] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, lineSegment2.Point1), list.ToArray());
					}
					result = new Point(GetBendTangentPoint(point3, lineSegment2.Point1, point2, Geometry, Geometry.BendingRadiuses.Count - 1));
				}
				if (result != null)
				{
					setPlane.Add(new Point[] { result });
				}
				setPlane.End();
				// The merged segment takes the sum of both angles. The second-last segment and its
				// angle entries are then removed, so the segment and angle lists shrink together.
				// The merged segment gains the removed segment's first point at its front if that
				// point is not already present.
				BendingYAngles[BendingYAngles.Count - 1] += BendingYAngles[BendingYAngles.Count - 2];
				RotationXAngles[RotationXAngles.Count - 1] += RotationXAngles[RotationXAngles.Count - 2];
				if (!base[Count - 1].Contains(base[Count - 2].First()))
				{
					base[Count - 1].Insert(0, base[Count - 2].First());
				}
				RemoveAt(Count - 2);
				BendingYAngles.RemoveAt(BendingYAngles.Count - 2);
				RotationXAngles.RemoveAt(RotationXAngles.Count - 2);
			}
			return result;
		}

		/// <summary>
		/// Handles the start before the end, and each merge removes one segment; for example, five
		/// segments with hooks at both ends become three. When exactly three segments remain and
		/// both merges returned tangent points, the middle length becomes the distance between
		/// those points.
		/// </summary>
		private void UpdateHooks(List<Point> points)
		{
			Tuple<bool, bool> removedBends = Geometry.UpdatePoints();
			Point startTangentPoint = UpdateStartHook(points, removedBends);
			Point endTangentPoint = UpdateEndHook(points, removedBends);
			if (Count - 2 == 1 && startTangentPoint != null && endTangentPoint != null)
			{
				base[1].Length = Geo.GetDistanceBeetveenTwoPoints3D(startTangentPoint, endTangentPoint);
			}
		}

		/// <summary>
		/// Adds to each segment the difference between its developed length and a length measured
		/// on the polyline with each interior end moved. A bend under 90 degrees pushes the end out
		/// by half the bar diameter over tan of half the corner angle. Any other interior bend
		/// pushes it out by half the diameter, after first trimming it to a fillet tangent when the
		/// bend exceeds 90. The polyline's first and last points are not moved.
		/// </summary>
		private void CorrectLengthsByDiameter(RebarGeometry geometry, double barDiameter)
		{
			IList<double> developedLengths = GetDevelopedLengths(geometry);
			List<double> lengths = new List<double>();
			List<Point> list3 = geometry.Shape.Points.Cast<Point>().ToList();
			SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
			setPlane.Add(list3);
			setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(list3));
			for (int i = 1; i < list3.Count; i++)
			{
				Point point = new Point(list3[i - 1]);
				Point point2 = new Point(list3[i]);
				Vector vector = new Vector(point2 - point);
				vector.Normalize();
				// angle is the bending angle at the leg's end and angle2 the angle at its start.
				// When an entry is absent, the first angle is used instead.
				double angle = ((BendingYAngles.Count > i) ? BendingYAngles[i] : BendingYAngles[0]);
				double angle2 = ((BendingYAngles.Count > i - 1) ? BendingYAngles[i - 1] : BendingYAngles[0]);
				if (i + 1 < list3.Count && Compare.GT(Math.Abs(angle), 90.0))
				{
					Point point3 = new Point(list3[i + 1]);
					double radius = (double)geometry.BendingRadiuses[i - 1] + geometry.Diameter / 2.0;
					List<Point> list4 = GetFilletPoints(point2, point, point3, radius);
					Point closestPointBetweenPointAndLineSegment3D = Geo.GetClosestPointBetweenPointAndLineSegment3D(list4[1], point, point2, true);
					Point closestPointBetweenPointAndLineSegment3D2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list4[2], point, point2, true);
					point2 = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D, list4[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D2, list4[2]))) ? closestPointBetweenPointAndLineSegment3D2 : closestPointBetweenPointAndLineSegment3D);
				}
				if (i + 1 < list3.Count && Compare.LT(Math.Abs(angle), 90.0) && Compare.GT(Math.Abs(angle), 0.0))
				{
					Vector vector2 = new Vector(new Point(list3[i + 1]) - point2);
					vector2.Normalize();
					Vector vector3 = new Vector(point - point2);
					vector3.Normalize();
					Vector vector4 = new Vector(vector2 + vector3);
					vector4.Normalize();
					// d is half the corner angle between the legs. Example: for legs meeting at
					// 135 degrees d is 67.5, tan is about 2.414, and a 20 mm bar's end moves 10 /
					// 2.414, about 4.14.
					double d = Geo.GetAngle3D(point2, point2 + vector3, point2 + vector4);
					double d2 = barDiameter / 2.0 / Math.Tan(d);
					point2 += vector * d2;
				}
				else if (i < list3.Count - 1)
				{
					point2 += vector * (barDiameter / 2.0);
				}
				if (i > 1 && Compare.GT(Math.Abs(angle2), 90.0))
				{
					Point point4 = new Point(list3[i - 2]);
					double radius = (double)geometry.BendingRadiuses[i - 2] + geometry.Diameter / 2.0;
					List<Point> list5 = GetFilletPoints(point, point2, point4, radius);
					Point closestPointBetweenPointAndLineSegment3D3 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list5[1], point2, point, true);
					Point closestPointBetweenPointAndLineSegment3D4 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list5[2], point2, point, true);
					point = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D3, list5[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D4, list5[2]))) ? closestPointBetweenPointAndLineSegment3D4 : closestPointBetweenPointAndLineSegment3D3);
				}
				if (i > 1 && Compare.LT(Math.Abs(angle2), 90.0) && Compare.GT(Math.Abs(angle2), 0.0))
				{
					Vector vector5 = new Vector(new Point(list3[i - 2]) - point);
					vector5.Normalize();
					Vector vector6 = new Vector(point2 - point);
					vector6.Normalize();
					Vector vector7 = new Vector(vector5 + vector6);
					vector7.Normalize();
					double d3 = Geo.GetAngle3D(point, point + vector6, point + vector7);
					double d4 = barDiameter / 2.0 / Math.Tan(d3);
					point -= vector * d4;
				}
				else if (i != 1)
				{
					point -= vector * (barDiameter / 2.0);
				}
				double length = Distance.PointToPoint(point, point2);
				if (geometry.BendingRadiuses != null && geometry.BendingRadiuses.Count > i - 1)
				{
					lengths.Add(length);
				}
				else
				{
					lengths.Add(Math.Round(length, RoundingDigits));
				}
			}
			setPlane.End();
			// Relies on segment j lining up with polyline leg j; both length lists have one entry
			// per leg.
			for (int j = 0; j < Count; j++)
			{
				base[j] += (developedLengths[j] - lengths[j]);
			}
		}

		/// <summary>
		/// Applies when UpdatePoints removed the start bend radius and there is more than one
		/// segment. It rebuilds the first two segments around the point where the hook leg through
		/// points 0 and 1 meets the line through points 2 and 3, then merges segment 1 into segment
		/// 0. Needs at least four points and three angle entries. Returns the GetBendTangentPoint
		/// result, or null when nothing was merged or the hook angle is ±180.
		/// </summary>
		private Point UpdateStartHook(List<Point> points, Tuple<bool, bool> removedBends)
		{
			Point result = null;
			if (removedBends.Item1 && Count > 1)
			{
				SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
				setPlane.Add(points);
				setPlane.Begin(Geo.GetCoordinateSystemFromPolygon(points));
				if (Compare.NE(Math.Abs(Geometry.StartHook.Angle), 180.0))
				{
					List<Point> list = new List<Point>
					{
						points[0],
						points[1],
						points[2]
					};
					Point point2 = points[0];
					Point point3 = points[3];
					// If the bend at point 3 is sharper than a right angle, point3 is replaced by
					// a fillet tangent on the leg from point 2 to point 3, using
					// BendingRadiuses[2].
					if (points.Count > 4 && Compare.LT(Geo.GetAngle3D(point3, points[4], points[2]), Constants.PI / 2.0))
					{
						LineSegment lineSegment = new LineSegment(points[2], point3);
						double distance = (double)Geometry.BendingRadiuses[2];
						List<Point> list2 = GetFilletPoints(point3, points[2], points[4], distance);
						Point closestPointBetweenPointAndLineSegment3D = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[1], lineSegment, true);
						Point closestPointBetweenPointAndLineSegment3D2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[2], lineSegment, true);
						point3 = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D, list2[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestPointBetweenPointAndLineSegment3D2, list2[2]))) ? closestPointBetweenPointAndLineSegment3D2 : closestPointBetweenPointAndLineSegment3D);
					}
					Line line = new Line(point2, points[1]);
					Line second = new Line(points[2], point3);
					LineSegment lineSegment2 = Intersection.LineToLine(line, second);
					GetBendTangentPoint(point2, lineSegment2.Point1, point3, Geometry, 0);
					// As at the end hook, hooks beyond 90 degrees measure lengths to the fillet
					// ends and other hooks measure to the intersection. Both new segments hold
					// points 0, 1 and 2.
					if (Compare.GT(Math.Abs(Geometry.StartHook.Angle), 90.0))
					{
						double distance2 = Geometry.StartHook.Radius + Geometry.Diameter / 2.0;
						List<Point> list3 = GetFilletPoints(lineSegment2.Point1, point2, point3, distance2);
						Point closestToStart = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[1], lineSegment2.Point1, point2, true);
						Point closestToStart2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[2], lineSegment2.Point1, point2, true);
						Point closestToNext = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[1], lineSegment2.Point1, point3, true);
						Point closestToNext2 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list3[2], lineSegment2.Point1, point3, true);
						Segment segment = (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestToStart, list3[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestToStart2, list3[2])) ? new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, closestToStart), list.ToArray()) : new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, closestToStart2), list.ToArray()));
						Segment segment2 = (Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(closestToNext, list3[1]), Geo.GetDistanceBeetveenTwoPoints3D(closestToNext2, list3[2])) ? new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, closestToNext), list.ToArray()) : new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, closestToNext2), list.ToArray()));
						base[0] = segment;
						base[1] = segment2;
					}
					else
					{
						base[0] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point2, lineSegment2.Point1), list.ToArray());
						base[1] = new Segment(Geo.GetDistanceBeetveenTwoPoints3D(point3, lineSegment2.Point1), list.ToArray());
					}
					result = new Point(GetBendTangentPoint(point3, lineSegment2.Point1, point2, Geometry, 0));
				}
				if (result != null)
				{
					setPlane.Add(new Point[] { result });
				}
				setPlane.End();
				// Slot 2 keeps the sum of the angles at indexes 1 and 2, and it becomes slot 1
				// after the removal. Segment 0 gains segment 1's last point if that point is not
				// already present.
				BendingYAngles[2] += BendingYAngles[1];
				RotationXAngles[2] += RotationXAngles[1];
				if (!base[0].Contains(base[1].Last()))
				{
					base[0].Add(base[1].Last());
				}
				RemoveAt(1);
				BendingYAngles.RemoveAt(1);
				RotationXAngles.RemoveAt(1);
			}
			return result;
		}

		/// <summary>
		/// Adds one angle pair and one Segment per leg of points. Needs at least two points.
		/// </summary>
		private void CreateSegments(List<Point> points)
		{
			SetPlane setPlane = new SetPlane(new Tekla.Structures.Model.Model());
			setPlane.Add(points);
			Vector direction = new Vector(points[1] - points[0]);
			direction.Z = 0.0;
			// The first frame sits at points[0], with X and Y turned about Z by the plan angle of
			// the first leg.
			Matrix matrix = MatrixFactory.Rotate(-(direction.GetAngleBetween(new Vector(1.0, 0.0, 0.0)) * (direction.Y < 0.0 ? -1.0 : 1.0) * Constants.RAD_TO_DEG * Constants.DEG_TO_RAD), new Vector(0.0, 0.0, 1000.0));
			Point yPoint = matrix.Transform(new Point(0.0, 0.0, 0.0) + new Vector(0.0, 1000.0, 0.0));
			Point xPoint = matrix.Transform(new Point(0.0, 0.0, 0.0) + new Vector(1000.0, 0.0, 0.0));
			Vector yAxis = new Vector(yPoint - new Point(0.0, 0.0, 0.0));
			Vector xAxis = new Vector(xPoint - new Point(0.0, 0.0, 0.0));
			setPlane.Begin(new CoordinateSystem(points[0], xAxis, yAxis));
			double rotationXAngle = 0.0;
			double bendingYAngle = 0.0;
			IndexOfLongestSegment2D = 0;
			IndexOfLongestSegment3D = 0;
			GetSegmentAngles(new LineSegment(points[0], points[1]), ref rotationXAngle, ref bendingYAngle);
			RotationXAngles.Add(rotationXAngle);
			BendingYAngles.Add(bendingYAngle);
			// Each further vertex opens two nested frames: one rolled about X by the previous
			// leg's rotation angle and one turned about Y by its bending angle. Each leg's angles
			// are therefore measured relative to the previous leg.
			for (int i = 1; i < points.Count - 1; i++)
			{
				Point point = points[i];
				Point nextPoint = points[i + 1];
				yPoint = MatrixFactory.Rotate(-(RotationXAngles[i - 1] * Constants.DEG_TO_RAD), new Vector(1000.0, 0.0, 0.0)).Transform(new Point(0.0, 0.0, 0.0) + new Vector(0.0, 1000.0, 0.0));
				yAxis = new Vector(yPoint - new Point(0.0, 0.0, 0.0));
				setPlane.Begin(new CoordinateSystem(point, new Vector(1000.0, 0.0, 0.0), yAxis));
				xAxis = new Vector(MatrixFactory.Rotate(BendingYAngles[i - 1] * Constants.DEG_TO_RAD, new Vector(0.0, 1000.0, 0.0)).Transform(new Point(0.0, 0.0, 0.0) + new Vector(1000.0, 0.0, 0.0)) - new Point(0.0, 0.0, 0.0));
				setPlane.Begin(new CoordinateSystem(point, xAxis, new Vector(0.0, 1000.0, 0.0)));
				GetSegmentAngles(new LineSegment(point, nextPoint), ref rotationXAngle, ref bendingYAngle);
				BendingYAngles.Add(bendingYAngle);
				RotationXAngles.Add(rotationXAngle);
			}
			// Calls End repeatedly to leave the frames opened above.
			for (int j = 0; j < points.Count * 2 - 2; j++)
			{
				setPlane.End();
			}
			// With more than two points, leg ends at bends over 90 degrees are trimmed to fillet
			// tangents of bend radius plus half the diameter before measuring. The segment still
			// stores the original polyline points.
			if (points.Count > 2)
			{
				SetPlane polygonPlane = new SetPlane(new Tekla.Structures.Model.Model());
				polygonPlane.Add(points);
				polygonPlane.Begin(Geo.GetCoordinateSystemFromPolygon(points));
				Segment longestSegment3D = new Segment();
				double longest2D = double.MinValue;
				for (int i = 1; i < points.Count; i++)
				{
					Point point = new Point(points[i - 1]);
					Point point2 = new Point(points[i]);
					if (i + 1 < points.Count && Compare.GT(Math.Abs(BendingYAngles[i]), 90.0))
					{
						Point point3 = new Point(points[i + 1]);
						double radius = (double)Geometry.BendingRadiuses[i - 1] + Geometry.Diameter / 2.0;
						List<Point> list = GetFilletPoints(point2, point, point3, radius);
						Point point4 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list[1], point, point2, true);
						Point point5 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list[2], point, point2, true);
						point2 = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(point4, list[1]), Geo.GetDistanceBeetveenTwoPoints3D(point5, list[2]))) ? point5 : point4);
					}
					if (i > 1 && Compare.GT(Math.Abs(BendingYAngles[i - 1]), 90.0))
					{
						Point point6 = new Point(points[i - 2]);
						double radius = (double)Geometry.BendingRadiuses[i - 2] + Geometry.Diameter / 2.0;
						List<Point> list2 = GetFilletPoints(point, point2, point6, radius);
						Point point7 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[1], point2, point, true);
						Point point8 = Geo.GetClosestPointBetweenPointAndLineSegment3D(list2[2], point2, point, true);
						point = ((!Compare.GT(Geo.GetDistanceBeetveenTwoPoints3D(point7, list2[1]), Geo.GetDistanceBeetveenTwoPoints3D(point8, list2[2]))) ? point8 : point7);
					}
					double length3D = Distance.PointToPoint(point, point2);
					double length2D = Geo.GetDistanceBeetveenTwoPoints2D(point, point2);
					if (Geometry.BendingRadiuses != null && Geometry.BendingRadiuses.Count > i - 1)
					{
						Add(new Segment(length3D, points[i - 1], points[i]));
					}
					else
					{
						Add(new Segment(Math.Round(length3D, RoundingDigits), points[i - 1], points[i]));
					}
					// These indexes are provisional; FindLongestSegments recomputes them after
					// every length change.
					if (base[Count - 1] > longestSegment3D)
					{
						longestSegment3D = base[Count - 1];
						IndexOfLongestSegment3D = i;
					}
					if (Compare.GT(length2D, longest2D))
					{
						longest2D = length2D;
						IndexOfLongestSegment2D = i;
					}
				}
				polygonPlane.End();
				return;
			}
			// With exactly two points there is one segment, whose length is the straight distance.
			Add(new Segment(Distance.PointToPoint(points[0], points[1]), points[0], points[1]));
		}

		/// <summary>
		/// Sets the 3D index from Length and the 2D index from the plan distance between MainPoint1
		/// and MainPoint2. Only strictly greater values win, so ties keep the earlier segment.
		/// </summary>
		private void FindLongestSegments()
		{
			double longest2D = double.MinValue;
			double longest3D = double.MinValue;
			for (int i = 0; i < Count; i++)
			{
				double length2D = Geo.GetDistanceBeetveenTwoPoints2D(base[i].MainPoint1, base[i].MainPoint2);
				if (Compare.GT(base[i].Length, longest3D))
				{
					longest3D = base[i].Length;
					IndexOfLongestSegment3D = i;
				}
				if (Compare.GT(length2D, longest2D))
				{
					longest2D = length2D;
					IndexOfLongestSegment2D = i;
				}
			}
		}

		/// <summary>
		/// Replaces the segments of a circle or spiral group with its developed length and angles.
		/// It does nothing unless PrepareCircleGeometry produced a polygon and a circle geometry.
		/// It resets MandrelSize to 0 and empties segment 0.
		/// </summary>
		private void UpdateCircleSegments(List<Point> polygon, Tekla.Structures.Model.RebarGeometry circleGeometry, LineSegment axis, bool reverse, double rotationXAngle)
		{
			if (polygon == null || circleGeometry == null)
			{
				return;
			}
			CircleRebarGroup circleRebarGroup = (CircleRebarGroup)Parent;
			Point point = new Point(0.0, 0.0, 0.0);
			MandrelSize = 0.0;
			base[0] = new Segment();
			double radius = circleRebarGroup.RadiusValues.Cast<double>().ToList()[0];
			Point b = new Point(radius, 0.0, 0.0);
			double bendingAngle = 0.0;
			double rotationAngle = 0.0;
			double circumference = Math.PI * 2.0 * radius;
			double length = 0.0;
			if (circleRebarGroup.StirrupType == CircleRebarGroup.CircleRebarGroupStirrupTypeEnum.STIRRUP_TYPE_POLYGONAL)
			{
				// For a polygonal stirrup the length is the circle minus both end offsets.
				// Example: radius 100 gives a circumference of 628.3; offsets of 50 and 50 leave
				// 528.3, a bending angle of about 302.7 degrees.
				length = circumference - circleRebarGroup.StartPointOffsetValue - circleRebarGroup.EndPointOffsetValue;
				bendingAngle = 360.0 * (length / circumference);
				// A full turn or more gets a rotation equal to the angle at the origin between
				// (radius, 0, 0) and (radius, bar diameter, 0). Example: radius 100 and diameter
				// 16 give about 9.1 degrees.
				if (Compare.GE(bendingAngle, 360.0))
				{
					Point c2 = new Point(radius, circleGeometry.Diameter, 0.0);
					rotationAngle = Geo.GetAngle3D(point, b, c2) * Constants.RAD_TO_DEG;
				}
			}
			else
			{
				// For a spiral, the number of turns is the axis length over the first spacing.
				// Example: radius 100, spacing 50 and axis length 500 give 10 turns, length
				// 6283.2, rotation asin(0.5) = 30 degrees and bending 3600 degrees.
				double dx = (double)circleRebarGroup.Spacings[0];
				double turns = Geo.GetDistanceBeetveenTwoPoints3D(axis.Point1, axis.Point2) / dx;
				length = circumference * turns;
				double slope = dx / radius;
				rotationAngle = Math.Asin(slope) * Constants.RAD_TO_DEG;
				// Asin gives NaN when the ratio lies outside -1..1. The rotation is then 90, and
				// the length is scaled by spacing over radius when the spacing exceeds the radius.
				if (double.IsNaN(rotationAngle))
				{
					rotationAngle = 90.0;
					if (Compare.GT(dx, radius))
					{
						length *= slope;
					}
				}
				bendingAngle = 360.0 * (length / circumference);
			}
			// The sign follows the reverse flag set by PrepareCircleGeometry.
			if (!reverse)
			{
				rotationAngle *= -1.0;
			}
			// Slot 0 takes the axis tilt, and the circle's rotation and bending are appended as a
			// second entry.
			RotationXAngles[0] = rotationXAngle;
			RotationXAngles.Add(rotationAngle);
			BendingYAngles.Add(bendingAngle);
			// RealTeklaLength leaves a single segment with the developed length and the circle's
			// points. Otherwise the emptied segment 0 stays and a second segment carries the
			// radius as its length.
			if (summaryType == SummaryType.RealTeklaLength)
			{
				Add(new Segment(length, Geometry.ToArray()));
				RemoveAt(0);
				return;
			}
			Add(new Segment(radius, Geometry.ToArray()));
		}

		/// <summary>
		/// Reads the hooked geometry from GetRebarGeometries(true) and the unhooked one from
		/// GetRebarGeometries(false) at geometryIndex, so the index must be valid for both lists.
		/// </summary>
		public RebarInfo(Reinforcement reinforcement, int geometryIndex, SummaryType lengthsType = SummaryType.RealTeklaLength)
			: this(reinforcement, reinforcement.GetRebarGeometries(true)[geometryIndex] as Tekla.Structures.Model.RebarGeometry, reinforcement.GetRebarGeometries(false)[geometryIndex] as Tekla.Structures.Model.RebarGeometry, lengthsType)
		{
		}

		/// <summary>
		/// Throws ArgumentNullException from RebarGeometry when either geometry is null, including
		/// when a cast in the other constructor fails.
		/// </summary>
		public RebarInfo(Reinforcement reinforcement, Tekla.Structures.Model.RebarGeometry geometryWithHooks, Tekla.Structures.Model.RebarGeometry geometryWithoutHooks, SummaryType lengthsType = SummaryType.RealTeklaLength)
		{
			summaryType = lengthsType;
			Parent = reinforcement;
			Geometry = new RebarGeometry(Parent, geometryWithHooks, geometryWithoutHooks);
			NominalDiameter = Geometry.RebarSize;
			MandrelSize = Geometry.MandrelSize;
			RotationXAngles = new List<double>();
			BendingYAngles = new List<double>();
			IndexOfLongestSegment2D = 0;
			IndexOfLongestSegment3D = 0;
			List<Point> points = Geometry.Shape.Points.Cast<Point>().ToList();
			List<Point> polygon = null;
			Tekla.Structures.Model.RebarGeometry rebarGeometry = null;
			LineSegment lineSegment = null;
			bool reverse = false;
			double rotationXAngle = 0.0;
			double barDiameter = 0.0;
			try
			{
				// Parses the size text with the invariant culture. If that fails, every character
				// except digits and the invariant decimal point is stripped and parsing is
				// retried, so "12.5mm" gives 12.5. If both attempts fail, including for a null
				// size, barDiameter stays 0 and the later additions of barDiameter add nothing.
				barDiameter = double.Parse(NominalDiameter, NumberStyles.Any, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				try
				{
					string digits = new Regex("[^0-9" + CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator + "]").Replace(NominalDiameter, "");
					barDiameter = double.Parse(digits, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
				catch (Exception ex2)
				{
					ex2.ToString();
				}
			}
			PrepareCircleGeometry(geometryWithoutHooks, ref points, out polygon, out rebarGeometry, out lineSegment, out reverse, out rotationXAngle);
			CreateSegments(points);
			CorrectLengthsByDiameter(Geometry, barDiameter);
			// Hook merging runs after the diameter correction, which relies on segment j matching
			// polyline leg j.
			UpdateHooks(points);
			// Every segment gains one bar diameter, then the first and last give back half of it.
			// For three segments and a 16 mm bar, the ends gain 8 and the middle gains 16; a
			// single segment ends unchanged.
			if (summaryType == SummaryType.RealTeklaLength)
			{
				ForEach(delegate(Segment segment)
				{
					segment.Length += barDiameter;
				});
				this.First().Length -= barDiameter / 2.0;
				this.Last().Length -= barDiameter / 2.0;
			}
			// Lengths are rounded to one decimal place before the circle step, which sets its own
			// lengths.
			ForEach(delegate(Segment segment)
			{
				segment.Round(1);
			});
			UpdateCircleSegments(polygon, rebarGeometry, lineSegment, reverse, rotationXAngle);
			FindLongestSegments();
		}

		/// <summary>
		/// Reverses the segment order, the angle lists, the nested geometry and each segment's
		/// points, and mirrors both longest-segment indexes. Example: with five segments, index 1
		/// becomes 3.
		/// </summary>
		public virtual void Reverse()
		{
			base.Reverse();
			IndexOfLongestSegment2D = Count - 1 - IndexOfLongestSegment2D;
			IndexOfLongestSegment3D = Count - 1 - IndexOfLongestSegment3D;
			RotationXAngles.Reverse();
			BendingYAngles.Reverse();
			Geometry.Reverse();
			ForEach(delegate(Segment segment)
			{
				segment.Reverse();
			});
		}
	}
}
