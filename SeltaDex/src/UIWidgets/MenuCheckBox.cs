/*
 * Holds one on/off value for a menu: a click flips Active and raises ValueChanged, Render draws a
 * box filled black when Active with Text to its right, and Write and Read keep Active under key +
 * "/Active". It takes the base widget's single row, so Layout must run before Render to set
 * Bounds.
 */
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A check box with a text beside it.
    /// </summary>
    public class MenuCheckBox : MenuWidget
    {
        public MenuCheckBox(int index, string id, string text)
            : base(index, id)
        {
            Text = text;
        }

        public string Text { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// The user ticks or unticks the box.
        /// </summary>
        public void Toggle()
        {
            Active = !Active;
            OnValueChanged();
        }

        public override void Render(WidgetRenderArgs args)
        {
            Graphics graphics = args.Canvas.Graphics;
            // The 10-unit box starts 5 below the top, so in a 20-unit row it sits centred, with 5
            // free above and below.
            var box = new RectangleF(Bounds.X + 2, Bounds.Y + 5, 10, 10);
            graphics.FillRectangle(Active ? Brushes.Black : Brushes.White, box);
            graphics.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
            DrawText(graphics, Text, new RectangleF(Bounds.X + 16, Bounds.Y, Bounds.Width - 16, Bounds.Height));
        }

        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            Toggle();
            return true;
        }

        public override void Write(GH_IWriter writer, string key)
        {
            writer.SetBoolean(key + "/Active", Active);
        }

        public override void Read(GH_IReader reader, string key)
        {
            bool active = false;
            // A missing key leaves Active as it was.
            if (reader.TryGetBoolean(key + "/Active", ref active))
            {
                Active = active;
            }
        }
    }
}
