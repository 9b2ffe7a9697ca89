using System.Windows.Forms;

namespace SeltaDex
{
    /// <summary>
    /// A small borderless form telling the user that the model is being exported. StartForm shows
    /// it and closes it.
    /// </summary>
    public class WaitForm:Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label;

        public WaitForm()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label = new System.Windows.Forms.Label();
            this.label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label.Text = "Exporting the Tekla model to SeltaDex, please wait...";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 80);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.Controls.Add(this.label);
            this.Text = "WaitForm";
        }

        #endregion
    }
}
