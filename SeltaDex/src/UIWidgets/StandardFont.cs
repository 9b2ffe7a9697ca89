using System.Drawing;
using Grasshopper.Kernel;

namespace SeltaDex.UIWidgets
{
    /**
     * <summary>Class StandardFont which outputs the fonts used by Grasshopper.</summary>
     */
    public class StandardFont
    {
        /// <summary>
        /// Returns the default font of the Grasshopper workspace.
        /// </summary>
        public static Font font()
        {
            // Taken from Grasshopper's font server rather than built here, so widget text matches
            // the canvas.
            return GH_FontServer.StandardAdjusted;
        }

        /// <summary>
        /// Returns the large font of the Grasshopper workspace.
        /// </summary>
        public static Font largeFont()
        {
            // Same source as font(), in the large size.
            return GH_FontServer.LargeAdjusted;
        }
    }
}
