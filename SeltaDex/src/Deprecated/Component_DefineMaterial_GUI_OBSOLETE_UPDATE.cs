/*
 * Turns an LCA profile and optional geometry into a Material, taking its quantity either from an
 * explicit value or from the geometry's area or volume. RegisterEvaluationUnits builds a units
 * dropdown and an explicit-quantity input on one evaluation unit. Each solve rebuilds the dropdown
 * from the profile's allowed units and reads the selected unit back. The unit decides the branch:
 * "m2" measures surface area, and "m3" measures solid volume or area times thickness. Changing the
 * dropdown expires the solution, which reruns SolveInstance with the new selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using SeltaDex.HelperLibraries;
using SeltaDex.LCA;
using SeltaDex.UIWidgets;


namespace SeltaDex.Deprecated
{
    public class Component_DefineMaterial_GUI_OBSOLETE_UPDATE : GH_SwitcherComponent
    {
        /// <summary>
        /// Lists the profile's allowed units; its selected index is read in SolveInstance as the
        /// material's unit.
        /// </summary>
        MenuDropDown _unitsDrop;

        /// <summary>
        /// Mirrors the dropdown's current item names so UpdateUnits can tell when the allowed units
        /// actually changed.
        /// </summary>
        List<string> _unitsList = new List<string>();

        public Component_DefineMaterial_GUI_OBSOLETE_UPDATE()
            : base("Define Material", "Material", "Defines a Material. Materials are made up of a LCA Profile and a Quantity value, which can be obtained from the 3D model.", "SeltaDex", "SeltaDex")
        {
        }


       
        /// <summary>
        /// Index 0 is the required profile, index 1 the geometry to measure, and index 2 the
        /// thickness used for m2 storage or for turning open geometry into m3.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddParameter(new GUI.Param_SeltaDex_GUI(), "LCA Profile", "LCA Profile", "LCA Profile for Life Cycle Analysis.", GH_ParamAccess.item); pManager[0].Optional = false;
            pManager.AddGeometryParameter("Geometry", "Geometry", "Rhino Geometry attached to this building material.", GH_ParamAccess.item); pManager[1].Optional = true;

            pManager.AddNumberParameter("Thickness [m]", "Thickness", "Extrude element along dimension A to calculate quantity.", GH_ParamAccess.item); pManager[2].Optional = true;


        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new GUI.Param_SeltaDex_GUI(), "Material", "Material", "LCA Material constructed from rhino geometry.", GH_ParamAccess.item);
           
        }
        /// <summary>
        /// Registers a single evaluation unit with two expanded menus: the units dropdown and the
        /// plug for the explicit "Set Quantity" number input.
        /// </summary>
        protected override void RegisterEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit unit = new EvaluationUnit("Material", "Mat", "Material for the Life Cycle Analysis.");

            mngr.RegisterUnit(unit);

            GH_ExtendableMenu EM; MenuPanel MP;
            EM =new GH_ExtendableMenu(0,"units");
            EM.Name = "Units";
            EM.Header = "Set units.";
            MP = new MenuPanel(0,  "Units");
            MP.ShowToolTip = true;
            MP.Desciption = "Set Units.";
            MP.Name = "Set Units.";
            
            // The dropdown starts empty and is filled on every solve by UpdateUnits from the
            // profile's AllowedUnits.
            _unitsDrop =new MenuDropDown(0, "units_drop", "Units");
            _unitsDrop.ValueChanged += _unitsDrop__valueChanged;
            _unitsDrop.Header = "Select Units.\n";
            _unitsDrop.Name = "Units";
            _unitsDrop.Desciption = "";
            MP.AddControl(_unitsDrop);
            EM.AddControl(MP);
            EM.Expand();
            unit.AddMenu(EM);


            EM = new GH_ExtendableMenu(0, "overwrite");
            EM.Name = "Explicit Quantity";
            EM.Header = "Set quantity manually.";

            //input activation menu
            unit.RegisterInputParam(new Param_Number(), "Set Quantity", "Quantity", "Set quantity manually.", GH_ParamAccess.item);

            // Optional, so geometry alone can supply the quantity.
            unit.Inputs[0].Parameter.Optional = true;

            // Exposes the unit's single registered input as a plug in the "Explicit Quantity"
            // menu.
            for (int i = 0; i < 1; i++)
            {
                EM.RegisterInputPlug(unit.Inputs[i]);
            }

            EM.Expand();
            unit.AddMenu(EM);
        }


        /// <summary>
        /// Re-solving is enough, because SolveInstance reads the dropdown's current Value to set
        /// the material's unit.
        /// </summary>
        void _unitsDrop__valueChanged(object sender, EventArgs e)
        {
            setModelProps();
        }

        /// <summary>
        /// Rebuilds the dropdown only when the allowed units differ. After a rebuild it reselects
        /// the item whose name equals LastValidText, so a saved choice survives a profile change
        /// when the new list still contains it.
        /// </summary>
        private void UpdateUnits(List<string> units)
        {
            // An identical list returns early and keeps the user's current selection untouched.
            if (_unitsList != null && units.SequenceEqual(_unitsList))
                return;

            _unitsDrop.Clear();
            _unitsList = new List<string>();
            foreach (string u in units)
            {
                _unitsDrop.AddItem(u, u);
                _unitsList.Add(u);
            }
            var unitStrings = _unitsDrop.Items.Select(x => x.name).ToList();
            var lastValidUnitIndex = unitStrings.IndexOf(_unitsDrop.LastValidText);
            _unitsDrop.Value = lastValidUnitIndex;
        }
        private void AssignUnit(string unit, ref string msg)
        {
            if(_unitsList.Contains(unit))
                _unitsDrop.Value = _unitsList.IndexOf(unit);
            else
                msg = "Set Quantity and Units manually";
        }
        protected void setModelProps()
        {
            ExpireSolution(true);
        }
        protected override void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit)
        {
            // Reads the profile wrapper from input 0; anything that is not an LCAProfile stops the
            // solve with an error and no output.
            LCA.GH_SeltaDex gh_lca_input = new LCA.GH_SeltaDex();
            DA.GetData(0, ref gh_lca_input);

            LCA.LCAProfile lca = gh_lca_input.Value as LCA.LCAProfile;
            if (lca == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Provide valid LCA Profile.");
                return;
            }

            // Must run before the unit is read, so the dropdown reflects this profile's units.
            UpdateUnits(lca.AllowedUnits);
            SeltaDex.LCA.Material material = new SeltaDex.LCA.Material(lca);
            
            material.Units = _unitsDrop.Items[_unitsDrop.Value].name;
            
            
            GH_Brep ghBrep = null; Brep br = null;
            GH_Surface ghSurface = null; 

            GH_Mesh ghMesh = null; Mesh mh = null;

            double quantity = 0;

            IGH_GeometricGoo obj = null;
            DA.GetData(1, ref obj);

            double thickness_input = 0;
            if (obj != null)
            {
                // Keeps both the Grasshopper goo and the underlying Rhino GeometryBase on the
                // material.
                material.GeometryBaseOLD = obj;
                material.GeometryBase = obj.ScriptVariable() as GeometryBase;
                
                //Calculate Quantity
                if (DA.GetData(3, ref quantity))
                {
                    //Override calculation in case explicit area input is given.
                    material.Quantity = quantity;
                }
                else
                {
                    //Assign Area or Volume
                    if (material.Units == "m2")
                    {
                        // Tries Brep, then Surface, then Mesh. Only the first match is measured;
                        // any other geometry leaves quantity at 0.
                        ghBrep = obj as GH_Brep;
                        if (ghBrep != null && ghBrep.Value != null)
                            br = ghBrep.Value;
                        else
                        {
                            ghSurface = obj as GH_Surface;
                            if (ghSurface != null && ghSurface.Value != null)
                                br = ghSurface.Value;
                            else
                            {
                                ghMesh = obj as GH_Mesh;
                                if (ghMesh != null && ghMesh.Value != null)
                                    mh = ghMesh.Value;
                            }

                        }

                        if (br != null)
                        {
                            // Example: a planar Brep of 4 m by 3 m gives an area of 12 as the
                            // quantity.
                            quantity = AreaMassProperties.Compute(br).Area;
                        }
                        else if (mh != null)
                        {
                            quantity = AreaMassProperties.Compute(mh).Area;
                        }

                        material.Quantity = quantity;
                        // For m2 the thickness is only stored on the material; it does not change
                        // the area.
                        if (DA.GetData(2, ref thickness_input))
                        {
                            material.Thickness = thickness_input;
                        }
                       
  
                    }
                    else if (material.Units == "m3")
                    {
                        //UNITS ARE M3
                        ghBrep = obj as GH_Brep;
                        if (ghBrep != null && ghBrep.Value != null)
                            br = ghBrep.Value;
                        else
                        {
                            ghSurface = obj as GH_Surface;
                            if (ghSurface != null && ghSurface.Value != null)
                                br = ghSurface.Value;
                            else
                            {
                                ghMesh = obj as GH_Mesh;
                                if (ghMesh != null && ghMesh.Value != null)
                                    mh = ghMesh.Value;
                            }

                        }

                        if (br != null)
                        {
                            // A closed Brep gives its volume directly. An open one needs a
                            // thickness: 12 m² area with thickness 0.2 gives 2.4.
                            if (br.IsSolid)
                            {
                                quantity = VolumeMassProperties.Compute(br).Volume;
                            }
                            else
                            {
                                if (DA.GetData(2, ref thickness_input))
                                {
                                    quantity = AreaMassProperties.Compute(br).Area * thickness_input;
                                }
                                else
                                {
                                    // Quantity stays 0 here, so the check at the end also rejects
                                    // the material.
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Specify thickness or quantity.");
                                }
                            }
                            
                        }
                        else if (mh != null)
                        {
                            // Meshes follow the same rule as Breps: closed ones give their volume,
                            // open ones give area times thickness.
                            if (mh.IsClosed)
                            {
                                quantity = VolumeMassProperties.Compute(mh).Volume;
                            }
                            else
                            {
                                if (DA.GetData(2, ref thickness_input))
                                {
                                    quantity = AreaMassProperties.Compute(mh).Area * thickness_input;
                                }
                                else
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Specify thickness or quantity.");
                                }
                            }
                        }

                        material.Quantity = quantity;
                        

                    }
                }

                
            }

            
            // Runs whether or not geometry was given, so the explicit quantity at index 3 always
            // wins and is the only source when there is no geometry.
            if (DA.GetData(3, ref quantity))
            {
                material.Quantity = quantity;
                if (DA.GetData(2, ref thickness_input))
                {
                    //assign thickness
                    if (material.Units == "m2")
                    {
                        material.Thickness = thickness_input;
                    }
                    else
                    {
                        // For units other than m2, the thickness is not stored.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thickness will be ignored.");
                    }
                }
            }
            
            // Blocks output when the unit is empty or the quantity is exactly 0. For example, open
            // geometry in m3 with no thickness and no explicit quantity ends here.
            if((material.Quantity == 0 && material.Units != "") || material.Units == "")
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Missing input parameters. Provide Rhino geometry or explicit quantity.");
                
                return;
            }
            

            DA.SetData(0, material);

        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.DefineMaterial_V2;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("eb05852d-ea76-41cd-9fbb-80c026a0f510"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }


        protected override string HtmlHelp_Source()
        {
            Grasshopper.GUI.HTML.GH_HtmlFormatter gh = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this);
            gh.Title = Name;
            gh.Description = "<p>" + this.Description + "<br>" +
                "<br><br>" +
                "<b>More information in Customer Support Center:</b>" +
                "</p>";
            gh.WebPageURI = Utilities.Server.HelpURL;
            return gh.HtmlFormat();
        }
    }
}
