// Stand-in for Grasshopper's parameters (Grasshopper.Kernel.IGH_Param, GH_Param<T>,
// GH_PersistentParam<T>, Grasshopper.Kernel.Parameters.Param_*): a parameter holds volatile data
// (set by the host, collected from its sources, or copied from its persistent/default data),
// converts what it receives into its own goo type, and is wired to sources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        Type Type { get; }
        string TypeName { get; }
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddVolatileData(GH_Path path, int index, object data);
        void AddVolatileDataList(GH_Path path, IEnumerable list);
        void ClearData();
    }

    public abstract partial class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        readonly List<IGH_Param> _sources = new List<IGH_Param>();
        readonly List<IGH_Param> _recipients = new List<IGH_Param>();

        /// <summary>True while the volatile data is a copy of the local (persistent) data.</summary>
        bool m_localCopy;

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory)
        {
            Access = access;
            PostConstructor();
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public Type Type => typeof(T);
        public string TypeName => typeof(T).Name;

        public IList<IGH_Param> Sources => _sources.AsReadOnly();
        public int SourceCount => _sources.Count;
        public IList<IGH_Param> Recipients => _recipients;

        public IGH_Structure VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        public override void CreateAttributes()
        {
            m_attributes = new GH_FloatingParamAttributes(this);
        }

        /// <summary>Wires this parameter to take the data of <paramref name="source"/>.</summary>
        public void AddSource(IGH_Param source)
        {
            if (_sources.Contains(source))
                return;
            _sources.Add(source);
            source.Recipients.Add(this);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (_sources.Remove(source))
                source.Recipients.Remove(this);
        }

        public void RemoveAllSources()
        {
            foreach (IGH_Param source in _sources.ToList())
                RemoveSource(source);
        }

        /// <summary>Sets item <paramref name="index"/> of a branch (appends when index is -1 or past the end).</summary>
        public void AddVolatileData(GH_Path path, int index, object data)
        {
            if (m_localCopy)
                ClearData();
            List<T> branch = m_data.EnsurePath(path);
            T goo = ConvertData(data);
            if (index < 0 || index >= branch.Count)
                branch.Add(goo);
            else
                branch[index] = goo;
        }

        public void AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            foreach (object item in list)
                AddVolatileData(path, -1, item);
        }

        public virtual void ClearData()
        {
            m_data.Clear();
            m_localCopy = false;
            Phase = GH_SolutionPhase.Blank;
        }

        /// <summary>The parameter's own conversion of incoming data, tried before the general ones.</summary>
        protected virtual T PreferredCast(object data) => null;

        /// <summary>
        /// Converts data into T: the same goo, the parameter's PreferredCast, goo made from a plain
        /// value, or a new T cast from the value. A failure is a runtime error and gives null.
        /// </summary>
        protected T ConvertData(object data)
        {
            if (data == null)
                return null;
            if (data is T same)
                return same;
            try
            {
                T preferred = PreferredCast(data);
                if (preferred != null)
                    return preferred;
            }
            catch (Exception)
            {
            }
            if (typeof(T).IsAbstract || typeof(T).IsInterface)
            {
                IGH_Goo goo = typeof(IGH_GeometricGoo).IsAssignableFrom(typeof(T)) ? GH_Convert.ToGeometricGoo(data) : GH_Convert.ToGoo(data);
                if (goo is T converted)
                    return converted;
            }
            else
            {
                var target = (T)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(data))
                    return target;
            }
            string from = data is IGH_Goo g ? g.TypeName : data.GetType().Name;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + from + " to " + TypeName);
            return null;
        }

        /// <summary>Fills the volatile data when nothing else did (persistent parameters copy their data).</summary>
        protected virtual void CollectLocalData()
        {
        }

        /// <summary>
        /// Takes the data of the sources (solving their owners first when needed), converted to T;
        /// without sources keeps the data the host set, or (again) copies the local data when the
        /// host set none.
        /// </summary>
        public override void CollectData()
        {
            if (_sources.Count > 0 || m_localCopy)
                ClearData();
            if (_sources.Count > 0)
            {
                foreach (IGH_Param source in _sources)
                {
                    IGH_ActiveObject top = GH_ActiveObject.TopLevel(source);
                    if (top.Phase != GH_SolutionPhase.Computed && top.Phase != GH_SolutionPhase.Computing)
                        top.ComputeData();
                    foreach (GH_Path path in source.VolatileData.Paths)
                    {
                        List<T> branch = m_data.EnsurePath(path);
                        foreach (object item in source.VolatileData.get_Branch(path))
                            branch.Add(ConvertData(item));
                    }
                }
            }
            else if (m_data.IsEmpty)
            {
                CollectLocalData();
                m_localCopy = !m_data.IsEmpty;
            }
            Phase = GH_SolutionPhase.Collected;
        }

        /// <summary>Solving a parameter on its own is collecting its data.</summary>
        public override void ComputeData()
        {
            if (Phase != GH_SolutionPhase.Collected)
                CollectData();
            Phase = GH_SolutionPhase.Computed;
        }

        internal override IEnumerable<IGH_Param> OutputParams() => new IGH_Param[] { this };

        /// <summary>A component's parameter expires its component; a parameter on its own expires itself.</summary>
        public override void ExpireSolution(bool recompute)
        {
            if (m_owner != null)
                m_owner.ExpireSolution(recompute);
            else
                base.ExpireSolution(recompute);
        }

        protected override void ClearExpiredData() => ClearData();

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetInt32("Access", (int)Access);
            writer.SetBoolean("Optional", Optional);
            writer.SetInt32("SourceCount", _sources.Count);
            for (int i = 0; i < _sources.Count; i++)
                writer.SetGuid("Source", i, _sources[i].InstanceGuid);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            int value = 0;
            if (reader.TryGetInt32("Access", ref value))
                Access = (GH_ParamAccess)value;
            bool optional = false;
            if (reader.TryGetBoolean("Optional", ref optional))
                Optional = optional;
            m_sourceIds.Clear();
            if (reader.TryGetInt32("SourceCount", ref value))
                for (int i = 0; i < value; i++)
                    m_sourceIds.Add(reader.GetGuid("Source", i));
            return true;
        }
    }

    /// <summary>A parameter that also keeps persistent (user-set or default) data, used when nothing else gives data.</summary>
    public abstract partial class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item)
        {
        }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        /// <summary>Replaces the persistent data with these values (branch {0}) and drops the volatile data.</summary>
        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (object value in values)
                PersistentData.Append(ConvertData(value), new GH_Path(0));
            ClearData();
        }

        protected override void CollectLocalData()
        {
            foreach (GH_Path path in PersistentData.Paths)
                m_data.AppendRange(PersistentData.get_Branch(path), path);
        }

        /// <summary>
        /// Both prompts always answer cancel and never ask for values or change the ref argument,
        /// unlike Grasshopper, where they are abstract and each persistent parameter type asks the
        /// user in Rhino for one value or a list.
        /// </summary>
        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;

        /// <summary>Writes the persistent data: each item's goo type and its own archive chunk.</summary>
        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            GH_IWriter data = writer.CreateChunk("PersistentData");
            for (int b = 0; b < PersistentData.PathCount; b++)
            {
                GH_Path path = PersistentData.Paths[b];
                List<T> items = PersistentData.get_Branch(path);
                GH_IWriter branch = data.CreateChunk("Branch", b);
                branch.SetString("Path", path.ToString());
                branch.SetInt32("Count", items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] == null)
                        continue;
                    GH_IWriter item = branch.CreateChunk("Item", i);
                    item.SetString("TypeName", items[i].GetType().FullName);
                    items[i].Write(item);
                }
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            GH_IReader data = reader.FindChunk("PersistentData");
            if (data == null)
                return true;
            PersistentData.Clear();
            GH_IReader branch;
            for (int b = 0; (branch = data.FindChunk("Branch", b)) != null; b++)
            {
                GH_Path path = GH_Path.Parse(branch.GetString("Path"));
                PersistentData.EnsurePath(path);
                int count = branch.GetInt32("Count");
                for (int i = 0; i < count; i++)
                {
                    GH_IReader item = branch.FindChunk("Item", i);
                    T goo = null;
                    if (item != null)
                    {
                        goo = (T)Activator.CreateInstance(GH_ComponentServer.FindType(item.GetString("TypeName")));
                        goo.Read(item);
                    }
                    PersistentData.Append(goo, path);
                }
            }
            ClearData();
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of numbers", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("5a1bd9f4-0b7e-4f0b-9e0a-3f3d2b7c6a11");
    }

    public partial class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integers", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("9c2e6d1a-4b8f-4c3d-8e71-2a6f5b0d9e22");
    }

    public partial class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("c4f0a7e2-61d3-4a9b-b5e8-7d2c1f3a8b33");
    }

    public partial class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of booleans", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("2d7b9f3c-8a15-4e6d-a0c4-5b8e2f1d7c44");
    }

    public partial class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Contains a collection of colours", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("e8a3c5d1-7f29-4b0e-9c6a-1d4f8b2e3a55");
    }

    public partial class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("7b1e4f2a-9d3c-4a8b-b6e0-3c5a9d1f2b66");
    }

    public partial class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Data", "Contains a collection of generic data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("3f6c8a1d-2e4b-4d7f-8a9c-6e1b3d5f4c77");
    }
}
