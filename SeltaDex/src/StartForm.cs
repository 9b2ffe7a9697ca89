/*
 * Runs the whole export inside a window that never stays open. Loading the form shows a topmost
 * wait window and then runs the collection, spreadsheet and upload pass synchronously on the UI
 * thread. The Shown event then closes the form. The wait window closes on the next
 * Application.Idle event, which cannot fire until the Load handler has returned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NPOI.Util;
using Tekla.Structures;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Solid;

namespace SeltaDex
{
    public class StartForm:Form
    {
        private WaitForm _waitForm;
        protected void ShowWaitForm()
        {
            // A wait window that is still open is left alone, so a repeated call neither shows a
            // second window nor subscribes OnLoaded twice.
            if (_waitForm != null && !_waitForm.IsDisposed)
                return;

            _waitForm = new WaitForm();
            _waitForm.TopMost = true;
            _waitForm.StartPosition = FormStartPosition.CenterScreen;
            _waitForm.Show();
            // Refresh paints the window at once, because the caller goes on to block the UI thread
            // and no paint message would be handled until that work ends.
            _waitForm.Refresh();
            Thread.Sleep(1000);
            Application.Idle += OnLoaded;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // Idle fires repeatedly, so unsubscribing first makes this a one-shot close.
            Application.Idle -= OnLoaded;
            _waitForm.Close();
        }
        private System.ComponentModel.IContainer components = null;


        public StartForm()
        {
            InitializeComponent();
            // Load runs the export before the form is displayed. Shown then closes this main form,
            // which ends Application.Run in Program.Main.
            Load += StartForm_Load;
            Shown+=close_StartForm;
        }

        private void StartForm_Load(object sender, EventArgs e)
        {
            ShowWaitForm();
            start teklaStart = new start();
            teklaStart.run();
        }

        private void close_StartForm(object sender, EventArgs e)
        {
            this.Close();
        }
        public void test()
        {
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "StartForm";
        }



        #endregion
    }
}
