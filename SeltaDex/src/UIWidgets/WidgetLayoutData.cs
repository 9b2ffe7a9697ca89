/*
 * Abstract base holding a public Grasshopper palette style and a palette visible only to
 * subclasses; only this class can set either.
 */
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets {
    public abstract class WidgetLayoutData {
        public GH_PaletteStyle Style {
            get;
            private set;
        }
        protected GH_Palette palette {
            get;
            private set;
        }


    }
}
