// Stand-in for Eto.Forms as Rhino hosts it, without a platform: controls hold their values,
// Form.Show prints the form's text, and Dialog.ShowModal asks for each text box's value on
// standard input after its label, then presses the default button (or the abort button at
// the end of input).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Drawing;

namespace Eto.Forms
{
    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        Abort,
        Ignore,
        Retry,
    }

    public enum WindowStyle
    {
        Default,
        None,
        Utility,
    }

    public partial class Control
    {
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>This control and the controls inside it, in layout order.</summary>
        internal virtual IEnumerable<Control> Walk()
        {
            yield return this;
        }
    }

    public partial class Label : Control
    {
        public string Text { get; set; }
    }

    public partial class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public partial class PasswordBox : Control
    {
        public string Text { get; set; } = "";
        public char PasswordChar { get; set; }
    }

    public partial class Button : Control
    {
        public string Text { get; set; }
        public event EventHandler<EventArgs> Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public partial class TableCell
    {
        public Control Control { get; set; }

        public TableCell(Control control, bool scaleWidth = false)
        {
            Control = control;
        }

        public static implicit operator TableCell(Control control) => new TableCell(control);
    }

    public partial class TableRow
    {
        public Collection<TableCell> Cells { get; } = new Collection<TableCell>();

        public TableRow(params TableCell[] cells)
        {
            foreach (TableCell cell in cells)
                Cells.Add(cell);
        }
    }

    public partial class TableLayout : Control
    {
        public Padding Padding { get; set; }
        public Size Spacing { get; set; }
        public Collection<TableRow> Rows { get; } = new Collection<TableRow>();

        internal override IEnumerable<Control> Walk()
        {
            yield return this;
            foreach (TableCell cell in Rows.SelectMany(r => r.Cells))
            {
                if (cell?.Control == null)
                    continue;
                foreach (Control c in cell.Control.Walk())
                    yield return c;
            }
        }
    }

    public partial class Window : Control
    {
        public string Title { get; set; }
        public bool Resizable { get; set; }
        public WindowStyle WindowStyle { get; set; }
        public Point Location { get; set; }
        public bool Topmost { get; set; }
        public Control Content { get; set; }
        public bool Visible { get; protected set; }

        public virtual void Close() => Visible = false;

        internal override IEnumerable<Control> Walk()
        {
            yield return this;
            if (Content != null)
                foreach (Control c in Content.Walk())
                    yield return c;
        }
    }

    public partial class Form : Window
    {
        /// <summary>Shows the form: prints its title and the text of its labels.</summary>
        public void Show()
        {
            Visible = true;
            var texts = Walk().OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t));
            Console.WriteLine("[" + Title + "] " + string.Join(" ", texts));
        }
    }

    public partial class Dialog : Window
    {
        public Button DefaultButton { get; set; }
        public Button AbortButton { get; set; }

        /// <summary>
        /// Asks for each text or password box on standard input, prompted by the label before it,
        /// then presses the default button; at the end of input presses the abort button instead.
        /// </summary>
        protected void RunModal()
        {
            Visible = true;
            string label = "";
            foreach (Control c in Walk())
            {
                if (c is Label l)
                {
                    label = l.Text;
                    continue;
                }
                if (!(c is TextBox) && !(c is PasswordBox))
                    continue;
                Console.Write(label + ": ");
                string line = Console.In.ReadLine();
                if (line == null)
                {
                    Console.WriteLine();
                    AbortButton?.PerformClick();
                    Visible = false;
                    return;
                }
                if (c is TextBox t)
                    t.Text = line;
                else
                    ((PasswordBox)c).Text = line;
            }
            DefaultButton?.PerformClick();
            Visible = false;
        }
    }

    public partial class Dialog<T> : Dialog
    {
        public T Result { get; set; }

        public T ShowModal()
        {
            RunModal();
            return Result;
        }

        public void Close(T result)
        {
            Result = result;
            Close();
        }
    }
}
