using System;
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// A slider between a minimum and a maximum; values are kept inside that range and rounded
    /// to the given number of decimals.
    /// </summary>
    public class MenuSlider : MenuWidget
    {
        double _value;

        public MenuSlider(int index, string id, double min, double max, double value, int decimals)
            : base(index, id)
        {
            MinValue = min;
            MaxValue = max;
            Decimals = decimals;
            Value = value;
        }

        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }
        public int Decimals { get; private set; }

        public double Value
        {
            get { return _value; }
            set { _value = Math.Round(Math.Max(MinValue, Math.Min(MaxValue, value)), Decimals); }
        }

        /// <summary>
        /// The user drags the slider to value.
        /// </summary>
        public void Pick(double value)
        {
            Value = value;
            OnValueChanged();
        }

        /// <summary>
        /// Part of the width holding the track; the value text takes the rest.
        /// </summary>
        RectangleF Track
        {
            get { return new RectangleF(Bounds.X + 4, Bounds.Y, Bounds.Width * 0.65f - 8, Bounds.Height); }
        }

        public override void Render(WidgetRenderArgs args)
        {
            Graphics graphics = args.Canvas.Graphics;
            RectangleF track = Track;
            float mid = track.Y + track.Height / 2;
            graphics.DrawLine(Pens.Black, track.X, mid, track.Right, mid);
            double t = MaxValue > MinValue ? (_value - MinValue) / (MaxValue - MinValue) : 0;
            float x = track.X + (float)t * track.Width;
            graphics.FillRectangle(Brushes.Black, x - 2, mid - 5, 4, 10);
            DrawText(graphics, _value.ToString("F" + Decimals, CultureInfo.InvariantCulture), new RectangleF(track.Right + 4, Bounds.Y, Bounds.Right - track.Right - 4, Bounds.Height));
        }

        /// <summary>
        /// A click on the track picks the value under the mouse.
        /// </summary>
        public override bool RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            RectangleF track = Track;
            if (!track.Contains(e.CanvasLocation))
            {
                return false;
            }
            Pick(MinValue + (e.CanvasLocation.X - track.X) / track.Width * (MaxValue - MinValue));
            return true;
        }

        public override void Write(GH_IWriter writer, string key)
        {
            writer.SetDouble(key + "/Value", _value);
        }

        public override void Read(GH_IReader reader, string key)
        {
            double value = 0;
            if (reader.TryGetDouble(key + "/Value", ref value))
            {
                Value = value;
            }
        }
    }
}
