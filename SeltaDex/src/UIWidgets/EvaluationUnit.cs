using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// One way of solving a switcher component: the inputs and outputs it adds after the
    /// component's own while it is active, and its menus.
    /// </summary>
    public class EvaluationUnit
    {
        public EvaluationUnit(string name, string displayName, string description, Bitmap icon = null)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            Icon = icon;
            Context = new EvaluationUnitContext(this);
        }

        /// <summary>
        /// Identifies the unit, also in saved definitions.
        /// </summary>
        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public Bitmap Icon { get; set; }
        public EvaluationUnitContext Context { get; private set; }
        public List<ExtendedPlug> Inputs { get; } = new List<ExtendedPlug>();
        public List<ExtendedPlug> Outputs { get; } = new List<ExtendedPlug>();

        public void RegisterInputParam(IGH_Param param, string name, string nickName, string description, GH_ParamAccess access)
        {
            Inputs.Add(Plug(param, name, nickName, description, access));
        }

        /// <summary>
        /// Registers an input that holds defaultValue until the user gives other data.
        /// </summary>
        public void RegisterInputParam<T>(GH_PersistentParam<T> param, string name, string nickName, string description, GH_ParamAccess access, T defaultValue)
            where T : class, IGH_Goo
        {
            param.PersistentData.Append(defaultValue);
            RegisterInputParam(param, name, nickName, description, access);
        }

        public void RegisterOutputParam(IGH_Param param, string name, string nickName, string description, GH_ParamAccess access)
        {
            Outputs.Add(Plug(param, name, nickName, description, access));
        }

        public void AddMenu(GH_ExtendableMenu menu)
        {
            Context.Collection.AddMenu(menu);
        }

        ExtendedPlug Plug(IGH_Param param, string name, string nickName, string description, GH_ParamAccess access)
        {
            param.Name = name;
            param.NickName = nickName;
            param.Description = description;
            param.Access = access;
            return new ExtendedPlug(param) { Unit = this };
        }
    }
}
