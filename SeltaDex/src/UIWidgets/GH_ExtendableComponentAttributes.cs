/*
 * Extends the standard component layout, drawing and mouse handling with the switcher's
 * CanvasMenus. Layout lets the base size the box, then stacks each menu below it with Margin gaps
 * and stretches Bounds to enclose them. Render draws the menus after the base. Clicks and tool
 * tips are offered to the menus first and fall back to the base. A click that a menu handles
 * triggers a new layout, since opening or closing a menu changes the height.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Canvas attributes of a switcher component: the usual component box and parameters, with
    /// the menus of the active unit stacked below the box.
    /// </summary>
    public class GH_ExtendableComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Gap above each menu and at both sides; for example, a 100-wide box gives menus 96 wide.
        /// </summary>
        const float Margin = 2f;

        public GH_ExtendableComponentAttributes(GH_SwitcherComponent owner)
            : base(owner)
        {
        }

        GH_SwitcherComponent Switcher
        {
            // The constructor accepts only a GH_SwitcherComponent, so this cast holds.
            get { return (GH_SwitcherComponent)Owner; }
        }

        protected override void Layout()
        {
            base.Layout();
            RectangleF box = Bounds;
            float y = box.Bottom + Margin;
            foreach (GH_ExtendableMenu menu in Switcher.CanvasMenus)
            {
                // Each menu is placed at the running y, which then grows by its height plus
                // Margin; for example, a box bottom of 50 and menus 20 and 60 high place them at
                // 52 and 74 and end y at 136.
                y += menu.Layout(new PointF(box.X + Margin, y), box.Width - 2 * Margin) + Margin;
            }
            // Bounds grows down to the last menu, so the menus lie inside the object's area.
            Bounds = new RectangleF(box.X, box.Y, box.Width, y - box.Y);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // The menus are drawn once, on the objects channel, after the base has drawn the box.
            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }
            var args = new WidgetRenderArgs(canvas, WidgetChannel.Object);
            foreach (GH_ExtendableMenu menu in Switcher.CanvasMenus)
            {
                menu.Render(args);
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                foreach (GH_ExtendableMenu menu in Switcher.CanvasMenus)
                {
                    if (menu.Bounds.Contains(e.CanvasLocation) && menu.RespondToMouseDown(sender, e))
                    {
                        // A handled click may have opened or closed a menu, so the layout is
                        // expired and the canvas refreshed to draw the new height.
                        ExpireLayout();
                        sender.Refresh();
                        return GH_ObjectResponse.Handled;
                    }
                }
            }
            // Other buttons and clicks that no menu handles go to the base behaviour.
            return base.RespondToMouseDown(sender, e);
        }

        public override bool IsTooltipRegion(PointF canvasPoint)
        {
            return WidgetAt(canvasPoint) != null || base.IsTooltipRegion(canvasPoint);
        }

        /// <summary>
        /// A widget's tool tip shows its name, header and description.
        /// </summary>
        public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
        {
            MenuWidget widget = WidgetAt(canvasPoint);
            if (widget == null)
            {
                base.SetupTooltip(canvasPoint, e);
                return;
            }
            e.Title = widget.Name;
            e.Text = widget.Header;
            e.Description = widget.Desciption;
        }

        MenuWidget WidgetAt(PointF canvasPoint)
        {
            foreach (GH_ExtendableMenu menu in Switcher.CanvasMenus)
            {
                MenuWidget widget = menu.WidgetAt(canvasPoint);
                if (widget != null)
                {
                    // The first menu holding a widget decides the result: a widget that is not a
                    // menu and has ShowToolTip off gives no tool tip, and the later menus are not
                    // searched.
                    return widget is GH_ExtendableMenu || widget.ShowToolTip ? widget : null;
                }
            }
            return null;
        }
    }
}
