using System;
using System.Collections.Generic;
using System.Drawing;
using SeltaDex.Utilities;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using SeltaDex.LCA;
using SeltaDex.Properties;
using Grasshopper.GUI.HTML;

namespace SeltaDex.GUI
{
    /// <summary>
    /// Parameter that can hold LCA Goo.
    /// </summary>
    public class Param_SeltaDex_GUI : GH_PersistentParam<GH_SeltaDex>
    {
        /// <summary>
        /// Initializes a new instance of the Param_SeltaDex_GUI class.
        /// </summary>
        public Param_SeltaDex_GUI()
            // Define tabs in which parameter should appear on the Ribbon.
            : base("LCA Object", "LCA", "LCA Profiles, Materials and Constructions", "SeltaDex", "SeltaDex")
        { }


        #region UI methods
        /// <summary>
        /// This prompt is offered when the user right-clicks the parameter and selects "Set multiple LCAs".
        /// Manual assignment is not supported, so the prompt is cancelled.
        /// </summary>
        /// <returns></returns>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_SeltaDex> values)
        {
            // Returning cancel leaves values untouched, so this parameter only takes data through
            // wires.
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// Invoke to set a single LCA. Manual assignment is not supported, so the prompt is cancelled.
        /// </summary>
        /// <param name="value">value.</param>
        /// <returns></returns>
        protected override GH_GetterResult Prompt_Singular(ref GH_SeltaDex value)
        {
            return GH_GetterResult.cancel;
        }
        #endregion

        /// <summary>
        /// Gets the unique ID for this parameter
        /// </summary>
        public override Guid ComponentGuid
        {
            // The GUID identifies this parameter in saved files, so it must stay the same.
            get { return new Guid("{9e0cd196-e781-497b-bdf4-2e0dc2440931}"); }
        }


        /// <summary>
        /// Process data and turn it into a LCA.
        /// </summary>
        /// <param name="data">Object to process.</param>
        /// <returns></returns>
        protected override GH_SeltaDex PreferredCast(object data)
        {
            // A raw ISeltaDex is wrapped directly in a new goo.
            if (data is ISeltaDex)
                return new GH_SeltaDex((ISeltaDex)data);
            else if (data is IGH_Goo)
            {
                // Other goo is read as GH_Goo of object and its Value is cast to ISeltaDex. Goo of
                // a different generic type gives null here, and a value that is not ISeltaDex
                // makes the cast throw.
                var goo = data as GH_Goo<object>;
                return new GH_SeltaDex((ISeltaDex)goo.Value);
            }
            else
                throw new Exception("Cast impossible.");
        }
        /// <summary>
        /// Describes the desired visibility of this parameter.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.V03_LCA_Parameter; }
        }

        protected override string HtmlHelp_Source()
        {
            var html = new GH_HtmlFormatter(this);
            html.Title = this.Name;

            // The description is followed by a heading pointing to the help page set just below.
            html.Description = "<p>" + this.Description + "<br><br><br>" + "<b>More information in Customer Support Center:</b></p>";
            html.WebPageURI = Server.HelpURL;

            return html.HtmlFormat();
        }
    }
}
