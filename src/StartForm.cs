using System;
using System.Drawing;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// The start-up window that MainForm shows while it sets itself up: the current step's text.
    /// </summary>
    public class StartForm : Form
    {
        private Label steplabel;

        public StartForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the text at once, so each step is seen while the constructor is still running.
        /// </summary>
        public void updatestring(string text)
        {
            steplabel.Text = text;
            steplabel.Refresh();
        }

        private void InitializeComponent()
        {
            this.steplabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // steplabel
            // 
            this.steplabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.steplabel.Name = "steplabel";
            this.steplabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // StartForm
            // 
            this.BackColor = System.Drawing.Color.SkyBlue;
            this.ClientSize = new System.Drawing.Size(400, 120);
            this.Controls.Add(this.steplabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StartForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "StartForm";
            this.ResumeLayout(false);
        }
    }
}
