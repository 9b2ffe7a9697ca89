// Stand-in for Grasshopper.Kernel's object model: document objects (name, ids, attributes,
// archive write/read), active objects (solution phase, runtime messages) and the enums of the
// kernel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item = 0,
        list = 1,
        tree = 2,
    }

    public enum GH_RuntimeMessageLevel
    {
        Blank = 0,
        Remark = 1,
        Warning = 10,
        Error = 20,
    }

    [Flags]
    public enum GH_Exposure
    {
        hidden = -1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128,
        obscure = 65536,
    }

    public enum GH_GetterResult
    {
        success = 0,
        cancel = 1,
        accept = 2,
    }

    public enum GH_SolutionPhase
    {
        Blank = 0,
        Collecting = 1,
        Collected = 2,
        Computing = 3,
        Computed = 4,
        Failed = 5,
    }

    public partial interface IGH_DocumentObject : GH_ISerializable
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid ComponentGuid { get; }
        Guid InstanceGuid { get; }
        GH_Exposure Exposure { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        void ExpireSolution(bool recompute);
        GH_Document OnPingDocument();
    }

    public partial interface IGH_ActiveObject : IGH_DocumentObject
    {
        GH_SolutionPhase Phase { get; set; }
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearRuntimeMessages();
        void CollectData();
        void ComputeData();
    }

    public abstract partial class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        GH_Document m_document;

        /// <summary>The component whose parameter this is; null for a top-level object.</summary>
        internal GH_DocumentObject m_owner;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            InstanceGuid = Guid.NewGuid();
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; private set; }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual IEnumerable<string> Keywords => null;
        protected virtual Bitmap Icon => null;

        public IGH_Attributes Attributes
        {
            get { return m_attributes; }
            set { m_attributes = value; }
        }

        public abstract void CreateAttributes();

        /// <summary>Runs once the object is constructed.</summary>
        protected virtual void PostConstructor()
        {
            CreateAttributes();
        }

        protected virtual string HtmlHelp_Source() => null;

        /// <summary>
        /// Does nothing here; in Grasshopper, calling ExpireSolution with recompute on an object in
        /// a document starts a new solution.
        /// </summary>
        public virtual void ExpireSolution(bool recompute)
        {
        }

        /// <summary>The document this object (or its owner) was added to.</summary>
        public GH_Document OnPingDocument() => m_owner != null ? m_owner.OnPingDocument() : m_document;

        public virtual void AddedToDocument(GH_Document document)
        {
            m_document = document;
        }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("InstanceGuid"))
                InstanceGuid = reader.GetGuid("InstanceGuid");
            string text = null;
            if (reader.TryGetString("Name", ref text))
                Name = text;
            if (reader.TryGetString("NickName", ref text))
                NickName = text;
            return true;
        }

        public override string ToString() => Name;
    }

    /// <summary>An object that takes part in solutions: it has a phase and keeps runtime messages.</summary>
    public abstract partial class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public GH_SolutionPhase Phase { get; set; }

        /// <summary>Ids of a parameter's sources read from an archive; the document wires them after reading.</summary>
        internal readonly List<Guid> m_sourceIds = new List<Guid>();

        public GH_RuntimeMessageLevel RuntimeMessageLevel =>
            _messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : _messages.Max(m => m.Key);

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            _messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            _messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public virtual void ClearRuntimeMessages() => _messages.Clear();

        public abstract void CollectData();
        public abstract void ComputeData();

        /// <summary>The parameters whose data goes downstream (a component's outputs, a parameter itself).</summary>
        internal abstract IEnumerable<IGH_Param> OutputParams();

        /// <summary>Drops the data a new solution has to make again.</summary>
        protected abstract void ClearExpiredData();

        /// <summary>The top-level object a parameter belongs to: its component, or itself.</summary>
        internal static IGH_ActiveObject TopLevel(IGH_Param param) =>
            (param as GH_DocumentObject)?.m_owner as IGH_ActiveObject ?? param;

        IEnumerable<GH_ActiveObject> DownStream() =>
            OutputParams().SelectMany(p => p.Recipients).Select(r => TopLevel(r) as GH_ActiveObject).Where(o => o != null).Distinct();

        /// <summary>
        /// Drops this object's solution and those of the objects downstream of it; with recompute,
        /// solves them again (through the document when the object is in one).
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
            if (Phase == GH_SolutionPhase.Computing)
                return;
            ClearExpiredData();
            Phase = GH_SolutionPhase.Blank;
            foreach (GH_ActiveObject obj in DownStream())
                if (obj.Phase != GH_SolutionPhase.Blank)
                    obj.ExpireSolution(false);
            if (!recompute)
                return;
            GH_Document document = OnPingDocument();
            if (document != null)
            {
                document.NewSolution(false);
                return;
            }
            var queue = new Queue<GH_ActiveObject>(new[] { this });
            var done = new HashSet<GH_ActiveObject>();
            while (queue.Count > 0)
            {
                GH_ActiveObject obj = queue.Dequeue();
                if (!done.Add(obj))
                    continue;
                if (obj.Phase != GH_SolutionPhase.Computed)
                    obj.ComputeData();
                foreach (GH_ActiveObject next in obj.DownStream())
                    queue.Enqueue(next);
            }
        }
    }
}
