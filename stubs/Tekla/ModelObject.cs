// Stand-in for the model objects of the Tekla Structures API (Tekla.Structures.Model):
// each is an object of the model file named by TEKLA_MODEL, read by Model.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Tekla.Structures.Model
{
    public abstract class ModelObject
    {
        /// <summary>
        /// The kinds of object a selector can be asked for; the "type" of an object in the model file.
        /// </summary>
        public enum ModelObjectEnum
        {
            BEAM,
            POLYBEAM,
            CONTOURPLATE,
            SURFACE_TREATMENT,
            SINGLEREBAR,
            REBARGROUP,
            REBARMESH,
            CIRCLEREBAR,
            CIRCLE_REBARGROUP,
            CURVED_REBARGROUP,
            BREP
        }

        internal ModelObjectEnum Type;
        internal Phase Phase;
        internal Dictionary<string, JValue> Report;
        internal string ProfileString = "";

        public Identifier Identifier { get; internal set; }

        /// <summary>
        /// The object this one belongs to (a rebar's or a surface treatment's part), or null.
        /// </summary>
        public ModelObject Father { get; internal set; }

        /// <summary>
        /// A text report property; PROFILESTRING is the object's profile. Gives false and leaves
        /// value as it is when the object has no such text property.
        /// </summary>
        public bool GetReportProperty(string name, ref string value)
        {
            JValue v;
            if (name == "PROFILESTRING" && ProfileString != "")
            {
                value = ProfileString;
                return true;
            }
            if (!Report.TryGetValue(name, out v) || v.Type != JTokenType.String)
                return false;
            value = (string)v;
            return true;
        }

        /// <summary>
        /// A number report property (lengths in mm, areas in mm², volumes in mm³, weights in kg).
        /// Gives false and leaves value as it is when the object has no such number.
        /// </summary>
        public bool GetReportProperty(string name, ref double value)
        {
            JValue v;
            if (!Report.TryGetValue(name, out v) || (v.Type != JTokenType.Float && v.Type != JTokenType.Integer))
                return false;
            value = (double)v;
            return true;
        }

        public bool GetPhase(out Phase phase)
        {
            phase = Phase;
            return true;
        }

        internal static double Number(Dictionary<string, JValue> report, string name)
        {
            JValue v;
            return report.TryGetValue(name, out v) ? (double)v : 0;
        }
    }

    public class Phase
    {
        public int PhaseNumber;
        public string PhaseName;
        public string PhaseComment;
    }

    public class Material
    {
        public string MaterialString;
    }

    public class Profile
    {
        public string ProfileString;
    }

    public class PartNumber
    {
        public int StartNumber = 1;
    }

    /// <summary>
    /// A model part: BEAM is a Beam, POLYBEAM a PolyBeam, CONTOURPLATE a ContourPlate, BREP a Brep.
    /// </summary>
    public abstract class Part : ModelObject
    {
        public string Name;
        public string Class;
        public Material Material = new Material();
        public Profile Profile = new Profile();
        public PartNumber PartNumber = new PartNumber();

        internal static Part Fill(Part part, ModelFile.ObjectEntry e)
        {
            part.Name = e.Name;
            part.Class = e.Class;
            part.Material.MaterialString = e.Material;
            part.Profile.ProfileString = e.Profile;
            return part;
        }
    }

    public class Beam : Part
    {
    }

    public class PolyBeam : Part
    {
    }

    public class ContourPlate : Part
    {
    }

    public class Brep : Part
    {
    }

    public class SurfaceTreatment : ModelObject
    {
        public string Name;
        public string Class;
        public Material Material;
    }

    /// <summary>
    /// A rebar kind: SINGLEREBAR and CIRCLEREBAR are SingleRebars; Size is the bar diameter in mm.
    /// </summary>
    public abstract class Reinforcement : ModelObject
    {
        public string Name;
    }

    public class SingleRebar : Reinforcement
    {
        public string Size;
    }

    public class RebarGroup : Reinforcement
    {
        public string Size;
        private readonly int bars;

        internal RebarGroup(int bars)
        {
            this.bars = bars;
        }

        /// <summary>
        /// The "bars" of the group in the model file.
        /// </summary>
        public int GetNumberOfRebars()
        {
            return bars;
        }
    }

    public class CurvedRebarGroup : RebarGroup
    {
        internal CurvedRebarGroup(int bars) : base(bars)
        {
        }
    }

    public class CircleRebarGroup : RebarGroup
    {
        internal CircleRebarGroup(int bars) : base(bars)
        {
        }
    }

    /// <summary>
    /// A mesh; Length and Width are its LENGTH and WIDTH report properties.
    /// </summary>
    public class RebarMesh : Reinforcement
    {
        public enum MeshTypeEnum
        {
            RECTANGULAR,
            POLYGON,
            BENT
        }

        public double Length;
        public double Width;
        public MeshTypeEnum MeshType;
    }
}
