// Stand-in for Grasshopper's editor side: the canvas (Grasshopper.GUI.Canvas.GH_Canvas, a WinForms
// control with a viewport, painting its document's objects), canvas mouse events, capsules and
// palettes, object attributes (Grasshopper.Kernel.Attributes: layout, rendering, mouse responses)
// and the help page formatter (Grasshopper.GUI.HTML).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel
    {
        First = 0,
        Groups = 1,
        Wires = 2,
        Objects = 3,
        Overlay = 4,
        Last = 5,
    }

    public enum GH_ObjectResponse
    {
        Ignore = 0,
        Capture = 1,
        Release = 2,
        Handled = 3,
    }

    public enum GH_Palette
    {
        Normal = 0,
        Hidden = 1,
        Locked = 2,
        Warning = 3,
        Error = 4,
        Grey = 5,
        White = 6,
        Black = 7,
        Blue = 8,
        Pink = 9,
        Brown = 10,
        Transparent = 11,
    }

    public partial class GH_PaletteStyle
    {
        public GH_PaletteStyle(Color fill, Color edge, Color text)
        {
            Fill = fill;
            Edge = edge;
            Text = text;
        }

        public Color Fill { get; set; }
        public Color Edge { get; set; }
        public Color Text { get; set; }

        /// <summary>The colours a palette is drawn with.</summary>
        public static GH_PaletteStyle Of(GH_Palette palette)
        {
            switch (palette)
            {
                case GH_Palette.Warning: return new GH_PaletteStyle(Color.Orange, Color.DarkOrange, Color.Black);
                case GH_Palette.Error: return new GH_PaletteStyle(Color.Red, Color.DarkRed, Color.White);
                case GH_Palette.Black: return new GH_PaletteStyle(Color.Black, Color.Black, Color.White);
                case GH_Palette.White: return new GH_PaletteStyle(Color.White, Color.Gray, Color.Black);
                case GH_Palette.Transparent: return new GH_PaletteStyle(Color.Transparent, Color.Gray, Color.Black);
                default: return new GH_PaletteStyle(Color.LightGray, Color.Gray, Color.Black);
            }
        }
    }

    /// <summary>A rounded box drawn on the canvas, optionally with a text.</summary>
    public partial class GH_Capsule : IDisposable
    {
        RectangleF _box;
        RectangleF _textBox;
        GH_Palette _palette;
        string _text;
        Font _font;

        /// <summary>
        /// The radius and highlight arguments are ignored, so the capsule is a plain rectangle;
        /// Grasshopper draws capsules with rounded corners of the given radius and a highlight
        /// band.
        /// </summary>
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text, Font font, int radius, int highlight) =>
            new GH_Capsule { _box = box, _textBox = textbox, _palette = palette, _text = text, _font = font };

        public void Render(Graphics graphics, bool selected, bool locked, bool hidden)
        {
            GH_PaletteStyle style = GH_PaletteStyle.Of(locked ? GH_Palette.Locked : _palette);
            using (var fill = new SolidBrush(style.Fill))
                graphics.FillRectangle(fill, _box);
            using (var edge = new Pen(selected ? Color.Green : style.Edge))
                graphics.DrawRectangle(edge, _box.X, _box.Y, _box.Width, _box.Height);
            if (!string.IsNullOrEmpty(_text))
                using (var text = new SolidBrush(style.Text))
                    graphics.DrawString(_text, _font ?? Kernel.GH_FontServer.Standard, text, _textBox);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Maps between control (screen) and canvas coordinates: canvas = control / zoom.</summary>
    public partial class GH_Viewport
    {
        readonly Control _control;

        internal GH_Viewport(Control control)
        {
            _control = control;
        }

        public float Zoom { get; set; } = 1f;
        public PointF ControlMidPoint => new PointF(_control.Width / 2f, _control.Height / 2f);

        /// <summary>
        /// Only divides by zoom and applies no pan offset. Grasshopper's viewport also undoes its
        /// pan, so canvas points there depend on where the view has been scrolled.
        /// </summary>
        public PointF UnprojectPoint(PointF controlPoint) => new PointF(controlPoint.X / Zoom, controlPoint.Y / Zoom);
    }

    /// <summary>The Grasshopper canvas: a WinForms control showing a document's objects.</summary>
    public partial class GH_Canvas : Control
    {
        public GH_Canvas()
        {
            Size = new Size(800, 600);
            Viewport = new GH_Viewport(this);
        }

        public GH_Viewport Viewport { get; }
        public GH_Document Document { get; set; }

        /// <summary>The graphics being painted on, during a paint.</summary>
        public Graphics Graphics { get; private set; }

        /// <summary>A click goes to the first object whose bounds hold it.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var mouse = new GH_CanvasMouseEvent(Viewport, e);
            IGH_Attributes target = Document?.Objects.Select(o => o.Attributes)
                .FirstOrDefault(a => a != null && a.Bounds.Contains(mouse.CanvasLocation));
            target?.RespondToMouseDown(this, mouse);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Document == null)
                return;
            Graphics = e.Graphics;
            try
            {
                // Only these three channels are painted, and no background or grid is drawn.
                // Grasshopper's canvas also paints the Groups channel beneath the wires.
                foreach (GH_CanvasChannel channel in new[] { GH_CanvasChannel.Wires, GH_CanvasChannel.Objects, GH_CanvasChannel.Overlay })
                    foreach (IGH_DocumentObject obj in Document.Objects.Where(o => o.Attributes != null))
                        obj.Attributes.RenderToCanvas(this, channel);
            }
            finally
            {
                Graphics = null;
            }
        }
    }
}

