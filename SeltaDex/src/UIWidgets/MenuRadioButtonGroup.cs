using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A group of radio buttons of which at least <see cref="MinActive"/> and at most
    /// <see cref="MaxActive"/> are active. Buttons are known by their position in the order
    /// added.
    /// </summary>
    public class MenuRadioButtonGroup : MenuWidget
    {
        public enum LayoutDirection
        {
            Horizontal,
            Vertical
        }

        public MenuRadioButtonGroup(int index, string id)
            : base(index, id)
        {
        }

        public LayoutDirection Direction { get; set; } = LayoutDirection.Vertical;
        public int MaxActive { get; set; } = 1;
        public int MinActive { get; set; } = 0;
        public List<MenuRadioButton> Buttons { get; } = new List<MenuRadioButton>();

        public void AddButton(MenuRadioButton button)
        {
            // An active button beyond MaxActive joins inactive.
            if (button.Active && Buttons.Count(b => b.Active) >= MaxActive)
            {
                button.Active = false;
            }
            Buttons.Add(button);
        }

        /// <summary>
        /// Active state of each button, in the order added.
        /// </summary>
        public List<bool> GetPattern()
        {
            return Buttons.Select(b => b.Active).ToList();
        }

        /// <summary>
        /// Positions (in the order added) of the active buttons.
        /// </summary>
        public List<int> GetActiveInt()
        {
            return Enumerable.Range(0, Buttons.Count).Where(i => Buttons[i].Active).ToList();
        }

        /// <summary>
        /// The user clicks the button at position: an inactive one becomes active (the earliest
        /// other active buttons go off to keep MaxActive), an active one goes off unless that
        /// breaks MinActive. ValueChanged is raised only when the pattern changed.
        /// </summary>
        public void Pick(int position)
        {
            MenuRadioButton button = Buttons[position];
            int active = Buttons.Count(b => b.Active);
            if (button.Active)
            {
                if (active - 1 < MinActive)
                {
                    return;
                }
                button.Active = false;
            }
            else
            {
                if (MaxActive < 1)
                {
                    return;
                }
                foreach (MenuRadioButton other in Buttons.Where(b => b.Active).Take(active + 1 - MaxActive).ToList())
                {
                    other.Active = false;
                }
                button.Active = true;
            }
            OnValueChanged();
        }

        public override float Layout(PointF origin, float width)
        {
            float height = 0;
            float step = Buttons.Count > 0 ? width / Buttons.Count : width;
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Direction == LayoutDirection.Vertical)
                {
                    height += Buttons[i].Layout(new PointF(origin.X, origin.Y + height), width);
                }
                else
                {
                    height = System.Math.Max(height, Buttons[i].Layout(new PointF(origin.X + i * step, origin.Y), step));
                }
            }
            Bounds = new RectangleF(origin.X, origin.Y, width, height);
            return height;
        }

        public override void Render(WidgetRenderArgs args)
        {
            foreach (MenuRadioButton button in Buttons)
            {
                button.Render(args);
            }
        }

        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            int position = Buttons.FindIndex(b => b.Bounds.Contains(e.CanvasLocation));
            if (position < 0)
            {
                return false;
            }
            Pick(position);
            return true;
        }

        public override MenuWidget WidgetAt(PointF point)
        {
            return Buttons.FirstOrDefault(b => b.Bounds.Contains(point)) ?? base.WidgetAt(point);
        }

        public override void Write(GH_IWriter writer, string key)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                writer.SetBoolean(key + "/" + i + "/Active", Buttons[i].Active);
            }
        }

        public override void Read(GH_IReader reader, string key)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                bool active = false;
                if (reader.TryGetBoolean(key + "/" + i + "/Active", ref active))
                {
                    Buttons[i].Active = active;
                }
            }
        }
    }
}
