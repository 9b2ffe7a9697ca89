/*
 * Builds a Material from an LCA profile on input 0, with units picked in a drop-down filled from
 * the profile's allowed units. Its quantity comes from the geometry on input 1 or from the
 * explicit quantity input. registerEvaluationUnits creates the unit with two menus, a units panel
 * holding the drop-down and an explicit-quantity menu listing the quantity input; changing the
 * drop-down re-solves the parent component. Each solve refreshes the drop-down from the profile
 * before reading the chosen unit from it, so registerEvaluationUnits must run before
 * SolveInstance. The virtual members let a derived class swap unit names, area and volume units,
 * the thickness label and scale, and the unit system.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Seltator;

using SeltaDex.LCA;
using SeltaDex.Properties;
using SeltaDex.UIWidgets;

namespace SeltaDex.GUI
{
    /// <summary>
    /// Define Material in SI units: the material takes a unit allowed by its LCA profile, and its
    /// quantity is the area (m2) or volume (m3) of the geometry, unless an explicit quantity is
    /// given. Inputs 2 (thickness) and 3 (explicit quantity) follow the component's profile and
    /// geometry inputs.
    /// </summary>
    public class Subcomponent_DefineMaterialSwitcherSI_GUI : SubComponent
    {
        /// <summary>
        /// Created in registerEvaluationUnits; SolveInstance dereferences it, so solving before
        /// registration throws a NullReferenceException.
        /// </summary>
        MenuDropDown _unitsDrop;

        /// <summary>
        /// Mirrors the drop-down's items so each solve can compare them; it starts empty, so the
        /// first profile with units fills the drop-down.
        /// </summary>
        List<string> _unitsList = new List<string>();

        public override string name()
        {
            return "SI";
        }
        public override string display_name()
        {
            return "SI Units";
        }

        /// <summary>
        /// Name under which a unit allowed by the profile is offered.
        /// </summary>
        protected virtual string UnitName(string allowedUnit)
        {
            return allowedUnit;
        }
        /// <summary>
        /// Compared with the chosen unit text to decide how geometry gives the quantity, so it must
        /// equal what UnitName returns for the area unit, and VolumeUnit likewise for the volume
        /// unit.
        /// </summary>
        protected virtual string AreaUnit { get { return "m2"; } }
        protected virtual string VolumeUnit { get { return "m3"; } }
        protected virtual string ThicknessName { get { return "Thickness [m]"; } }
        /// <summary>
        /// Length of one thickness unit in the geometry's length unit.
        /// </summary>
        protected virtual double ThicknessToLength { get { return 1; } }
        protected virtual UnitTypes MaterialUnitTypes { get { return UnitTypes.International; } }

        public override void registerEvaluationUnits(EvaluationUnitManager mngr)
        {
            EvaluationUnit unit = new EvaluationUnit(name(), display_name(), "Material in " + display_name() + ".", Resources.DefineMaterial_V2);
            mngr.RegisterUnit(unit);

            GH_ExtendableMenu EM = new GH_ExtendableMenu(0, "units");
            EM.Name = "Units";
            EM.Header = "Set units.";
            MenuPanel MP = new MenuPanel(0, "Units");
            MP.ShowToolTip = true;
            MP.Desciption = "Set Units.";
            MP.Name = "Set Units.";

            _unitsDrop = new MenuDropDown(0, "units_drop", "Units");
            // The handler only re-solves the parent; the new choice is read into the Material
            // during that solve.
            _unitsDrop.ValueChanged += _unitsDrop__valueChanged;
            _unitsDrop.Header = "Select Units.\n";
            _unitsDrop.Name = "Units";
            _unitsDrop.Desciption = "";
            MP.AddControl(_unitsDrop);
            EM.AddControl(MP);
            EM.Expand();
            unit.AddMenu(EM);

            // Input 2: extrudes open geometry to a volume, and is kept as the thickness of area
            // materials.
            unit.RegisterInputParam(new Param_Number(), ThicknessName, "Thickness", "Extrude element along dimension A to calculate quantity.", GH_ParamAccess.item);
            // Inputs[0] counts only this unit's inputs; SolveInstance reads this thickness as
            // index 2, after the component's own two inputs.
            unit.Inputs[0].Parameter.Optional = true;

            EM = new GH_ExtendableMenu(1, "overwrite");
            EM.Name = "Explicit Quantity";
            EM.Header = "Set quantity manually.";

            // Input 3: overrides the quantity taken from geometry.
            unit.RegisterInputParam(new Param_Number(), "Set Quantity", "Quantity", "Set quantity manually.", GH_ParamAccess.item);
            unit.Inputs[1].Parameter.Optional = true;
            // Lists the quantity plug under the Explicit Quantity menu; the thickness input is not
            // listed in any menu.
            EM.RegisterInputPlug(unit.Inputs[1]);
            EM.Expand();
            unit.AddMenu(EM);
        }

        void _unitsDrop__valueChanged(object sender, EventArgs e)
        {
            (Parent_Component as GH_Component)?.ExpireSolution(true);
        }

        /// <summary>
        /// Rebuilds the unit list only when it changes, selecting again the unit last chosen.
        /// </summary>
        void UpdateUnits(List<string> units)
        {
            // SequenceEqual compares in order, so the same units in a new order also rebuild the
            // list.
            if (units.SequenceEqual(_unitsList))
                return;

            _unitsDrop.Clear();
            _unitsList = new List<string>();
            foreach (string u in units)
            {
                _unitsDrop.AddItem(u, u);
                _unitsList.Add(u);
            }
            // The previous choice is found again by its text; IndexOf returns -1 when that text is
            // not in the new list.
            _unitsDrop.Value = _unitsList.IndexOf(_unitsDrop.LastValidText);
        }

        public override void SolveInstance(IGH_DataAccess DA, out string msg, out GH_RuntimeMessageLevel level)
        {
            msg = "";
            // Messages below are appended to msg, so several can be reported by one solve.
            level = GH_RuntimeMessageLevel.Error;

            GH_SeltaDex gh_lca_input = new GH_SeltaDex();
            DA.GetData(0, ref gh_lca_input);
            LCAProfile lca = gh_lca_input.Value as LCAProfile;
            if (lca == null)
            {
                msg = "Provide valid LCA Profile. ";
                return;
            }

            // Refreshing first means a new profile's units are offered and read in the same solve.
            UpdateUnits(lca.AllowedUnits.Select(UnitName).ToList());
            Material material = new Material(lca);
            material.UnitTypes = MaterialUnitTypes;
            // With no allowed units the drop-down is empty and Units keeps the value the Material
            // constructor gave it.
            if (_unitsDrop.Items.Count > 0)
            {
                material.Units = _unitsDrop.Items[_unitsDrop.Value].name;
            }

            IGH_GeometricGoo obj = null;
            DA.GetData(1, ref obj);
            double thickness = 0;
            // GetData's return value tells whether the optional input holds data, which separates
            // a missing thickness from an entered 0.
            bool hasThickness = DA.GetData(2, ref thickness);
            double quantity = 0;
            bool hasQuantity = DA.GetData(3, ref quantity);

            if (obj != null)
            {
                // A Brep is tried first, then a surface, then a mesh.
                Brep br = null;
                Mesh mh = null;
                if (obj is GH_Brep ghBrep && ghBrep.Value != null)
                    br = ghBrep.Value;
                else if (obj is GH_Surface ghSurface && ghSurface.Value != null)
                    br = ghSurface.Value;
                else if (obj is GH_Mesh ghMesh && ghMesh.Value != null)
                    mh = ghMesh.Value;
                // The cast gives ?? a common type; for any geometry type other than the three
                // above, both are null and the geometry is left null.
                material.GeometryBase = (GeometryBase)br ?? mh;

                // Only the area and volume units take a quantity from geometry; other units, such
                // as kg, need an explicit quantity or fail the final check.
                if (!hasQuantity)
                {
                    // Unsupported geometry gives an area of 0.
                    double area = br != null ? AreaMassProperties.Compute(br).Area : mh != null ? AreaMassProperties.Compute(mh).Area : 0;
                    if (material.Units == AreaUnit)
                    {
                        // For example, a 2 by 3 plate gives a quantity of 6; the thickness is only
                        // stored here, not multiplied in.
                        material.Quantity = area;
                        if (hasThickness)
                        {
                            material.Thickness = thickness;
                        }
                    }
                    else if (material.Units == VolumeUnit && (br != null || mh != null))
                    {
                        // Closed solids give their volume; open geometry needs a thickness.
                        if (br != null ? br.IsSolid : mh.IsClosed)
                        {
                            material.Quantity = br != null ? VolumeMassProperties.Compute(br).Volume : VolumeMassProperties.Compute(mh).Volume;
                        }
                        else if (hasThickness)
                        {
                            // Open geometry is extruded by the thickness: in SI, 50 m2 at 0.2 m
                            // gives 10 m3; in imperial units, 50 sq ft at 6 in gives 50 * 6 / 12 =
                            // 25 cu ft.
                            material.Quantity = area * thickness * ThicknessToLength;
                        }
                        else
                        {
                            msg += "Specify thickness or quantity. ";
                        }
                    }
                }
            }

            if (hasQuantity)
            {
                // The geometry block above skipped its quantity when this input holds data, but
                // the geometry is still stored.
                material.Quantity = quantity;
                if (hasThickness)
                {
                    if (material.Units == AreaUnit)
                    {
                        material.Thickness = thickness;
                    }
                    else
                    {
                        // Only area materials keep a thickness, so for any other unit it is
                        // dropped with a note.
                        msg += "Thickness will be ignored. ";
                    }
                }
            }

            // A zero quantity also fails here, whether it comes from zero-area geometry or an
            // explicit 0, and output 0 is then left unset.
            if (material.Quantity == 0 || material.Units == "")
            {
                msg += "Missing input parameters. Provide Rhino geometry or explicit quantity. ";
                return;
            }

            DA.SetData(0, material);
        }
    }
}
