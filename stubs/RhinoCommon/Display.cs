// Stand-in for RhinoCommon's Rhino.Display: a display pipeline that records each draw call
// (what was drawn, in which colour, with which text) instead of rendering, and a viewport
// whose camera plane can be set.
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle
    {
        ControlPoint = 0,
        ActivePoint = 1,
        Circle = 6,
    }

    public partial class DisplayMaterial
    {
        public Color Diffuse { get; set; }
        public Color BackDiffuse { get; set; }
        public bool IsTwoSided { get; set; }
        public double Transparency { get; set; }
        public double BackTransparency { get; set; }
    }

    /// <summary>One recorded draw call.</summary>
    public partial class DrawCall
    {
        public string Method { get; set; }
        public object Geometry { get; set; }
        public Color Color { get; set; }
        public string Text { get; set; }
    }

    public partial class DisplayPipeline
    {
        /// <summary>Every draw call so far, in order.</summary>
        public List<DrawCall> Drawn { get; } = new List<DrawCall>();
        public bool DepthTesting { get; private set; } = true;

        void Record(string method, object geometry, Color color, string text = null)
        {
            Drawn.Add(new DrawCall { Method = method, Geometry = geometry, Color = color, Text = text });
        }

        public void DrawBrepWires(Brep brep, Color color) => Record(nameof(DrawBrepWires), brep, color);
        public void DrawMeshWires(Mesh mesh, Color color) => Record(nameof(DrawMeshWires), mesh, color);
        /// <summary>
        /// Keeps only the diffuse colour; Rhino shades with the whole material.
        /// </summary>
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Record(nameof(DrawBrepShaded), brep, material.Diffuse);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Record(nameof(DrawMeshShaded), mesh, material.Diffuse);
        public void DrawLine(Line line, Color color) => Record(nameof(DrawLine), line, color);
        /// <summary>
        /// Style and radius are ignored; Rhino draws the point in that style and size.
        /// </summary>
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) => Record(nameof(DrawPoint), point, color);

        public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface, bool bold, bool italic,
            TextHorizontalAlignment horizontalAlignment, TextVerticalAlignment verticalAlignment)
        {
            // Height, font, bold, italic and alignment are ignored here; Rhino lays the text out
            // with them.
            Record(nameof(Draw3dText), textPlane.Origin, color, text);
        }

        public void EnableDepthTesting(bool enable) => DepthTesting = enable;
    }

    public partial class RhinoViewport
    {
        /// <summary>The camera's near plane; world XY unless set.</summary>
        public Plane NearPlane { get; set; } = Plane.WorldXY;

        public bool GetFrustumNearPlane(out Plane plane)
        {
            plane = NearPlane;
            return true;
        }
    }
}
