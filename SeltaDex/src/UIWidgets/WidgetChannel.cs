using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using SeltaDex.Properties;
using SeltaDex.UIWidgets;
using SeltaDex.Utilities;
using Rhino.Geometry;
using System;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Defines how a SubComponent changes its Component's output.
    /// </summary>
    public enum WidgetChannel
    {
        /// <summary>
        /// Changes this component's output.
        /// </summary>
        Object,
        /// <summary>
        /// Affects Canvas.
        /// </summary>
        Overlay
    }

    /// <summary>
    /// The binary signature denoting a ValueChange event.
    /// </summary>
    /// <param name="sender">The UIWidget that emits the change.</param>
    /// <param name="e">Event data.</param>
    public delegate void ValueChangeEventHandler(object sender, EventArgs e);
}
