/*
 * Draws one radio option, a circle filled black when Active with Text beside it or centred below
 * it. It handles no clicks and saves nothing, since the group sets Active, lays it out and stores
 * its state.
 */
using System.Drawing;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// One option of a <see cref="MenuRadioButtonGroup"/>, which handles its clicks.
    /// </summary>
    public class MenuRadioButton : MenuWidget
    {
        /// <summary>
        /// Where the text goes: beside the button or below it.
        /// </summary>
        public enum Alignment
        {
            Horizontal,
            Vertical
        }

        Alignment _alignment;

        public MenuRadioButton(int index, string id, string text, Alignment alignment)
            : base(index, id)
        {
            Text = text;
            _alignment = alignment;
        }

        public string Text { get; set; }
        public bool Active { get; set; }

        public override float Layout(PointF origin, float width)
        {
            // Text beside the circle fits one row of 20 units; text below it needs a second row,
            // giving 40.
            float height = _alignment == Alignment.Horizontal ? RowHeight : 2 * RowHeight;
            Bounds = new RectangleF(origin.X, origin.Y, width, height);
            return height;
        }

        public override void Render(WidgetRenderArgs args)
        {
            Graphics graphics = args.Canvas.Graphics;
            var circle = new RectangleF(Bounds.X + 2, Bounds.Y + 5, 10, 10);
            if (_alignment == Alignment.Vertical)
            {
                // Centres the 10-unit circle across the width: with a width of 100 it spans 45 to
                // 55 from the left edge.
                circle.X = Bounds.X + Bounds.Width / 2 - 5;
            }
            graphics.FillEllipse(Active ? Brushes.Black : Brushes.White, circle);
            graphics.DrawEllipse(Pens.Black, circle);
            // Vertical text uses the whole second row.
            RectangleF textBounds = _alignment == Alignment.Horizontal
                ? new RectangleF(Bounds.X + 16, Bounds.Y, Bounds.Width - 16, RowHeight)
                : new RectangleF(Bounds.X, Bounds.Y + RowHeight, Bounds.Width, RowHeight);
            DrawText(graphics, Text, textBounds);
        }
    }
}
