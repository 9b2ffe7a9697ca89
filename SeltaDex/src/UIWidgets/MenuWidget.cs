using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Base of every control shown in the menus below a switcher component: it keeps the texts the
    /// canvas shows, its place on the canvas, and the state saved with a definition. Values set
    /// from code raise no <see cref="ValueChanged"/>; only a user's pick does.
    /// </summary>
    public abstract class MenuWidget : WidgetLayoutData
    {
        /// <summary>
        /// Height of one row of a widget, in canvas units.
        /// </summary>
        public const float RowHeight = 20f;

        protected MenuWidget(int index, string id)
        {
            Index = index;
            Id = id;
        }

        public int Index { get; private set; }
        public string Id { get; private set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// Tool tip text.
        /// </summary>
        public string Header { get; set; } = "";
        public string Desciption { get; set; } = "";
        public bool ShowToolTip { get; set; }

        /// <summary>
        /// Place on the canvas, set by <see cref="Layout"/>.
        /// </summary>
        public RectangleF Bounds { get; protected set; }

        /// <summary>
        /// Raised when the user changes the widget's value.
        /// </summary>
        public event ValueChangeEventHandler ValueChanged;

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Places the widget with its top left corner at origin and returns the height it takes.
        /// </summary>
        public virtual float Layout(PointF origin, float width)
        {
            Bounds = new RectangleF(origin.X, origin.Y, width, RowHeight);
            return RowHeight;
        }

        public abstract void Render(WidgetRenderArgs args);

        /// <summary>
        /// Handles a left click inside <see cref="Bounds"/>; true when the click was used.
        /// </summary>
        public virtual bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            return false;
        }

        /// <summary>
        /// The innermost widget under a canvas point, or null.
        /// </summary>
        public virtual MenuWidget WidgetAt(PointF point)
        {
            return Bounds.Contains(point) ? this : null;
        }

        /// <summary>
        /// Stores the state a user can change under keys starting with key.
        /// </summary>
        public virtual void Write(GH_IWriter writer, string key) { }

        public virtual void Read(GH_IReader reader, string key) { }

        /// <summary>
        /// Draws one line of text left aligned and vertically centred in box.
        /// </summary>
        protected static void DrawText(Graphics graphics, string text, RectangleF box)
        {
            var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
            graphics.DrawString(text ?? "", StandardFont.font(), Brushes.Black, box, format);
        }
    }
}
