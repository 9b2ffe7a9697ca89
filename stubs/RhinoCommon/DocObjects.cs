// Stand-in for RhinoCommon's document side (Rhino.RhinoDoc, Rhino.DocObjects): the active document
// keeps every object baked into it, with its geometry and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public enum ObjectType
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Surface = 8,
        Brep = 16,
        Mesh = 32,
    }

    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1,
        ColorFromMaterial = 2,
        ColorFromParent = 3,
    }

    public enum TextHorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum TextVerticalAlignment
    {
        Top = 0,
        Middle = 3,
        Bottom = 6,
    }

    public partial class ObjectAttributes
    {
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; }
    }

    /// <summary>An object of the document: its id, geometry and attributes.</summary>
    public partial class RhinoObject
    {
        public Guid Id { get; internal set; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
    }
}

namespace Rhino
{
    public partial class RhinoDoc
    {
        static RhinoDoc _active;

        /// <summary>The document open in Rhino; created on first use.</summary>
        public static RhinoDoc ActiveDoc => _active ?? (_active = new RhinoDoc());

        public Rhino.DocObjects.Tables.ObjectTable Objects { get; } = new Rhino.DocObjects.Tables.ObjectTable();
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly List<RhinoObject> _objects = new List<RhinoObject>();

        public int Count => _objects.Count;

        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);

        public RhinoObject FindId(Guid id) => _objects.FirstOrDefault(o => o.Id == id);

        Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            // The geometry and attributes are kept here by reference, so later changes to the
            // caller's objects show through the stored object; RhinoCommon adds copies of them to
            // the document instead.
            var obj = new RhinoObject { Id = Guid.NewGuid(), Geometry = geometry, Attributes = attributes ?? new ObjectAttributes() };
            _objects.Add(obj);
            return obj.Id;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _objects.GetEnumerator();
    }
}
