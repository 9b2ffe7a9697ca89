// Stand-in for RhinoCommon's value types in Rhino.Geometry (Point3d, Point3f, Vector3d, Plane,
// Line, Interval, BoundingBox): plain 3D arithmetic in double precision.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public partial struct Point3d
    {
        public double X;
        public double Y;
        public double Z;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The unset point: every coordinate is RhinoMath's unset value.</summary>
        public static Point3d Unset => new Point3d(UnsetValue, UnsetValue, UnsetValue);
        public static Point3d Origin => new Point3d(0, 0, 0);
        internal const double UnsetValue = -1.23432101234321E+308;

        /// <summary>
        /// Only the unset value is rejected here, so a NaN or infinite coordinate still counts as
        /// valid; RhinoCommon rejects those as well.
        /// </summary>
        public bool IsValid => X != UnsetValue && Y != UnsetValue && Z != UnsetValue;

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Point3d Add(Point3d point, Vector3d vector) => point + vector;

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator /(Point3d a, double t) => new Point3d(a.X / t, a.Y / t, a.Z / t);
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);

        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public partial struct Point3f
    {
        public float X;
        public float Y;
        public float Z;

        public Point3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public partial struct Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static Vector3d Add(Vector3d a, Vector3d b) => a + b;
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    [Serializable]
    public partial struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            // The two directions are stored exactly as given: they are not unitized, not made
            // perpendicular, and no Z axis is derived. RhinoCommon's constructor unitizes the X
            // direction and makes the Y direction perpendicular to it. As a result, PointAt here
            // scales by the given vector lengths; for example, an X direction of (2,0,0) puts u =
            // 1 two units from the origin.
            Origin = origin;
            XAxis = xDirection;
            YAxis = yDirection;
        }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        /// <summary>The point at plane coordinates (u, v).</summary>
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
    }

    [Serializable]
    public partial struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }
    }

    [Serializable]
    public partial struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }

        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }
    }

    [Serializable]
    public partial struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
            : this(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ))
        {
        }

        /// <summary>The eight corners: the bottom four counter-clockwise, then the top four.</summary>
        public Point3d[] GetCorners()
        {
            Point3d a = Min, b = Max;
            return new[]
            {
                new Point3d(a.X, a.Y, a.Z), new Point3d(b.X, a.Y, a.Z), new Point3d(b.X, b.Y, a.Z), new Point3d(a.X, b.Y, a.Z),
                new Point3d(a.X, a.Y, b.Z), new Point3d(b.X, a.Y, b.Z), new Point3d(b.X, b.Y, b.Z), new Point3d(a.X, b.Y, b.Z),
            };
        }
    }
}
