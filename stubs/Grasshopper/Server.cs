// Stand-in for Grasshopper's application side: Grasshopper.Instances (the active canvas and the
// component server), GH_ComponentServer (plug-in assemblies loaded in the process, their
// GH_AssemblyInfo and the objects they define), GH_AssemblyInfo, GH_Document (objects solved
// together, written to and read from an archive) and GH_FontServer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static partial class Instances
    {
        /// <summary>The canvas open in the Grasshopper editor; null until the host opens one.</summary>
        public static GH_Canvas ActiveCanvas { get; set; }

        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>What a plug-in assembly says about itself; Location is the file it was loaded from.</summary>
    public abstract partial class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public string Location { get; internal set; }
    }

    /// <summary>An object type a loaded assembly defines.</summary>
    public partial class GH_ObjectProxy
    {
        public Guid Guid { get; internal set; }
        public string Name { get; internal set; }
        public string NickName { get; internal set; }
        public GH_Exposure Exposure { get; internal set; }
        public Type Type { get; internal set; }

        public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    /// <summary>Finds plug-in assemblies and the objects they define among the assemblies loaded in the process.</summary>
    public partial class GH_ComponentServer
    {
        readonly Dictionary<Assembly, List<GH_ObjectProxy>> _proxies = new Dictionary<Assembly, List<GH_ObjectProxy>>();

        static readonly List<string> s_pluginFolders = new List<string>();

        static GH_ComponentServer()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => Resolve(new AssemblyName(e.Name).Name);
        }

        /// <summary>
        /// Finds an assembly by simple name, whatever version was asked for: one already loaded
        /// (a plug-in loaded from its file), else the dll beside a loaded plug-in file.
        /// </summary>
        static Assembly Resolve(string name)
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            string file = s_pluginFolders.Select(folder => Path.Combine(folder, name + ".dll")).FirstOrDefault(File.Exists);
            return file == null ? null : Assembly.LoadFrom(file);
        }

        static IEnumerable<Assembly> PluginAssemblies()
        {
            Assembly self = typeof(GH_ComponentServer).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic &&
                (a == self || a.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name)));
        }

        static IEnumerable<Type> ConcreteTypes(Assembly assembly, Type baseType)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
        }

        /// <summary>Loads a plug-in file (.gha) and gives its assembly info.</summary>
        public GH_AssemblyInfo LoadAssembly(string path)
        {
            path = Path.GetFullPath(path);
            s_pluginFolders.Add(Path.GetDirectoryName(path));
            Assembly assembly = Assembly.LoadFrom(path);
            return AssemblyInfos(assembly).FirstOrDefault();
        }

        static IEnumerable<GH_AssemblyInfo> AssemblyInfos(Assembly assembly)
        {
            foreach (Type type in ConcreteTypes(assembly, typeof(GH_AssemblyInfo)))
            {
                var info = (GH_AssemblyInfo)Activator.CreateInstance(type);
                info.Location = assembly.Location;
                yield return info;
            }
        }

        /// <summary>The assembly info with this id among the loaded plug-ins, or null.</summary>
        public GH_AssemblyInfo FindAssembly(Guid id) =>
            PluginAssemblies().SelectMany(AssemblyInfos).FirstOrDefault(info => info.Id == id);

        /// <summary>Every object type of the loaded plug-ins.</summary>
        public List<GH_ObjectProxy> ObjectProxies
        {
            get
            {
                var all = new List<GH_ObjectProxy>();
                foreach (Assembly assembly in PluginAssemblies())
                {
                    if (!_proxies.TryGetValue(assembly, out List<GH_ObjectProxy> list))
                    {
                        list = new List<GH_ObjectProxy>();
                        foreach (Type type in ConcreteTypes(assembly, typeof(GH_DocumentObject)))
                        {
                            try
                            {
                                var obj = (GH_DocumentObject)Activator.CreateInstance(type);
                                list.Add(new GH_ObjectProxy { Guid = obj.ComponentGuid, Name = obj.Name, NickName = obj.NickName, Exposure = obj.Exposure, Type = type });
                            }
                            catch (Exception)
                            {
                            }
                        }
                        _proxies[assembly] = list;
                    }
                    all.AddRange(list);
                }
                return all;
            }
        }

        /// <summary>A new instance of the object type with this component id, or null.</summary>
        public IGH_DocumentObject EmitObject(Guid id) => ObjectProxies.FirstOrDefault(p => p.Guid == id)?.CreateInstance();

        /// <summary>The object type with this name (or nickname), preferring ones not hidden.</summary>
        public GH_ObjectProxy FindObjectByName(string name, bool ignoreCase, bool ignoreAlias)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return ObjectProxies
                .Where(p => string.Equals(p.Name, name, comparison) || (!ignoreAlias && string.Equals(p.NickName, name, comparison)))
                .OrderBy(p => p.Exposure == GH_Exposure.hidden ? 1 : 0)
                .FirstOrDefault();
        }

        /// <summary>A type by its full name among the loaded assemblies.</summary>
        internal static Type FindType(string fullName) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
    }

    /// <summary>
    /// A definition: its objects are solved together and written to an archive with their
    /// component ids, then re-created through the component server, read and re-wired.
    /// </summary>
    public partial class GH_Document : GH_ISerializable
    {
        bool _solving;

        public List<IGH_DocumentObject> Objects { get; } = new List<IGH_DocumentObject>();

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            Objects.Add(obj);
            (obj as GH_DocumentObject)?.AddedToDocument(this);
            if (update)
                NewSolution(false);
            return true;
        }

        /// <summary>Solves every object not solved yet (all of them when expireAllObjects).</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (_solving)
                return;
            _solving = true;
            try
            {
                if (expireAllObjects)
                    foreach (IGH_ActiveObject obj in Objects.OfType<IGH_ActiveObject>())
                        obj.ExpireSolution(false);
                foreach (IGH_ActiveObject obj in Objects.OfType<IGH_ActiveObject>())
                    if (obj.Phase != GH_SolutionPhase.Computed)
                        obj.ComputeData();
            }
            finally
            {
                _solving = false;
            }
        }

        static IEnumerable<IGH_Param> AllParams(IGH_DocumentObject obj) =>
            obj is IGH_Component c ? c.Params.Input.Concat(c.Params.Output) : obj is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();

        public bool Write(GH_IWriter writer)
        {
            GH_IWriter objects = writer.CreateChunk("DefinitionObjects");
            objects.SetInt32("ObjectCount", Objects.Count);
            for (int i = 0; i < Objects.Count; i++)
            {
                GH_IWriter chunk = objects.CreateChunk("Object", i);
                chunk.SetGuid("GUID", Objects[i].ComponentGuid);
                chunk.SetString("Name", Objects[i].Name);
                Objects[i].Write(chunk.CreateChunk("Container"));
            }
            return true;
        }

        /// <summary>Re-creates each object by its component id, reads it, then restores the wires.</summary>
        public bool Read(GH_IReader reader)
        {
            GH_IReader objects = reader.FindChunk("DefinitionObjects");
            int count = objects.GetInt32("ObjectCount");
            for (int i = 0; i < count; i++)
            {
                GH_IReader chunk = objects.FindChunk("Object", i);
                IGH_DocumentObject obj = Instances.ComponentServer.EmitObject(chunk.GetGuid("GUID"));
                if (obj == null)
                    throw new InvalidOperationException("No loaded plug-in defines object " + chunk.GetString("Name") + ".");
                obj.Read(chunk.FindChunk("Container"));
                AddObject(obj, false);
            }
            Dictionary<Guid, IGH_Param> byId = Objects.SelectMany(AllParams).GroupBy(p => p.InstanceGuid).ToDictionary(g => g.Key, g => g.First());
            foreach (IGH_Param param in Objects.SelectMany(AllParams))
            {
                if (!(param is GH_ActiveObject active))
                    continue;
                foreach (Guid id in active.m_sourceIds)
                    if (byId.TryGetValue(id, out IGH_Param source))
                        param.AddSource(source);
            }
            return true;
        }
    }

    public static partial class GH_FontServer
    {
        static Font _standard;
        static Font _large;

        public static Font Standard => _standard ?? (_standard = new Font(FontFamily.GenericSansSerif, 8f));
        public static Font StandardAdjusted => Standard;
        public static Font Large => _large ?? (_large = new Font(FontFamily.GenericSansSerif, 10f));
        public static Font LargeAdjusted => Large;
    }
}
