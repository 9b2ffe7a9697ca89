/*
 * Adds an "LCA Profiles" evaluation unit: registerEvaluationUnits creates and registers it, then
 * Setup declares one profile input and seven text outputs. SolveInstance reads the input, takes
 * its Value as an LCAProfile and writes the profile's fields to the outputs by position, in the
 * same order as they were registered. If the input is not an LCAProfile, a message is returned and
 * no output is set.
 */
using System;
using System.Drawing;

using SeltaDex.UIWidgets;

using SeltaDex.LCA;
using SeltaDex.Forms;
using SeltaDex.Properties;

using Grasshopper.Kernel;
using SeltaDex.Utilities;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;

namespace SeltaDex.GUI
{
    public class Subcomponent_DeconstructLCAProfile_GUI : SubComponent
    {
        public override string name()
        {
            return "LCA Profiles";
        }
        public override string display_name()
        {
            return "LCA Profiles";
        }
        public override void registerEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit Unit = new EvaluationUnit(name(), display_name(), "Analyze LCA Profiles.", null);

            Unit.Icon = Resources.LCA_DisassembleElement;
            mngr.RegisterUnit(Unit);

            Setup(Unit);
        }

        public override void OnComponentLoaded()
        {
        }

        protected void Setup(EvaluationUnit unit)
        {
            unit.RegisterInputParam(new Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile", "profile for life cycle analysis.", GH_ParamAccess.item);

            unit.RegisterOutputParam(new Param_String(), "Name", "Name", "full name of profile.", GH_ParamAccess.item);
            // Allowed Units and Data Domain use list access, which is why SolveInstance writes
            // indices 1 and 3 with SetDataList.
            unit.RegisterOutputParam(new Param_String(), "Allowed Units", "Units", "allowed units of profile.", GH_ParamAccess.list);
            unit.RegisterOutputParam(new Param_String(), "EPD Program", "EPD", "epd program related to profile.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Data Domain", "Domain", "data domain related to profile.", GH_ParamAccess.list);
            unit.RegisterOutputParam(new Param_String(), "Country", "Country", "countries in which the profile is available.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Material", "Material", "material subtype related to profile.", GH_ParamAccess.item);
            unit.RegisterOutputParam(new Param_String(), "Type", "Type", "material type related to profile.", GH_ParamAccess.item);
        }

        public override void SolveInstance(IGH_DataAccess DA, out string msg, out GH_RuntimeMessageLevel level)
        {
            msg = "";
            level = GH_RuntimeMessageLevel.Warning;

            GH_SeltaDex input = new GH_SeltaDex();
            DA.GetData(0, ref input);
            // Goo holding another LCA type, such as a Construction, gives null here and produces
            // the message instead of outputs.
            LCAProfile profile = input.Value as LCAProfile;
            if (profile == null)
            {
                msg = "Provide valid LCA Profile. ";
                return;
            }

            DA.SetData(0, profile.FullName);
            DA.SetDataList(1, profile.AllowedUnits);
            DA.SetData(2, profile.EPD_Program);
            DA.SetDataList(3, profile.Data);
            DA.SetData(4, profile.Country);
            // SubType goes to the "Material" output and Type goes to the "Type" output, following
            // the registration at indices 5 and 6.
            DA.SetData(5, profile.SubType);
            DA.SetData(6, profile.Type);
        }
    }
}
