// Stand-in for Grasshopper.Kernel.Types: the "goo" wrappers Grasshopper passes between parameters
// (numbers, integers, text, booleans, colours, geometry, wrapped objects), with the usual casts
// between them and their plain values, and archive read/write of their values.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
    }

    public partial interface IGH_GeometricGoo : IGH_Goo
    {
    }

    [Serializable]
    public abstract partial class GH_Goo<T> : IGH_Goo
    {
        public T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T internal_data)
        {
            m_value = internal_data;
        }

        public virtual T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();

        public override string ToString() => m_value == null ? "Null" : m_value.ToString();

        public virtual object ScriptVariable() => m_value;

        static bool IsSimple(Type type) => type.IsPrimitive || type == typeof(string) || type == typeof(decimal);

        /// <summary>Takes the value of a goo or a plain value: the same type, or a number/text/boolean conversion.</summary>
        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo)
                source = goo.ScriptVariable();
            if (source is T value)
            {
                m_value = value;
                return true;
            }
            if (source is IConvertible && IsSimple(typeof(T)))
            {
                try
                {
                    m_value = (T)Convert.ChangeType(source, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>Gives the value as Q: the same type, or a number/text/boolean conversion.</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is Q value)
            {
                target = value;
                return true;
            }
            if (m_value is IConvertible && IsSimple(typeof(Q)))
            {
                try
                {
                    target = (Q)Convert.ChangeType(m_value, typeof(Q), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>Writes a number, text or boolean value as the item "value".</summary>
        public virtual bool Write(GH_IWriter writer)
        {
            if (m_value is IConvertible c && IsSimple(typeof(T)))
                writer.SetString("value", c.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            string text = null;
            if (IsSimple(typeof(T)) && reader.TryGetString("value", ref text))
                m_value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return true;
        }
    }

    [Serializable]
    public partial class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double number) : base(number) { }
        public override bool IsValid => !double.IsNaN(Value);
        public override string TypeName => "Number";
        public override string TypeDescription => "A double precision floating point number";
        public override IGH_Goo Duplicate() => new GH_Number(Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    [Serializable]
    public partial class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int number) : base(number) { }
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit signed integer";
        public override IGH_Goo Duplicate() => new GH_Integer(Value);
    }

    [Serializable]
    public partial class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string text) : base(text) { }
        public override bool IsValid => Value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A string of characters";
        public override IGH_Goo Duplicate() => new GH_String(Value);
    }

    [Serializable]
    public partial class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A boolean (true or false)";
        public override IGH_Goo Duplicate() => new GH_Boolean(Value);
    }

    [Serializable]
    public partial class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color colour) : base(colour) { }
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "An ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(Value);

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("argb", Value.ToArgb());
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            int argb = 0;
            if (reader.TryGetInt32("argb", ref argb))
                Value = Color.FromArgb(argb);
            return true;
        }
    }

    /// <summary>Any object that has no goo of its own.</summary>
    [Serializable]
    public partial class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override bool IsValid => Value != null;
        public override string TypeName => Value == null ? "Null" : Value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
    }

    /// <summary>Goo of Rhino geometry; the value is stored in archives as binary (geometry is serializable).</summary>
    [Serializable]
    public abstract partial class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public override bool IsValid => Value != null;
        public override string TypeDescription => "Rhino " + TypeName;

        public override bool Write(GH_IWriter writer)
        {
            if (m_value != null)
            {
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, m_value);
                    writer.SetString("geometry", Convert.ToBase64String(stream.ToArray()));
                }
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            string text = null;
            if (reader.TryGetString("geometry", ref text))
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(text)))
                    m_value = (T)new BinaryFormatter().Deserialize(stream);
            }
            return true;
        }
    }

    [Serializable]
    public partial class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep brep) : base(brep) { }
        public override string TypeName => "Brep";
        public override IGH_Goo Duplicate() => new GH_Brep(Value);

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo)
                source = goo.ScriptVariable();
            if (source is Surface surface)
                source = surface.ToBrep();
            else if (source is Mesh mesh)
                source = Brep.CreateFromMesh(mesh, true);
            return base.CastFrom(source);
        }
    }

    /// <summary>A surface, held as a single-face Brep as Grasshopper does.</summary>
    [Serializable]
    public partial class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(Surface surface) : base(surface.ToBrep()) { }
        public override string TypeName => "Surface";
        public override IGH_Goo Duplicate() => new GH_Surface(Value);

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo)
                source = goo.ScriptVariable();
            if (source is Surface surface)
                source = surface.ToBrep();
            return base.CastFrom(source);
        }
    }

    [Serializable]
    public partial class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh mesh) : base(mesh) { }
        public override string TypeName => "Mesh";
        public override IGH_Goo Duplicate() => new GH_Mesh(Value);

        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(Brep) && Value != null)
            {
                target = (Q)(object)Brep.CreateFromMesh(Value, true);
                return true;
            }
            return base.CastTo(ref target);
        }
    }

    [Serializable]
    public partial class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d point) : base(point) { }
        public override bool IsValid => Value.IsValid;
        public override string TypeName => "Point";
        public override IGH_Goo Duplicate() => new GH_Point(Value);
    }

    [Serializable]
    public partial class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line line) : base(line) { }
        public override bool IsValid => true;
        public override string TypeName => "Line";
        public override IGH_Goo Duplicate() => new GH_Line(Value);
    }
}

namespace Grasshopper.Kernel
{
    using Grasshopper.Kernel.Types;

    /// <summary>Turns plain values into goo: numbers, integers, text, booleans, colours, geometry, else a wrapper.</summary>
    public static partial class GH_Convert
    {
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case string s: return new GH_String(s);
                case bool b: return new GH_Boolean(b);
                case Color c: return new GH_Colour(c);
            }
            return (IGH_Goo)ToGeometricGoo(data) ?? new GH_ObjectWrapper(data);
        }

        /// <summary>
        /// Curves, planes and other Rhino types that Grasshopper's GH_Convert turns into their own
        /// goo give null here, so ToGoo wraps them in a GH_ObjectWrapper instead.
        /// </summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
                case IGH_GeometricGoo goo: return goo;
                case Brep brep: return new GH_Brep(brep);
                case Surface surface: return new GH_Surface(surface);
                case Mesh mesh: return new GH_Mesh(mesh);
                case Point3d point: return new GH_Point(point);
                case Line line: return new GH_Line(line);
            }
            return null;
        }
    }
}
