using Eto.Drawing;
using Eto.Forms;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Eto.Forms dialog that displays username and password input fields. 
    /// Uses the standard Dialog base class.
    /// </summary>
    public class ProgressDialog : Dialog<DialogResult>
    {
        /// <summary>Text box control for user to enter their username.</summary>
        TextBox _textBoxUsername;

        /// <summary>Password box control for secure password entry.</summary>
        PasswordBox _passBoxPassword;

        /// <summary>Username field.</summary>
        public string Username;

        /// <summary>Password field.</summary>
        public string Password;

        /// <summary>
        /// Initializes a new instance of the ProgressDialog class. Sets up 
        /// the dialog with a fixed title and calls InitializeDialog to build 
        /// the UI components.
        /// </summary>
        public ProgressDialog()
        {
            // Resizable, together with the scaled cells below, lets both input boxes grow in width
            // as the dialog widens.
            Resizable = true;
            Title = "SeltaDex";

            InitializeDialog();
        }

        /// <summary>
        /// Builds the dialog's visual structure including labels and 
        /// input fields. Creates a table layout with username and 
        /// password sections.
        /// </summary>
        void InitializeDialog()
        {
            Label label_username = new() { Text = "Username" };
            Label label_pass = new() { Text = "Password" };
            _textBoxUsername = new() { Width = 200, Height = 25 };
            _passBoxPassword = new() { Width = 200, Height = 25 };
            // The mask only affects display. The box's Text still holds the typed characters.
            _passBoxPassword.PasswordChar = '•';

            // Passing true to TableCell scales that column, so the inputs take the extra width
            // rather than the labels.
            TableLayout table_inputs = new()
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(label_username, new TableCell(_textBoxUsername, true)),
                    new TableRow(label_pass, new TableCell(_passBoxPassword, true)),
                }
            };

            TableLayout table = new()
            {
                Padding = new Padding(5, 5, 5, 5),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(table_inputs) },
            };

            Content = table;
        }
    }
}
