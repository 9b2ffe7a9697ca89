/*
 * Shows a resizable dialog that asks for a username and password. OK copies both texts into the
 * public fields and closes with DialogResult.Ok. Cancel closes with DialogResult.Cancel and leaves
 * the fields as they were, which is null unless set elsewhere.
 */
using Eto.Drawing;
using Eto.Forms;

namespace SeltaDex.UIWidgets
{
    public class LoginDialog : Dialog<DialogResult>
    {
        TextBox _textBoxUsername;
        PasswordBox _passBoxPassword;

        public string Username;
        public string Password;

        public LoginDialog()
        {
            Resizable = true;
            Title = "SeltaDex";

            InitializeDialog();
        }

        void InitializeDialog()
        {
            Button btn_ok = new() { Text = "OK" };
            // As the DefaultButton, OK also fires when Enter is pressed, and Cancel below, as the
            // AbortButton, fires on Escape, so both keys reach the same handlers as the clicks.
            DefaultButton = btn_ok;
            DefaultButton.Click += Ok_OnClose;

            Button btn_cancel = new() { Text = "Cancel" };
            AbortButton = btn_cancel;
            AbortButton.Click += Cancel_OnClose;


            Label label_username = new() { Text = "Username" };
            Label label_pass = new() { Text = "Password" };
            _textBoxUsername = new() { Width = 200, Height = 25 };
            _passBoxPassword = new() { Width = 200, Height = 25 };
            _passBoxPassword.PasswordChar = '•';


            // Passing true to TableCell scales the input column's width, so the text boxes grow
            // when the dialog is resized.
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
            TableLayout table_buttons = new()
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(null, DefaultButton, AbortButton, null)
                }
            };

            TableLayout table = new()
            {
                Padding = new Padding(5, 5, 5, 5),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(table_inputs), new TableRow(table_buttons) },
            };

            Content = table;
        }

        void Ok_OnClose(object sender, System.EventArgs e)
        {
            // The texts are copied before Close, so they can still be read from the dialog object
            // after it is dismissed.
            Username = _textBoxUsername.Text;
            Password = _passBoxPassword.Text;

            Close(DialogResult.Ok);
        }

        void Cancel_OnClose(object sender, System.EventArgs e)
        {
            Close(DialogResult.Cancel);
        }
    }
}
