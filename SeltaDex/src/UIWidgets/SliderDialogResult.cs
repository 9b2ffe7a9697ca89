/*
 * Carries the outcome of a dialog: its Eto status with a numeric range, the chosen value and a
 * decimal count. All of these are set once in the constructor and are read-only afterward.
 */
using Eto.Forms;

namespace SeltaDex.UIWidgets {
    public sealed class SliderDialogResult {
        public DialogResult Status { get; private set; }
        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }
        public double CurrentValue { get; private set; }
        public int NumDecimals { get; private set; }

        /// <summary>
        /// Stores each argument as given, with no check that min ≤ current ≤ max or that
        /// numDecimals is non-negative.
        /// </summary>
        public SliderDialogResult(DialogResult result, double min, double max, double current, int numDecimals) {
            this.Status = result;
            this.MinValue = min;
            this.MaxValue = max;
            this.CurrentValue = current;
            this.NumDecimals = numDecimals;
        }
    }
}
