/*
 * Maps a parameter t in [0, 1] to a color by splitting that range into equal segments between
 * consecutive key colors and blending the two ends of the matching segment channel by channel.
 * QueryColorAtNormalizedParameter asks GetLocalBounds for the segment's end colors and the
 * position inside that segment, which GetLocalBounds computes with Map.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SeltaDex.Utilities
{
    class ColorGradient
    {

        /// <summary>
        /// Order matters: the first color sits at t = 0, the last at t = 1, and the others are
        /// spaced evenly between them.
        /// </summary>
        public List<Color> KeyColors { get; set; }

        public ColorGradient()
        {
            KeyColors = new List<Color>{ Color.Green, Color.Yellow, Color.Red };
        }

        public ColorGradient(List<Color> keyColors)
        {
            KeyColors = keyColors;
        }

        /// <summary>
        /// Blends each channel linearly and truncates toward zero; e.g. t = 0.75 on the default
        /// list falls halfway from Yellow (255,255,0) to Red (255,0,0), so green is 255 - 127.5 =
        /// 127.5, stored as 127. The key colors' alpha is dropped, because the three-argument
        /// FromArgb gives an opaque result.
        /// </summary>
        public Color QueryColorAtNormalizedParameter(double t)
        {
            Color startColor = Color.Empty;
            Color endColor = Color.Empty;
            double localParam = double.NaN;
            GetLocalBounds(t, out startColor, out endColor, out localParam);

            int red = (int)(startColor.R + ((endColor.R - startColor.R) * localParam));
            int green = (int)(startColor.G + ((endColor.G - startColor.G) * localParam));
            int blue = (int)(startColor.B + ((endColor.B - startColor.B) * localParam));

            return Color.FromArgb(red, green, blue);
        }
        /// <summary>
        /// If no segment matches, for t outside [0, 1] or fewer than two key colors so the loop
        /// never runs, the outputs keep Color.Empty and -1, and the caller's blend then yields
        /// black.
        /// </summary>
        private void GetLocalBounds(double t, out Color lowBound, out Color highBound, out double localParam)
        {
            highBound = Color.Empty;
            lowBound = Color.Empty;
            localParam = -1.0;
            double segmentStart = 0;
            double segmentWidth = 1.0 / (KeyColors.Count - 1);

            for (int i = 0; i < KeyColors.Count - 1; i++)
            {
                // Both ends are inclusive, so a t on a shared boundary goes to the lower segment:
                // with three colors t = 0.5 picks Green→Yellow with a local parameter of 1.0.
                if (t >= segmentStart && t <= (segmentStart + segmentWidth))
                {
                    lowBound = KeyColors[i];
                    highBound = KeyColors[i + 1];
                    localParam = Map(t, segmentStart, (segmentStart + segmentWidth), 0, 1.0);
                    return;
                }
                else
                {
                    segmentStart += segmentWidth;
                }
            }
        }

        private double Map(double t, double min, double max, double minTarget, double maxTarget)
        {
            return minTarget + ((t - min) * (maxTarget - minTarget) / (max - min));
        }


    }
}
