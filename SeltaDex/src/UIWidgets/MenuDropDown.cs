using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A drop-down list. <see cref="Value"/> is the index of the selected item; the name and id of
    /// the last item selected or used stay in <see cref="LastValidText"/> and
    /// <see cref="LastValidId"/>, also after <see cref="Clear"/>, so a rebuilt list can select it
    /// again. A rebuilt list whose Value is read before it is set shows and uses its first item,
    /// which then becomes the last valid one.
    /// </summary>
    public class MenuDropDown : MenuWidget
    {
        /// <summary>
        /// One entry of the list: its full name, the (shortened) text shown, and an optional id.
        /// </summary>
        public class Item
        {
            public string name;
            public string content;
            public string id;
        }

        int _value;
        bool _rebuilt;

        /// <param name="text">Shown while the list is empty.</param>
        public MenuDropDown(int index, string id, string text)
            : base(index, id)
        {
            Text = text;
        }

        public string Text { get; set; }
        public List<Item> Items { get; } = new List<Item>();
        public string LastValidText { get; private set; } = "";
        public string LastValidId { get; private set; } = "";

        /// <summary>
        /// Most rows the open list shows at once.
        /// </summary>
        public int VisibleItemCount { get; set; } = 10;

        /// <summary>
        /// Index of the selected item; an index outside the items selects the first.
        /// </summary>
        public int Value
        {
            get
            {
                if (_rebuilt)
                {
                    Value = _value;
                }
                return _value;
            }
            set
            {
                _value = (value < 0 || value >= Items.Count) ? 0 : value;
                if (Items.Count > 0)
                {
                    LastValidText = Items[_value].name;
                    LastValidId = Items[_value].id;
                    _rebuilt = false;
                }
            }
        }

        public void AddItem(string name, string content, string id = "")
        {
            Items.Add(new Item { name = name, content = content, id = id });
        }

        /// <summary>
        /// Empties the list; the last valid name and id are kept.
        /// </summary>
        public void Clear()
        {
            Items.Clear();
            _value = 0;
            _rebuilt = true;
        }

        /// <summary>
        /// The user selects the item at index.
        /// </summary>
        public void Pick(int index)
        {
            Value = index;
            OnValueChanged();
        }

        public override void Render(WidgetRenderArgs args)
        {
            Graphics graphics = args.Canvas.Graphics;
            graphics.FillRectangle(Brushes.White, Bounds);
            graphics.DrawRectangle(Pens.Black, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            string shown = Items.Count > 0 ? Items[_value].content : Text;
            DrawText(graphics, shown, new RectangleF(Bounds.X + 2, Bounds.Y, Bounds.Width - 16, Bounds.Height));
            float x = Bounds.Right - 11, y = Bounds.Y + Bounds.Height / 2 - 2;
            graphics.FillPolygon(Brushes.Black, new[] { new PointF(x, y), new PointF(x + 8, y), new PointF(x + 4, y + 5) });
        }

        /// <summary>
        /// Opens the list under the mouse; choosing an entry picks it.
        /// </summary>
        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            if (Items.Count == 0)
            {
                return false;
            }
            var list = new ContextMenuStrip();
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                var entry = new ToolStripMenuItem(Items[i].content) { Checked = i == _value, ToolTipText = Items[i].name };
                entry.Click += (s, a) => Pick(index);
                list.Items.Add(entry);
            }
            list.MaximumSize = new Size(0, VisibleItemCount * 22 + 4);
            list.Show(canvas, e.ControlLocation);
            return true;
        }

        public override void Write(GH_IWriter writer, string key)
        {
            writer.SetString(key + "/LastValidText", LastValidText);
            writer.SetString(key + "/LastValidId", LastValidId);
        }

        public override void Read(GH_IReader reader, string key)
        {
            string text = "", id = "";
            if (reader.TryGetString(key + "/LastValidText", ref text))
            {
                LastValidText = text;
            }
            if (reader.TryGetString(key + "/LastValidId", ref id))
            {
                LastValidId = id;
            }
        }
    }
}
