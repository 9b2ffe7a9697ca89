// Stand-in for Tekla.Structures.Model.Model of the Tekla Structures API: the model open in
// Tekla Structures is the JSON file named by the environment variable TEKLA_MODEL
// (see sample-model.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// The open model. Its file is read at the first call that needs it.
    /// </summary>
    public class Model
    {
        private ModelFile file;

        private ModelFile File
        {
            get
            {
                if (file == null)
                    file = ModelFile.Load();
                return file;
            }
        }

        public ModelInfo GetInfo()
        {
            return new ModelInfo { ModelName = File.Name };
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector(File.Build());
        }
    }

    public class ModelInfo
    {
        public string ModelName;
    }

    public class ModelObjectSelector
    {
        private readonly List<ModelObject> objects;

        internal ModelObjectSelector(List<ModelObject> objects)
        {
            this.objects = objects;
        }

        /// <summary>
        /// The objects whose "type" in the model file is the name of the given kind, in file order.
        /// </summary>
        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type)
        {
            return new ModelObjectEnumerator(objects.Where(o => o.Type == type).ToList());
        }
    }

    public class ModelObjectEnumerator : IEnumerator, IEnumerable
    {
        private readonly List<ModelObject> objects;
        private int index = -1;

        internal ModelObjectEnumerator(List<ModelObject> objects)
        {
            this.objects = objects;
        }

        public ModelObject Current
        {
            get { return objects[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            index++;
            return index < objects.Count;
        }

        public void Reset()
        {
            index = -1;
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }
    }

    /// <summary>
    /// The model file: {"name", "version", "objects": [{"id", "type", "name", "class", "material",
    /// "profile", "size", "bars", "meshType", "phase": {"number", "name", "comment"}, "father" (an id),
    /// "report": {report property: value}}]}.
    /// </summary>
    internal class ModelFile
    {
        [JsonProperty("name")] public string Name;
        [JsonProperty("version")] public string Version;
        [JsonProperty("objects")] public List<ObjectEntry> Objects = new List<ObjectEntry>();

        internal class ObjectEntry
        {
            [JsonProperty("id")] public int Id;
            [JsonProperty("type")] public string Type;
            [JsonProperty("name")] public string Name = "";
            [JsonProperty("class")] public string Class = "";
            [JsonProperty("material")] public string Material = "";
            [JsonProperty("profile")] public string Profile = "";
            [JsonProperty("size")] public string Size = "";
            [JsonProperty("bars")] public int Bars;
            [JsonProperty("meshType")] public string MeshType;
            [JsonProperty("phase")] public PhaseEntry Phase = new PhaseEntry();
            [JsonProperty("father")] public int? Father;
            [JsonProperty("report")] public Dictionary<string, JValue> Report = new Dictionary<string, JValue>();
        }

        internal class PhaseEntry
        {
            [JsonProperty("number")] public int Number;
            [JsonProperty("name")] public string Name = "";
            [JsonProperty("comment")] public string Comment = "";
        }

        /// <summary>
        /// Reads the file named by TEKLA_MODEL; a model without a name takes the file's name.
        /// </summary>
        public static ModelFile Load()
        {
            string path = Environment.GetEnvironmentVariable("TEKLA_MODEL");
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("No model is open: set TEKLA_MODEL to a model file.");
            ModelFile model = JsonConvert.DeserializeObject<ModelFile>(System.IO.File.ReadAllText(path));
            if (string.IsNullOrEmpty(model.Name))
                model.Name = Path.GetFileNameWithoutExtension(path);
            return model;
        }

        /// <summary>
        /// Makes the model objects, of the class their type is cast to, and links each to its father.
        /// </summary>
        public List<ModelObject> Build()
        {
            Dictionary<int, ModelObject> byId = new Dictionary<int, ModelObject>();
            List<ModelObject> result = new List<ModelObject>();
            foreach (ObjectEntry entry in Objects)
            {
                ModelObject.ModelObjectEnum type = (ModelObject.ModelObjectEnum)Enum.Parse(typeof(ModelObject.ModelObjectEnum), entry.Type);
                ModelObject o = Create(type, entry);
                o.Type = type;
                o.Identifier = new Identifier { ID = entry.Id };
                o.Phase = new Phase { PhaseNumber = entry.Phase.Number, PhaseName = entry.Phase.Name, PhaseComment = entry.Phase.Comment };
                o.Report = entry.Report;
                o.ProfileString = entry.Profile;
                byId[entry.Id] = o;
                result.Add(o);
            }
            for (int i = 0; i < result.Count; i++)
            {
                if (Objects[i].Father.HasValue)
                    result[i].Father = byId[Objects[i].Father.Value];
            }
            return result;
        }

        private static ModelObject Create(ModelObject.ModelObjectEnum type, ObjectEntry e)
        {
            switch (type)
            {
                case ModelObject.ModelObjectEnum.BEAM:
                    return Part.Fill(new Beam(), e);
                case ModelObject.ModelObjectEnum.POLYBEAM:
                    return Part.Fill(new PolyBeam(), e);
                case ModelObject.ModelObjectEnum.CONTOURPLATE:
                    return Part.Fill(new ContourPlate(), e);
                case ModelObject.ModelObjectEnum.BREP:
                    return Part.Fill(new Brep(), e);
                case ModelObject.ModelObjectEnum.SURFACE_TREATMENT:
                    return new SurfaceTreatment { Name = e.Name, Class = e.Class, Material = new Material { MaterialString = e.Material } };
                case ModelObject.ModelObjectEnum.SINGLEREBAR:
                case ModelObject.ModelObjectEnum.CIRCLEREBAR:
                    return new SingleRebar { Name = e.Name, Size = e.Size };
                case ModelObject.ModelObjectEnum.REBARGROUP:
                    return new RebarGroup(e.Bars) { Name = e.Name, Size = e.Size };
                case ModelObject.ModelObjectEnum.CURVED_REBARGROUP:
                    return new CurvedRebarGroup(e.Bars) { Name = e.Name, Size = e.Size };
                case ModelObject.ModelObjectEnum.CIRCLE_REBARGROUP:
                    return new CircleRebarGroup(e.Bars) { Name = e.Name, Size = e.Size };
                // Every kind not matched by a case above lands here, not only REBARMESH, so a type
                // such as a weld named in the file comes back as a RebarMesh tagged with that
                // type. Tekla Structures gives objects of the requested kind.
                default:
                    RebarMesh mesh = new RebarMesh { Name = e.Name };
                    if (e.MeshType != null)
                        mesh.MeshType = (RebarMesh.MeshTypeEnum)Enum.Parse(typeof(RebarMesh.MeshTypeEnum), e.MeshType);
                    mesh.Length = ModelObject.Number(e.Report, "LENGTH");
                    mesh.Width = ModelObject.Number(e.Report, "WIDTH");
                    return mesh;
            }
        }
    }
}
