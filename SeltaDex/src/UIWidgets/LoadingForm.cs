using Eto.Drawing;
using Eto.Forms;
using Grasshopper;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Custom Eto.Forms-based loading form that displays a status message 
    /// during long-running operations. The form is positioned at the 
    /// Grasshopper canvas midpoint and has no window decorations.
    /// </summary>
    public class LoadingForm : Form
    {
        /// <summary>
        /// Gets or sets the text message displayed in the loading form.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Initializes a new instance of the LoadingForm class with default settings.
        /// </summary>
        /// <remarks>
        /// Sets up the form with the standard title, disables resizing and 
        /// calls <see cref="InitializeForm"/> to configure the UI components.
        /// </remarks>
        public LoadingForm()
        {
            Resizable = false;
            Title = "SeltaDex";
            InitializeForm();
        }

        /// <summary>
        /// Initializes a new instance of the LoadingForm class with a 
        /// specific message.
        /// </summary>
        /// <param name="message">The text to display in the loading form.</param>
        /// <remarks>
        /// Sets up the form with the standard title, disables resizing, 
        /// assigns the provided message, and calls <see cref="InitializeForm"/> 
        /// to configure the UI components.
        /// </remarks>
        public LoadingForm(string message)
        {
            Resizable = false;
            Title = "SeltaDex";
            // Message must be set before InitializeForm because the label copies the text once, so
            // later changes to Message are not shown. The parameterless constructor leaves it
            // null, giving an empty label.
            Message = message;
            InitializeForm();
        }

        /// <summary>
        /// Configures the form's UI components, layout, and positioning.
        /// </summary>
        /// <remarks>
        /// This method performs the following setup:
        /// 
        /// <list type="number">
        /// <item>Sets the window style to None for a borderless appearance</item>
        /// <item>Reads the Grasshopper canvas midpoint from the active 
        /// canvas viewport</item>
        /// <item>Positions the form at that point</item>
        /// <item>Sets the form to always stay on top of other windows</item>
        /// <item>Creates a Label control displaying the <see cref="Message"/> property</item>
        /// <item>Creates a TableLayout container (30px padding, 5px spacing)</item>
        /// <item>Creates an outer TableLayout (5px padding) holding the first</item>
        /// <item>Sets the outer TableLayout as the form content</item>
        /// </list>
        /// </remarks>
        void InitializeForm()
        {
            // No title bar is drawn, so the title set in the constructors is not visible, and the
            // user has no frame controls to move or close the form.
            WindowStyle = WindowStyle.None;
            // An open Grasshopper canvas is required. If Instances.ActiveCanvas is null,
            // construction throws.
            System.Drawing.PointF canvas_center_point = Instances.ActiveCanvas.Viewport.
                ControlMidPoint;
            // The midpoint is relative to the canvas control, so it is turned into a screen point.
            System.Drawing.Point screen_point = Instances.ActiveCanvas.PointToScreen(
                System.Drawing.Point.Truncate(canvas_center_point));
            
            // The form's top-left corner, not its centre, lands on the midpoint. Truncate cuts, so
            // 412.8 becomes 412.
            Location = new Point(screen_point.X, screen_point.Y);
            Topmost = true;

            Label message_label = new()
            {
                Text = Message
            };
            // The null cell after the label takes up the spare width, which keeps the label at the
            // left.
            TableLayout inner_table = new()
            {
                Padding = new Padding(30, 30, 30, 30),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(message_label, null) }
            };
            TableLayout table = new()
            {
                Padding = new Padding(5, 5, 5, 5),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(inner_table) },
            };

            Content = table;
        }
    }
}
