/*
 * Frames a column of child widgets and passes work down to them. Layout stacks each child below
 * the one before it inside a 3-unit padding and sizes the panel to fit, and Render draws the grey
 * frame and then each child. Clicks and hit tests go to the child under the point, and Write and
 * Read hand each child a key ending in its position. Children must be added before Read, in the
 * same order as when written, so saved state lands on the right widget.
 */
using System.Collections.Generic;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A framed group of widgets stacked from top to bottom inside an extendable menu.
    /// </summary>
    public class MenuPanel : MenuWidget
    {
        const float Padding = 3f;

        public MenuPanel(int index, string id)
            : base(index, id)
        {
        }

        public List<MenuWidget> Controls { get; } = new List<MenuWidget>();

        public void AddControl(MenuWidget control)
        {
            Controls.Add(control);
        }

        public override float Layout(PointF origin, float width)
        {
            float y = origin.Y + Padding;
            foreach (MenuWidget control in Controls)
            {
                y += control.Layout(new PointF(origin.X + Padding, y), width - 2 * Padding);
            }
            // Height covers both paddings and all children: two one-row children give 3 + 20 + 20
            // + 3 = 46.
            Bounds = new RectangleF(origin.X, origin.Y, width, y + Padding - origin.Y);
            return Bounds.Height;
        }

        public override void Render(WidgetRenderArgs args)
        {
            args.Canvas.Graphics.DrawRectangle(Pens.Gray, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            foreach (MenuWidget control in Controls)
            {
                control.Render(args);
            }
        }

        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            foreach (MenuWidget control in Controls)
            {
                if (control.Bounds.Contains(e.CanvasLocation))
                {
                    return control.RespondToMouseDown(canvas, e);
                }
            }
            return false;
        }

        public override MenuWidget WidgetAt(PointF point)
        {
            foreach (MenuWidget control in Controls)
            {
                MenuWidget found = control.WidgetAt(point);
                if (found != null)
                {
                    return found;
                }
            }
            // A point inside the panel but on no child, such as its padding, returns the panel
            // itself.
            return base.WidgetAt(point);
        }

        public override void Write(GH_IWriter writer, string key)
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].Write(writer, key + "/" + i);
            }
        }

        public override void Read(GH_IReader reader, string key)
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].Read(reader, key + "/" + i);
            }
        }
    }
}
