// Stand-in for Tekla Structures' Open API (Tekla.Structures.dll, Tekla.Structures.Model.dll): the real one needs the
// running Tekla Structures program, which no registry serves. This file: the geometry, real math, only the members
// that the project calls.
namespace Tekla.Structures.Geometry3d
{
    using System;
    using System.Collections;

    /// <summary>
    /// Equality here is the default reference comparison, unlike Tekla's Point, which overrides
    /// Equals to compare coordinates within a small tolerance.
    /// </summary>
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point() { }

        public Point(double x, double y, double z = 0.0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z) { }

        public static Point operator +(Point p1, Point p2) => new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);

        public static Point operator -(Point p1, Point p2) => new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
    }

    public class Vector : Point
    {
        public Vector() { }

        public Vector(double x, double y, double z) : base(x, y, z) { }

        public Vector(Point point) : base(point) { }

        public double GetLength() => Math.Sqrt(Dot(this));

        public double Normalize()
        {
            double length = GetLength();
            if (length > 0.0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
            return length;
        }

        public Vector Cross(Vector v) => new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>The angle to the other vector in radians, 0..π.</summary>
        public double GetAngleBetween(Vector v)
        {
            double lengths = GetLength() * v.GetLength();
            return lengths == 0.0 ? 0.0 : Math.Acos(Math.Max(-1.0, Math.Min(1.0, Dot(v) / lengths)));
        }

        internal double Dot(Point v) => X * v.X + Y * v.Y + Z * v.Z;

        public static Vector operator *(Vector v, double multiplier) => new Vector(v.X * multiplier, v.Y * multiplier, v.Z * multiplier);
    }

    public static class Distance
    {
        public static double PointToPoint(Point p1, Point p2) => new Vector(p1 - p2).GetLength();
    }

    public static class Parallel
    {
        public static bool VectorToVector(Vector v1, Vector v2) => v1.Cross(v2).GetLength() <= 1e-9 * v1.GetLength() * v2.GetLength();
    }

    public class Line
    {
        public Point Origin;
        public Vector Direction;

        public Line(Point p1, Point p2)
        {
            Origin = new Point(p1);
            Direction = new Vector(p2 - p1);
        }
    }

    public class LineSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }

        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
    }

    public static class Intersection
    {
        /// <summary>The shortest segment between two lines, Point1 on the first; null for parallel lines.</summary>
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            Vector d1 = line1.Direction, d2 = line2.Direction, r = new Vector(line1.Origin - line2.Origin);
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d2.Dot(d2), d = d1.Dot(r), e = d2.Dot(r);
            double denominator = a * c - b * b;
            if (denominator <= 1e-12 * a * c)
                return null;
            double s = (b * e - c * d) / denominator, t = (a * e - b * d) / denominator;
            return new LineSegment(line1.Origin + d1 * s, line2.Origin + d2 * t);
        }
    }

    public class CoordinateSystem
    {
        public Point Origin;
        public Vector AxisX;
        public Vector AxisY;

        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin;
            AxisX = axisX;
            AxisY = axisY;
        }
    }

    public class PolyLine
    {
        public ArrayList Points = new ArrayList();
    }

    public class Matrix
    {
        private readonly double[,] m;   // row i: new coordinate i = m[i,0] X + m[i,1] Y + m[i,2] Z + m[i,3]

        internal Matrix(double[,] values) { m = values; }

        public Point Transform(Point p)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++)
                r[i] = m[i, 0] * p.X + m[i, 1] * p.Y + m[i, 2] * p.Z + m[i, 3];
            return new Point(r[0], r[1], r[2]);
        }
    }

    public static class MatrixFactory
    {
        /// <summary>Turns by the angle in radians about the axis; a positive angle turns clockwise seen from the axis' tip.</summary>
        public static Matrix Rotate(double angle, Vector axis)
        {
            var k = new Vector(axis);
            k.Normalize();
            double c = Math.Cos(-angle), s = Math.Sin(-angle), t = 1.0 - c;
            return new Matrix(new double[,]
            {
                { c + t * k.X * k.X, t * k.X * k.Y - s * k.Z, t * k.X * k.Z + s * k.Y, 0 },
                { t * k.X * k.Y + s * k.Z, c + t * k.Y * k.Y, t * k.Y * k.Z - s * k.X, 0 },
                { t * k.X * k.Z - s * k.Y, t * k.Y * k.Z + s * k.X, c + t * k.Z * k.Z, 0 },
            });
        }

        internal static Vector[] Axes(CoordinateSystem system)
        {
            var x = new Vector(system.AxisX);
            x.Normalize();
            Vector z = x.Cross(system.AxisY);
            z.Normalize();
            return new[] { x, z.Cross(x), z };
        }

        /// <summary>From the system's local coordinates to the coordinates it is given in.</summary>
        internal static Matrix FromCoordinateSystem(CoordinateSystem system)
        {
            Vector[] a = Axes(system);
            Point o = system.Origin;
            return new Matrix(new double[,]
            {
                { a[0].X, a[1].X, a[2].X, o.X },
                { a[0].Y, a[1].Y, a[2].Y, o.Y },
                { a[0].Z, a[1].Z, a[2].Z, o.Z },
            });
        }

        /// <summary>From the coordinates the system is given in to its local coordinates.</summary>
        internal static Matrix ToCoordinateSystem(CoordinateSystem system)
        {
            Vector[] a = Axes(system);
            return new Matrix(new double[,]
            {
                { a[0].X, a[0].Y, a[0].Z, -a[0].Dot(system.Origin) },
                { a[1].X, a[1].Y, a[1].Z, -a[1].Dot(system.Origin) },
                { a[2].X, a[2].Y, a[2].Z, -a[2].Dot(system.Origin) },
            });
        }
    }
}
