// Stand-in for RhinoCommon's geometry classes in Rhino.Geometry (GeometryBase, Mesh, Brep, Surface,
// AreaMassProperties, VolumeMassProperties). Meshes and breps are made of planar polygon faces;
// area, volume, closedness and vertices are computed from those faces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public abstract partial class GeometryBase
    {
        public abstract ObjectType ObjectType { get; }

        /// <summary>The planar polygon faces of this geometry, used for area and volume.</summary>
        internal abstract IEnumerable<Point3d[]> FaceLoops();

        /// <summary>True when every edge, its ends merged by position, is shared by exactly two faces.</summary>
        internal bool IsClosedSurface()
        {
            var index = new Dictionary<string, int>();
            var edges = new Dictionary<(int, int), int>();
            int faces = 0;
            foreach (Point3d[] loop in FaceLoops())
            {
                faces++;
                for (int i = 0; i < loop.Length; i++)
                {
                    int a = VertexKey(index, loop[i]);
                    int b = VertexKey(index, loop[(i + 1) % loop.Length]);
                    if (a == b)
                        continue;
                    var key = a < b ? (a, b) : (b, a);
                    edges[key] = edges.TryGetValue(key, out int n) ? n + 1 : 1;
                }
            }
            return faces > 0 && edges.Values.All(n => n == 2);
        }

        internal static int VertexKey(Dictionary<string, int> index, Point3d p)
        {
            string key = FormattableString.Invariant($"{Math.Round(p.X, 9)};{Math.Round(p.Y, 9)};{Math.Round(p.Z, 9)}");
            if (!index.TryGetValue(key, out int i))
            {
                i = index.Count;
                index.Add(key, i);
            }
            return i;
        }
    }

    [Serializable]
    public partial struct MeshFace
    {
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;

        public MeshFace(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
    }

    [Serializable]
    public partial class MeshVertexList : IEnumerable<Point3f>
    {
        readonly List<Point3f> _items = new List<Point3f>();

        public int Count => _items.Count;
        public Point3f this[int index] => _items[index];

        public int Add(double x, double y, double z)
        {
            _items.Add(new Point3f((float)x, (float)y, (float)z));
            return _items.Count - 1;
        }

        public int Add(Point3d vertex) => Add(vertex.X, vertex.Y, vertex.Z);

        public IEnumerator<Point3f> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    [Serializable]
    public partial class MeshFaceList : IEnumerable<MeshFace>
    {
        readonly List<MeshFace> _items = new List<MeshFace>();

        public int Count => _items.Count;
        public MeshFace this[int index] => _items[index];

        public int AddFace(int a, int b, int c) => AddFace(a, b, c, c);

        public int AddFace(int a, int b, int c, int d)
        {
            _items.Add(new MeshFace(a, b, c, d));
            return _items.Count - 1;
        }

        public IEnumerator<MeshFace> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>A polygon mesh of triangles and quads.</summary>
    [Serializable]
    public partial class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        public override ObjectType ObjectType => ObjectType.Mesh;
        public bool IsClosed => IsClosedSurface();

        internal override IEnumerable<Point3d[]> FaceLoops()
        {
            foreach (MeshFace f in Faces)
            {
                var ids = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
                yield return ids.Select(i => (Point3d)Vertices[i]).ToArray();
            }
        }
    }

    [Serializable]
    public partial class BrepVertex
    {
        public Point3d Location { get; internal set; }
    }

    [Serializable]
    public partial class BrepVertexList : IEnumerable<BrepVertex>
    {
        internal readonly List<BrepVertex> Items = new List<BrepVertex>();

        public int Count => Items.Count;
        public BrepVertex this[int index] => Items[index];

        public IEnumerator<BrepVertex> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>A boundary representation made of planar polygon faces.</summary>
    [Serializable]
    public partial class Brep : GeometryBase
    {
        readonly List<Point3d[]> _faces = new List<Point3d[]>();

        public override ObjectType ObjectType => ObjectType.Brep;

        /// <summary>The distinct corner points of the faces, in the order first met.</summary>
        public BrepVertexList Vertices
        {
            get
            {
                // Each read builds a new list from the face corners, merged by rounded position,
                // so nothing done to the returned list reaches the brep; in RhinoCommon the vertex
                // list belongs to the brep's own topology.
                var list = new BrepVertexList();
                var index = new Dictionary<string, int>();
                foreach (Point3d p in _faces.SelectMany(f => f))
                {
                    if (VertexKey(index, p) == list.Count)
                        list.Items.Add(new BrepVertex { Location = p });
                }
                return list;
            }
        }

        public bool IsSolid => IsClosedSurface();

        internal override IEnumerable<Point3d[]> FaceLoops() => _faces;

        internal static Brep FromLoops(IEnumerable<Point3d[]> loops)
        {
            var brep = new Brep();
            brep._faces.AddRange(loops);
            return brep;
        }

        /// <summary>A closed box with outward-facing faces.</summary>
        public static Brep CreateFromBox(BoundingBox box)
        {
            Point3d[] c = box.GetCorners();
            int[][] faces =
            {
                new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 },
                new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 },
            };
            return FromLoops(faces.Select(f => f.Select(i => c[i]).ToArray()));
        }

        /// <summary>One planar face through four corners (an open brep).</summary>
        public static Brep CreateFromCornerPoints(Point3d a, Point3d b, Point3d c, Point3d d, double tolerance)
        {
            // The tolerance argument is ignored, and the four points become one flat polygon face
            // even when they are not coplanar; RhinoCommon uses the tolerance when it builds the
            // face.
            return FromLoops(new[] { new[] { a, b, c, d } });
        }

        /// <summary>One face for each mesh face.</summary>
        public static Brep CreateFromMesh(Mesh mesh, bool trimmedTriangles)
        {
            // The trimmedTriangles argument is ignored, so each triangle or quad becomes one
            // polygon face whatever its value; RhinoCommon uses the flag to choose how triangles
            // are turned into brep faces.
            return FromLoops(mesh.FaceLoops());
        }
    }

    [Serializable]
    public abstract partial class Surface : GeometryBase
    {
        public override ObjectType ObjectType => ObjectType.Surface;

        public Brep ToBrep() => Brep.FromLoops(FaceLoops());
    }

    /// <summary>A rectangle of a plane, spanning the two intervals along its X and Y axes.</summary>
    [Serializable]
    public partial class PlaneSurface : Surface
    {
        readonly Plane _plane;
        readonly Interval _x;
        readonly Interval _y;

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            _plane = plane;
            _x = xExtents;
            _y = yExtents;
        }

        internal override IEnumerable<Point3d[]> FaceLoops()
        {
            yield return new[]
            {
                _plane.PointAt(_x.T0, _y.T0), _plane.PointAt(_x.T1, _y.T0),
                _plane.PointAt(_x.T1, _y.T1), _plane.PointAt(_x.T0, _y.T1),
            };
        }
    }

    public partial class AreaMassProperties
    {
        public double Area { get; private set; }

        public static AreaMassProperties Compute(Brep brep) => Compute((GeometryBase)brep);
        public static AreaMassProperties Compute(Mesh mesh) => Compute((GeometryBase)mesh);

        static AreaMassProperties Compute(GeometryBase geometry)
        {
            double area = 0;
            foreach (Point3d[] loop in geometry.FaceLoops())
            {
                var normal = new Vector3d(0, 0, 0);
                for (int i = 1; i + 1 < loop.Length; i++)
                    normal += Vector3d.CrossProduct(loop[i] - loop[0], loop[i + 1] - loop[0]);
                area += normal.Length / 2;
            }
            return new AreaMassProperties { Area = area };
        }
    }

    public partial class VolumeMassProperties
    {
        public double Volume { get; private set; }

        public static VolumeMassProperties Compute(Brep brep) => Compute((GeometryBase)brep);
        public static VolumeMassProperties Compute(Mesh mesh) => Compute((GeometryBase)mesh);

        /// <summary>The enclosed volume (sum of signed tetrahedra); null for an open surface.</summary>
        static VolumeMassProperties Compute(GeometryBase geometry)
        {
            if (!geometry.IsClosedSurface())
                return null;
            double volume = 0;
            foreach (Point3d[] loop in geometry.FaceLoops())
            {
                var p0 = loop[0] - Point3d.Origin;
                for (int i = 1; i + 1 < loop.Length; i++)
                    volume += p0 * Vector3d.CrossProduct(loop[i] - Point3d.Origin, loop[i + 1] - Point3d.Origin);
            }
            return new VolumeMassProperties { Volume = Math.Abs(volume) / 6 };
        }
    }
}
