/*
 * Lays out a title row and, when expanded, one label row per registered input followed by its
 * controls stacked below. Render and hit-testing reuse the Bounds set by Layout, so Layout must
 * run first. A click on the title toggles Expanded, and other clicks reach a control only while
 * the menu is expanded. Write and Read keep the expanded flag and each control's state under keys
 * built from a prefix and the control's position, so controls must be added in the same order
 * before Read.
 */
using System.Collections.Generic;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A titled menu below a switcher component that the user opens and closes by clicking its
    /// title. It holds widgets and lists the unit inputs registered to it.
    /// </summary>
    public class GH_ExtendableMenu : MenuWidget
    {
        public GH_ExtendableMenu(int index, string id)
            : base(index, id)
        {
        }

        /// <summary>
        /// Starts false; a collapsed menu shows only its title and ignores clicks and widget
        /// lookups in its controls.
        /// </summary>
        public bool Expanded { get; private set; }
        public List<MenuWidget> Controls { get; } = new List<MenuWidget>();
        /// <summary>
        /// These are labels only: they are drawn as rows but not hit-tested or saved here.
        /// </summary>
        public List<ExtendedPlug> Inputs { get; } = new List<ExtendedPlug>();

        public void Expand()
        {
            Expanded = true;
        }

        /// <summary>
        /// The user opens or closes the menu.
        /// </summary>
        public void Toggle()
        {
            Expanded = !Expanded;
        }

        public void AddControl(MenuWidget control)
        {
            Controls.Add(control);
        }

        /// <summary>
        /// Lists an input of the menu's unit under this menu.
        /// </summary>
        public void RegisterInputPlug(ExtendedPlug plug)
        {
            plug.IsMenu = true;
            Inputs.Add(plug);
        }

        RectangleF TitleBounds
        {
            // Built from the Bounds of the last Layout.
            get { return new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, RowHeight); }
        }

        public override float Layout(PointF origin, float width)
        {
            float y = origin.Y + RowHeight;
            if (Expanded)
            {
                // With row height r, an expanded menu with one input and one control of height h
                // is 2r + h tall; collapsed it is r.
                y += Inputs.Count * RowHeight;
                foreach (MenuWidget control in Controls)
                {
                    y += control.Layout(new PointF(origin.X, y), width);
                }
            }
            Bounds = new RectangleF(origin.X, origin.Y, width, y - origin.Y);
            return Bounds.Height;
        }

        public override void Render(WidgetRenderArgs args)
        {
            Graphics graphics = args.Canvas.Graphics;
            graphics.FillRectangle(Brushes.LightGray, TitleBounds);
            DrawText(graphics, (Expanded ? "- " : "+ ") + Name, TitleBounds);
            if (!Expanded)
            {
                return;
            }
            for (int i = 0; i < Inputs.Count; i++)
            {
                // Row i sits at (i + 1) * RowHeight, just below the title, matching the space
                // Layout reserves before the controls.
                DrawText(graphics, "> " + Inputs[i].Parameter.Name, new RectangleF(Bounds.X, Bounds.Y + (i + 1) * RowHeight, Bounds.Width, RowHeight));
            }
            foreach (MenuWidget control in Controls)
            {
                control.Render(args);
            }
        }

        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            if (TitleBounds.Contains(e.CanvasLocation))
            {
                Toggle();
                return true;
            }
            if (Expanded)
            {
                foreach (MenuWidget control in Controls)
                {
                    if (control.Bounds.Contains(e.CanvasLocation))
                    {
                        // The first control whose Bounds contain the point gets the click, and its
                        // answer is returned even when it is false.
                        return control.RespondToMouseDown(canvas, e);
                    }
                }
            }
            return false;
        }

        public override MenuWidget WidgetAt(PointF point)
        {
            if (Expanded)
            {
                foreach (MenuWidget control in Controls)
                {
                    MenuWidget found = control.WidgetAt(point);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            // Points in no control, and every point while collapsed, go to the base lookup.
            return base.WidgetAt(point);
        }

        public override void Write(GH_IWriter writer, string key)
        {
            // For example, key "SI/0" stores the flag at "SI/0/Expanded" and the first control's
            // state under "SI/0/0".
            writer.SetBoolean(key + "/Expanded", Expanded);
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].Write(writer, key + "/" + i);
            }
        }

        public override void Read(GH_IReader reader, string key)
        {
            bool expanded = false;
            // A definition saved without this key leaves Expanded as the code set it.
            if (reader.TryGetBoolean(key + "/Expanded", ref expanded))
            {
                Expanded = expanded;
            }
            // Controls are matched by position, so inserting a control shifts the keys of those
            // after it.
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].Read(reader, key + "/" + i);
            }
        }
    }
}
