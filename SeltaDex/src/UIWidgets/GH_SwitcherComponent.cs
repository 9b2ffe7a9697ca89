using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A component solved by one of several evaluation units. The active unit's inputs and
    /// outputs follow the component's own, in the order the unit registered them, and its menus
    /// are shown below the component. With more than one unit, a menu named
    /// <see cref="UnitMenuName"/> lets the user switch units.
    /// </summary>
    public abstract class GH_SwitcherComponent : GH_Component
    {
        readonly EvaluationUnitManager _units = new EvaluationUnitManager();
        EvaluationUnit _activeUnit;
        GH_ExtendableMenu _unitMenu;
        MenuDropDown _unitDrop;

        protected GH_SwitcherComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterEvaluationUnits(_units);
            if (_units.Units.Count > 1)
            {
                _unitMenu = new GH_ExtendableMenu(-1, "units") { Name = UnitMenuName, Header = "Select the evaluation unit." };
                _unitMenu.Expand();
                _unitDrop = new MenuDropDown(0, "units_drop", UnitMenuName) { Name = UnitMenuName, ShowToolTip = true };
                foreach (EvaluationUnit unit in _units.Units)
                {
                    _unitDrop.AddItem(unit.DisplayName, unit.DisplayName, unit.Name);
                }
                _unitDrop.ValueChanged += (sender, e) => SwitchUnit(_units.Units[_unitDrop.Value].Name);
                _unitMenu.AddControl(_unitDrop);
            }
            SetActiveUnit(_units.Units.Find(u => u.Name == DefaultEvaluationUnit) ?? _units.Units.FirstOrDefault());
        }

        /// <summary>
        /// Title of the menu that switches units.
        /// </summary>
        public virtual string UnitMenuName
        {
            get { return "Evaluation Units"; }
        }

        /// <summary>
        /// Name of the unit active on creation; the first unit when null or unknown.
        /// </summary>
        protected virtual string DefaultEvaluationUnit
        {
            get { return null; }
        }

        public EvaluationUnit ActiveUnit
        {
            get { return _activeUnit; }
        }

        /// <summary>
        /// Menus drawn below the component: the unit switch (if any), then the active unit's.
        /// </summary>
        internal IEnumerable<GH_ExtendableMenu> CanvasMenus
        {
            get
            {
                if (_unitMenu != null)
                {
                    yield return _unitMenu;
                }
                if (_activeUnit != null)
                {
                    foreach (GH_ExtendableMenu menu in _activeUnit.Context.Collection.Menus)
                    {
                        yield return menu;
                    }
                }
            }
        }

        protected abstract void RegisterEvaluationUnits(EvaluationUnitManager mngr);

        protected abstract void SolveInstance(IGH_DataAccess DA, EvaluationUnit unit);

        protected sealed override void SolveInstance(IGH_DataAccess DA)
        {
            SolveInstance(DA, _activeUnit);
        }

        /// <summary>
        /// Called at the end of <see cref="Read"/>, once a saved definition restored the state.
        /// </summary>
        protected virtual void OnComponentLoaded()
        {
        }

        /// <summary>
        /// Called when the active unit changed, so the component's layout is rebuilt.
        /// </summary>
        protected virtual void OnComponentReset(GH_ExtendableComponentAttributes attr)
        {
            attr?.ExpireLayout();
        }

        /// <summary>
        /// Makes the unit named unitName active (as the user's choice in the unit menu does) and
        /// solves again.
        /// </summary>
        public void SwitchUnit(string unitName)
        {
            EvaluationUnit unit = _units.Units.Find(u => u.Name == unitName);
            if (unit == null)
            {
                throw new ArgumentException("Unknown evaluation unit: " + unitName);
            }
            if (unit == _activeUnit)
            {
                return;
            }
            SetActiveUnit(unit);
            OnComponentReset(Attributes as GH_ExtendableComponentAttributes);
            ExpireSolution(true);
        }

        /// <summary>
        /// The first widget of the active unit's menus (searched in order, panels and radio
        /// groups included) of type T whose Name or Id is key; null when there is none.
        /// </summary>
        public T FindWidget<T>(string key) where T : MenuWidget
        {
            return CanvasMenus.SelectMany(Flatten).OfType<T>().FirstOrDefault(w => w.Name == key || w.Id == key);
        }

        static IEnumerable<MenuWidget> Flatten(MenuWidget widget)
        {
            IEnumerable<MenuWidget> children =
                widget is GH_ExtendableMenu menu ? menu.Controls :
                widget is MenuPanel panel ? panel.Controls :
                widget is MenuRadioButtonGroup group ? group.Buttons :
                Enumerable.Empty<MenuWidget>();
            return new[] { widget }.Concat(children.SelectMany(Flatten));
        }

        void SetActiveUnit(EvaluationUnit unit)
        {
            if (unit == null)
            {
                return;
            }
            if (_activeUnit != null)
            {
                foreach (ExtendedPlug plug in _activeUnit.Inputs)
                {
                    Params.UnregisterInputParameter(plug.Parameter);
                }
                foreach (ExtendedPlug plug in _activeUnit.Outputs)
                {
                    Params.UnregisterOutputParameter(plug.Parameter);
                }
            }
            _activeUnit = unit;
            foreach (ExtendedPlug plug in unit.Inputs)
            {
                Params.RegisterInputParam(plug.Parameter);
            }
            foreach (ExtendedPlug plug in unit.Outputs)
            {
                Params.RegisterOutputParam(plug.Parameter);
            }
            if (_unitDrop != null)
            {
                _unitDrop.Value = _units.Units.IndexOf(unit);
                _unitDrop.Desciption = unit.Description;
            }
            Params.OnParametersChanged();
        }

        public override void CreateAttributes()
        {
            m_attributes = new GH_ExtendableComponentAttributes(this);
        }

        /// <summary>
        /// Stores the active unit's name under "ActiveUnit" and the widgets' state of every unit
        /// under keys "unit name/menu/control/.../field" (see the widgets' Write).
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            if (_activeUnit != null)
            {
                writer.SetString("ActiveUnit", _activeUnit.Name);
            }
            foreach (EvaluationUnit unit in _units.Units)
            {
                unit.Context.Collection.Write(writer, unit.Name);
            }
            return base.Write(writer);
        }

        /// <summary>
        /// Restores the active unit (its parameters in place before the base reads them) and
        /// the widgets' state without raising their events, then calls OnComponentLoaded.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            string unitName = "";
            if (reader.TryGetString("ActiveUnit", ref unitName))
            {
                EvaluationUnit unit = _units.Units.Find(u => u.Name == unitName);
                if (unit != null && unit != _activeUnit)
                {
                    SetActiveUnit(unit);
                }
            }
            foreach (EvaluationUnit unit in _units.Units)
            {
                unit.Context.Collection.Read(reader, unit.Name);
            }
            bool result = base.Read(reader);
            OnComponentLoaded();
            return result;
        }
    }
}
