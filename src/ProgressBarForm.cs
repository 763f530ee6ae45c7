using System;
using System.Windows.Forms;

namespace zeus
{
    public partial class ProgressBarForm : Form
    {
        public ProgressBarForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only values from Minimum to Maximum are applied; anything outside is ignored.
        /// </summary>
        public void Setprogressvalue(int value)
        {
            if (value <= progressBar1.Maximum && value >= progressBar1.Minimum)
            {
                progressBar1.Value = value;
            }
        }

        public void Setscancount(int current , int total)
        {
            this.scancountlabel.Text =  String.Format("{0} / {1}",current,total);
        }
    }
}
