/*
 * Pairs a Grasshopper canvas with a WidgetChannel value. The constructor is the only place either
 * is set, so callers receive a fixed pair.
 */
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets {
    public class WidgetRenderArgs {
        public GH_Canvas Canvas {
            get;
            private set;
        }
        public WidgetChannel Channel {
            get;
            private set;
        }

        public WidgetRenderArgs(GH_Canvas canvas, WidgetChannel channel) {
            this.Canvas = canvas;
            this.Channel = channel;
        }


    }
}
