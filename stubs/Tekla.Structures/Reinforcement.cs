// Stand-in for Tekla Structures' Open API (Tekla.Structures.Model.dll): the reinforcement, in plain geometry. A bar
// follows its polygon's points; a hooked end gets one more point, the hook's Length away along the end segment turned
// by the hook's angle about the normal of the bar's plane. A hook over 90° has its bend split into two equal halves, as
// in Tekla: a second corner 2·(Radius + Diameter/2)·tan(angle/4) away along the end segment turned by half the angle,
// then the hook's end beyond it. Each corner has the hook's Radius. Only the members that the project calls.
namespace Tekla.Structures.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Tekla.Structures.Geometry3d;

    public class RebarHookData
    {
        public enum RebarHookShapeEnum { NO_HOOK, HOOK_90_DEGREES, HOOK_135_DEGREES, HOOK_180_DEGREES, CUSTOM_HOOK }

        public RebarHookShapeEnum Shape { get; set; }
        public double Angle { get; set; }
        public double Radius { get; set; }
        public double Length { get; set; }

        internal RebarHookData Copy() => (RebarHookData)MemberwiseClone();

        internal double GetShapeAngle()
        {
            switch (Shape)
            {
                case RebarHookShapeEnum.HOOK_90_DEGREES: return 90.0;
                case RebarHookShapeEnum.HOOK_135_DEGREES: return 135.0;
                case RebarHookShapeEnum.HOOK_180_DEGREES: return 180.0;
                default: return Angle;
            }
        }
    }

    public class Polygon
    {
        public ArrayList Points = new ArrayList();

        internal Polygon Map(Matrix matrix) => new Polygon { Points = new ArrayList(Points.Cast<Point>().Select(matrix.Transform).ToList()) };
    }

    public class RebarGeometry
    {
        public double Diameter { get; set; }
        public ArrayList BendingRadiuses { get; set; }
        public PolyLine Shape { get; set; }
    }

    public abstract class Reinforcement : ModelObject
    {
        public string Size = "";
        public ArrayList RadiusValues = new ArrayList();
        public RebarHookData StartHook = new RebarHookData();
        public RebarHookData EndHook = new RebarHookData();
        public double StartPointOffsetValue;
        public double EndPointOffsetValue;
        internal ArrayList polygons = new ArrayList { new Polygon() };

        internal override void Map(Matrix matrix)
        {
            StartHook = StartHook.Copy();
            EndHook = EndHook.Copy();
            polygons = new ArrayList(polygons.Cast<Polygon>().Select(polygon => polygon.Map(matrix)).ToList());
        }

        /// <summary>One geometry a polygon; with hooks, the hooked ends carry their hook.</summary>
        public ArrayList GetRebarGeometries(bool withHooks)
        {
            var geometries = new ArrayList();
            double diameter = double.Parse(Size, CultureInfo.InvariantCulture);
            foreach (Polygon polygon in polygons)
            {
                List<Point> points = polygon.Points.Cast<Point>().Select(point => new Point(point)).ToList();
                var radiuses = new ArrayList();
                for (int i = 1; i < points.Count - 1; i++)
                    radiuses.Add(RadiusValues.Count == 0 ? 0.0 : (double)RadiusValues[Math.Min(i - 1, RadiusValues.Count - 1)]);
                if (withHooks)
                {
                    Vector normal = GetNormal(points);
                    if (StartHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK)
                    {
                        List<Point> hook = GetHookPoints(points[0], points[1], StartHook, diameter, normal, 1.0);
                        points.InsertRange(0, Enumerable.Reverse(hook));
                        radiuses.InsertRange(0, Enumerable.Repeat(StartHook.Radius, hook.Count).ToList());
                    }
                    if (EndHook.Shape != RebarHookData.RebarHookShapeEnum.NO_HOOK)
                    {
                        List<Point> hook = GetHookPoints(points[points.Count - 1], points[points.Count - 2], EndHook, diameter, normal, -1.0);
                        points.AddRange(hook);
                        radiuses.AddRange(Enumerable.Repeat(EndHook.Radius, hook.Count).ToList());
                    }
                }
                geometries.Add(new RebarGeometry
                {
                    Diameter = diameter,
                    BendingRadiuses = radiuses,
                    Shape = new PolyLine { Points = new ArrayList(points) }
                });
            }
            return geometries;
        }

        private static Vector GetNormal(List<Point> points)
        {
            for (int i = 2; i < points.Count; i++)
            {
                Vector normal = new Vector(points[i - 1] - points[i - 2]).Cross(new Vector(points[i] - points[i - 1]));
                if (normal.Normalize() > 1e-9)
                    return normal;
            }
            return new Vector(0, 0, 1);
        }

        /// <summary>
        /// The hook's points beyond the bar's end, turned toward the bar's inner side: clockwise at the start,
        /// counter-clockwise at the end.
        /// </summary>
        private static List<Point> GetHookPoints(Point end, Point previous, RebarHookData hook, double diameter, Vector normal, double sense)
        {
            var direction = new Vector(end - previous);
            direction.Normalize();
            double angle = hook.GetShapeAngle() * Math.PI / 180.0;
            var points = new List<Point>();
            if (Math.Abs(angle) > Math.PI / 2.0 + 1e-9)
            {
                Point half = MatrixFactory.Rotate(sense * angle / 2.0, normal).Transform(direction);
                end = end + new Vector(half) * (2.0 * (hook.Radius + diameter / 2.0) * Math.Tan(Math.Abs(angle) / 4.0));
                points.Add(end);
            }
            Point turned = MatrixFactory.Rotate(sense * angle, normal).Transform(direction);
            points.Add(end + new Vector(turned) * hook.Length);
            return points;
        }
    }

    public class SingleRebar : Reinforcement
    {
        public Polygon Polygon { get => (Polygon)polygons[0]; set => polygons[0] = value; }
    }

    public class RebarMesh : Reinforcement
    {
        public Polygon Polygon { get => (Polygon)polygons[0]; set => polygons[0] = value; }
    }

    public abstract class BaseRebarGroup : Reinforcement
    {
        public ArrayList Spacings = new ArrayList();

        protected BaseRebarGroup() { polygons = new ArrayList(); }

        public ArrayList Polygons { get => polygons; set => polygons = value; }
    }

    public class RebarGroup : BaseRebarGroup { }

    public class CircleRebarGroup : BaseRebarGroup
    {
        public enum CircleRebarGroupStirrupTypeEnum { STIRRUP_TYPE_POLYGONAL, STIRRUP_TYPE_SPIRAL }

        public CircleRebarGroupStirrupTypeEnum StirrupType;
    }
}