namespace Grasshopper.GUI
{
    /// <summary>A mouse event on the canvas, with its point in control and canvas coordinates.</summary>
    public partial class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(GH_Viewport viewport, MouseEventArgs e)
        {
            ControlLocation = e.Location;
            CanvasLocation = viewport.UnprojectPoint(e.Location);
            Button = e.Button;
            Clicks = e.Clicks;
        }

        public Point ControlLocation { get; }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
        public int Clicks { get; }
    }
}

namespace Grasshopper.GUI
{
    /// <summary>The tool tip the canvas shows over an object: the object's attributes fill it in.</summary>
    public partial class GH_TooltipDisplayEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public Bitmap Icon { get; set; }
    }
}

namespace Grasshopper.GUI.HTML
{
    /// <summary>Builds an object's help page.</summary>
    public partial class GH_HtmlFormatter
    {
        public GH_HtmlFormatter(IGH_DocumentObject obj)
        {
            Title = obj?.Name;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string WebPageURI { get; set; }

        public string HtmlFormat() =>
            "<html><head><title>" + Title + "</title></head><body><h1>" + Title + "</h1>" + Description +
            (string.IsNullOrEmpty(WebPageURI) ? "" : "<p><a href=\"" + WebPageURI + "\">" + WebPageURI + "</a></p>") +
            "</body></html>";
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>How an object sits on the canvas: its bounds, its parent, layout, drawing and mouse handling.</summary>
    public partial interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        void PerformLayout();
        void ExpireLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        bool IsTooltipRegion(PointF canvasPoint);
        void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public abstract partial class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner)
        {
            Owner = owner;
        }

        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public IGH_Attributes Parent { get; set; }
        public IGH_Attributes GetTopLevel => Parent == null ? this : Parent.GetTopLevel;
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot { get; set; }
        public bool Selected { get; set; }

        public void PerformLayout() => Layout();

        protected virtual void Layout()
        {
        }

        public virtual void ExpireLayout()
        {
        }

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            if (canvas.Graphics != null)
                Render(canvas, canvas.Graphics, channel);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
        }

        /// <summary>True when the point is over the object.</summary>
        public virtual bool IsTooltipRegion(PointF canvasPoint) => Bounds.Contains(canvasPoint);

        /// <summary>The object's name, nickname and description.</summary>
        public virtual void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
        {
            e.Title = Owner.Name + " (" + Owner.NickName + ")";
            e.Description = Owner.Description;
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    /// <summary>A component drawn as a box with a row per parameter: inputs on the left, outputs on the right.</summary>
    public partial class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public const float ParamHeight = 20f;
        public const float ParamWidth = 50f;
        public const float BoxWidth = 30f;

        public GH_ComponentAttributes(IGH_Component component)
            : base(component)
        {
        }

        protected override void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            // The sizes here are fixed: each row is 20 high and the box is 50 + 30 + 50 = 130
            // wide. Grasshopper instead sizes a component from its parameter names and icon.
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 2 * ParamWidth + BoxWidth, rows * ParamHeight);
            for (int i = 0; i < Owner.Params.Input.Count; i++)
                Owner.Params.Input[i].Attributes.Bounds = new RectangleF(Pivot.X, Pivot.Y + i * ParamHeight, ParamWidth, ParamHeight);
            for (int i = 0; i < Owner.Params.Output.Count; i++)
                Owner.Params.Output[i].Attributes.Bounds = new RectangleF(Pivot.X + ParamWidth + BoxWidth, Pivot.Y + i * ParamHeight, ParamWidth, ParamHeight);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Draws only the component's body with its nickname, and draws no parameter rows or
            // wires; Grasshopper also renders the input and output parameters here.
            if (channel != GH_CanvasChannel.Objects)
                return;
            using (GH_Capsule capsule = GH_Capsule.CreateTextCapsule(Bounds, Bounds, GH_Palette.Normal, Owner.NickName, GH_FontServer.Standard, 3, 0))
                capsule.Render(graphics, Selected, false, false);
        }
    }

    /// <summary>A parameter on its own on the canvas.</summary>
    public partial class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param param)
            : base(param)
        {
        }

        protected override void Layout()
        {
            Bounds = new RectangleF(Pivot.X, Pivot.Y, GH_ComponentAttributes.ParamWidth, GH_ComponentAttributes.ParamHeight);
        }
    }

    /// <summary>A parameter of a component; laid out by the component's attributes.</summary>
    public partial class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param param, IGH_Attributes parent)
            : base(param)
        {
            Parent = parent;
        }
    }
}
