/*
 * Shows a fixed-size About dialog with the About picture, the program name from
 * MDUtilities.twainAPName as title and label, and the running assembly's version; Enter or OK
 * closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// The About window: the program's name, its version and the About picture.
    /// </summary>
    public class AboutBox : Form
    {
        private PictureBox aboutpictureBox;
        private Label namelabel;
        private Label versionlabel;
        private Button okBtn;

        public AboutBox()
        {
            InitializeComponent();
            this.Text = MDUtilities.twainAPName;
            this.namelabel.Text = MDUtilities.twainAPName;
            this.versionlabel.Text = String.Format("Version {0}", Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void InitializeComponent()
        {
            this.aboutpictureBox = new System.Windows.Forms.PictureBox();
            this.namelabel = new System.Windows.Forms.Label();
            this.versionlabel = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // aboutpictureBox
            // 
            this.aboutpictureBox.Image = global::zeus.Properties.Resources.CubiAbout;
            this.aboutpictureBox.Location = new System.Drawing.Point(12, 12);
            this.aboutpictureBox.Name = "aboutpictureBox";
            this.aboutpictureBox.Size = new System.Drawing.Size(160, 160);
            this.aboutpictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // namelabel
            // 
            this.namelabel.Location = new System.Drawing.Point(184, 24);
            this.namelabel.Name = "namelabel";
            this.namelabel.Size = new System.Drawing.Size(240, 40);
            // 
            // versionlabel
            // 
            this.versionlabel.Location = new System.Drawing.Point(184, 72);
            this.versionlabel.Name = "versionlabel";
            this.versionlabel.Size = new System.Drawing.Size(240, 20);
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(349, 148);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 24);
            this.okBtn.Text = "OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.okBtn;
            this.ClientSize = new System.Drawing.Size(436, 184);
            this.Controls.Add(this.aboutpictureBox);
            this.Controls.Add(this.namelabel);
            this.Controls.Add(this.versionlabel);
            this.Controls.Add(this.okBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
