// Stand-in for Grasshopper.Kernel.GH_Component and its helpers (parameter managers, parameter
// server, data access, preview arguments). Solving a component collects its inputs' data, runs
// SolveInstance once per iteration (longest list over item inputs and list branches) with a data
// access that converts goo to the requested types, and keeps the outputs and runtime messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            PostConstructor();
        }

        public GH_ComponentParamServer Params { get; private set; }
        public bool Hidden { get; set; }
        public string Message { get; set; }

        /// <summary>Creates the parameter server and the attributes, then registers the parameters.</summary>
        protected override void PostConstructor()
        {
            Params = new GH_ComponentParamServer(this);
            base.PostConstructor();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public override void CreateAttributes()
        {
            m_attributes = new GH_ComponentAttributes(this);
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>Collects the data of every input parameter.</summary>
        public override void CollectData()
        {
            ClearRuntimeMessages();
            foreach (IGH_Param input in Params.Input)
                input.CollectData();
            Phase = GH_SolutionPhase.Collected;
        }

        /// <summary>
        /// Solves the component: collects inputs when not just collected, stops with a warning when
        /// a required input has no data, else runs SolveInstance for each iteration; an exception
        /// becomes a runtime error.
        /// </summary>
        public override void ComputeData()
        {
            if (Phase == GH_SolutionPhase.Computing)
                return;
            if (Phase != GH_SolutionPhase.Collected)
                CollectData();
            Phase = GH_SolutionPhase.Computing;
            try
            {
                foreach (IGH_Param output in Params.Output)
                    output.ClearData();
                IGH_Param missing = Params.Input.FirstOrDefault(p => !p.Optional && p.VolatileDataCount == 0);
                if (missing != null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + missing.NickName + " failed to collect data");
                    return;
                }
                var access = new GH_DataAccess(this);
                for (int i = 0; i < access.Iterations; i++)
                {
                    access.Iteration = i;
                    SolveInstance(access);
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message);
            }
            finally
            {
                foreach (IGH_Param output in Params.Output)
                    output.Phase = GH_SolutionPhase.Computed;
                Phase = GH_SolutionPhase.Computed;
            }
        }

        internal override IEnumerable<IGH_Param> OutputParams() => Params.Output;

        /// <summary>Outputs are emptied; inputs fed by wires are collected again.</summary>
        protected override void ClearExpiredData()
        {
            foreach (IGH_Param output in Params.Output)
                output.ClearData();
            foreach (IGH_Param input in Params.Input.Where(p => p.SourceCount > 0))
                input.ClearData();
        }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
        }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
        }

        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
        }

        public void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        /// <summary>Writes each input and output parameter into chunks param_input/param_output with its index.</summary>
        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            for (int i = 0; i < Params.Input.Count; i++)
                Params.Input[i].Write(writer.CreateChunk("param_input", i));
            for (int i = 0; i < Params.Output.Count; i++)
                Params.Output[i].Write(writer.CreateChunk("param_output", i));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            for (int i = 0; i < Params.Input.Count; i++)
            {
                GH_IReader chunk = reader.FindChunk("param_input", i);
                if (chunk != null)
                    Params.Input[i].Read(chunk);
            }
            for (int i = 0; i < Params.Output.Count; i++)
            {
                GH_IReader chunk = reader.FindChunk("param_output", i);
                if (chunk != null)
                    Params.Output[i].Read(chunk);
            }
            return true;
        }

        /// <summary>Registers the component's input parameters.</summary>
        public partial class GH_InputParamManager
        {
            readonly GH_Component _owner;

            internal GH_InputParamManager(GH_Component owner)
            {
                _owner = owner;
            }

            public IGH_Param this[int index] => _owner.Params.Input[index];
            public int ParamCount => _owner.Params.Input.Count;

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                _owner.Params.RegisterInputParam(parameter);
                return ParamCount - 1;
            }

            int Add<P, G>(P param, string name, string nickname, string description, GH_ParamAccess access, object[] defaults)
                where P : GH_PersistentParam<G> where G : class, IGH_Goo
            {
                if (defaults.Length > 0)
                    param.SetPersistentData(defaults);
                return AddParameter(param, name, nickname, description, access);
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, params double[] @default) =>
                Add<Param_Number, GH_Number>(new Param_Number(), name, nickname, description, access, @default.Cast<object>().ToArray());

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, params string[] @default) =>
                Add<Param_String, GH_String>(new Param_String(), name, nickname, description, access, @default.Cast<object>().ToArray());

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, params bool[] @default) =>
                Add<Param_Boolean, GH_Boolean>(new Param_Boolean(), name, nickname, description, access, @default.Cast<object>().ToArray());

            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, params Color[] @default) =>
                Add<Param_Colour, GH_Colour>(new Param_Colour(), name, nickname, description, access, @default.Cast<object>().ToArray());

            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Geometry(), name, nickname, description, access);
        }

        /// <summary>Registers the component's output parameters.</summary>
        public partial class GH_OutputParamManager
        {
            readonly GH_Component _owner;

            internal GH_OutputParamManager(GH_Component owner)
            {
                _owner = owner;
            }

            public void AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                _owner.Params.RegisterOutputParam(parameter);
            }

            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Number(), name, nickname, description, access);

            public void AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_GenericObject(), name, nickname, description, access);
        }
    }

    /// <summary>The input and output parameters of a component.</summary>
    public partial class GH_ComponentParamServer
    {
        internal GH_ComponentParamServer(GH_Component owner)
        {
            Owner = owner;
        }

        public GH_Component Owner { get; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        void Attach(IGH_Param param)
        {
            if (param is GH_DocumentObject obj)
                obj.m_owner = Owner;
            param.Attributes = new GH_LinkedParamAttributes(param, Owner.Attributes);
        }

        public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);

        public bool RegisterInputParam(IGH_Param param, int index)
        {
            Input.Insert(index, param);
            Attach(param);
            return true;
        }

        public bool RegisterOutputParam(IGH_Param param) => RegisterOutputParam(param, Output.Count);

        public bool RegisterOutputParam(IGH_Param param, int index)
        {
            Output.Insert(index, param);
            Attach(param);
            return true;
        }

        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);

        /// <summary>Removes an input; with isolate its wires are removed too.</summary>
        public bool UnregisterInputParameter(IGH_Param param, bool isolate)
        {
            if (!Input.Remove(param))
                return false;
            if (isolate)
                param.RemoveAllSources();
            return true;
        }

        public bool UnregisterOutputParameter(IGH_Param param) => UnregisterOutputParameter(param, true);

        /// <summary>Removes an output; with isolate the wires to its recipients are removed too.</summary>
        public bool UnregisterOutputParameter(IGH_Param param, bool isolate)
        {
            if (!Output.Remove(param))
                return false;
            if (isolate)
                foreach (IGH_Param recipient in param.Recipients.ToList())
                    recipient.RemoveSource(param);
            return true;
        }

        /// <summary>Tells the owner its parameters changed: its layout is made again.</summary>
        public void OnParametersChanged()
        {
            Owner.Attributes?.ExpireLayout();
        }
    }

    public partial interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    /// <summary>
    /// The data access of one solve. Item inputs give item i of their data (the last one when
    /// shorter), list inputs branch i, tree inputs everything. Item outputs collect in branch {0};
    /// list outputs in {0}, or {0;i} when there are several iterations.
    /// </summary>
    internal partial class GH_DataAccess : IGH_DataAccess
    {
        readonly GH_Component _component;

        internal GH_DataAccess(GH_Component component)
        {
            _component = component;
            Iterations = 1;
            foreach (IGH_Param input in component.Params.Input)
            {
                if (input.Access == GH_ParamAccess.item)
                    Iterations = Math.Max(Iterations, input.VolatileDataCount);
                else if (input.Access == GH_ParamAccess.list)
                    Iterations = Math.Max(Iterations, input.VolatileData.PathCount);
            }
        }

        public int Iteration { get; internal set; }
        internal int Iterations { get; }

        IGH_Param Input(int index) =>
            index >= 0 && index < _component.Params.Input.Count ? _component.Params.Input[index] : null;

        IGH_Param Output(int index) =>
            index >= 0 && index < _component.Params.Output.Count ? _component.Params.Output[index] : null;

        /// <summary>Goo as T: the goo itself, its CastTo, a new goo T cast from it, or its plain value.</summary>
        bool Convert<T>(IGH_Goo goo, out T value)
        {
            value = default(T);
            if (goo is T same)
            {
                value = same;
                return true;
            }
            if (goo.CastTo(ref value))
                return true;
            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface)
            {
                var target = (IGH_Goo)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(goo))
                {
                    value = (T)target;
                    return true;
                }
            }
            if (goo.ScriptVariable() is T plain)
            {
                value = plain;
                return true;
            }
            _component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + goo.TypeName + " to " + typeof(T).Name);
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            IGH_Param param = Input(index);
            if (param == null)
                return false;
            List<IGH_Goo> items = param.VolatileData.AllData(false).ToList();
            if (items.Count == 0)
                return false;
            IGH_Goo goo = items[Math.Min(Iteration, items.Count - 1)];
            if (goo == null || !Convert(goo, out T value))
                return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            IGH_Param param = Input(index);
            if (param == null || param.VolatileData.PathCount == 0)
                return false;
            IList<GH_Path> paths = param.VolatileData.Paths;
            foreach (IGH_Goo goo in param.VolatileData.get_Branch(paths[Math.Min(Iteration, paths.Count - 1)]))
            {
                if (goo == null)
                    list.Add(default(T));
                else if (Convert(goo, out T value))
                    list.Add(value);
            }
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            IGH_Param param = Input(index);
            if (param == null || param.VolatileDataCount == 0)
                return false;
            foreach (GH_Path path in param.VolatileData.Paths)
            {
                List<T> branch = tree.EnsurePath(path);
                foreach (IGH_Goo goo in param.VolatileData.get_Branch(path))
                    branch.Add(goo != null && Convert(goo, out T value) ? value : default(T));
            }
            return true;
        }

        GH_Path OutputPath(IGH_Param param) =>
            param.Access == GH_ParamAccess.item || Iterations == 1 ? new GH_Path(0) : new GH_Path(0, Iteration);

        public bool SetData(int index, object data)
        {
            IGH_Param param = Output(index);
            if (param == null)
                return false;
            param.AddVolatileData(OutputPath(param), -1, data);
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            IGH_Param param = Output(index);
            if (param == null)
                return false;
            GH_Path path = OutputPath(param);
            param.AddVolatileDataList(path, data ?? new object[0]);
            return true;
        }
    }

    public partial interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        RhinoViewport Viewport { get; }
    }

    /// <summary>Preview arguments for one redraw: a display that records what is drawn, and a viewport.</summary>
    public partial class GH_PreviewArgs : IGH_PreviewArgs
    {
        public DisplayPipeline Display { get; } = new DisplayPipeline();
        public RhinoViewport Viewport { get; } = new RhinoViewport();
    }
}
