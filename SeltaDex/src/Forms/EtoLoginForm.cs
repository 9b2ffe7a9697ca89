/*
 * Declares a login form class with only an empty constructor, so it holds no state and has no
 * behaviour.
 */
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Eto.Drawing;
using Eto.Forms;
using SeltaDex.Properties;
using SeltaDex.UIWidgets;
using SeltaDex.Utilities;
using System.Windows.Forms;

namespace SeltaDex.Forms
{
    public class EtoLoginForm
    {
        public EtoLoginForm()
        {
        }
    }
}
