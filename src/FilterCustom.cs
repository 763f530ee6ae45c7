/*
 * Edits the Custom filter of one page in a borderless panel that works on that page's list item.
 * FilterCustom_Shown binds the item and the preview box, then copies the stored texts into the 25
 * weight boxes and the input, scale and offset boxes. _loading is set during that copy, so the
 * copy writes nothing back. Each spin box carries its subitem index in Tag. When the user changes
 * a box, its integer value is written to that subitem, and if the text differs the owner
 * reprocesses the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// Borderless settings panel for the Custom filter. Its values are kept as text in the bound
    /// list item: the 5x5 weights in subitems 21 to 45 (row by row), input in 46, scale in 47 and
    /// offset in 48.
    /// </summary>
    public class FilterCustom : System.Windows.Forms.Form
    {
        private MainForm _Owner;
        private ListViewItem _item = null;
        /// <summary>
        /// Preview box whose realimage_backup is the source image for every reprocess; it stays
        /// null until FilterCustom_Shown binds it.
        /// </summary>
        private DDPanBox.DDPanBox _imageViewPicBox = null;
        // Set while the controls are loaded from the item, so loading writes nothing back.
        private bool _loading = false;

        private TableLayoutPanel weighttableLayoutPanel;
        private NumericUpDown[] weightnumericUpDowns;
        private Label inputlabel;
        private NumericUpDown inputnumericUpDown;
        private Label scalelabel;
        private NumericUpDown scalenumericUpDown;
        private Label offsetlabel;
        private NumericUpDown offsetnumericUpDown;

        public FilterCustom(MainForm owner)
        {
            try
            {
                _Owner = owner;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Loads the item's stored settings into the controls. A non-numeric subitem or a value
        /// outside a control's range is reported in a message box.
        /// </summary>
        public void FilterCustom_Shown(ref ListViewItem item, ref DDPanBox.DDPanBox imageViewPicBox)
        {
            try
            {
                _item = item;
                _imageViewPicBox = imageViewPicBox;

                if (_item != null)
                {
                    _loading = true;
                    for (int i = 0; i < weightnumericUpDowns.Length; i++)
                    {
                        // Weight i is read from subitem IP_FILTER_CUSTOM_WEIGHT_00 + i, so i = 7
                        // is row 1, column 2. Convert.ToDecimal throws on non-numeric text, and
                        // the Value setter throws outside the box's range; either stops the
                        // loading at that box.
                        weightnumericUpDowns[i].Value = Convert.ToDecimal(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_00 + i].Text);
                    }
                    inputnumericUpDown.Value = Convert.ToDecimal(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_INPUT].Text);
                    scalenumericUpDown.Value = Convert.ToDecimal(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_SCALE].Text);
                    offsetnumericUpDown.Value = Convert.ToDecimal(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_OFFSET].Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Cleared outside the try, so a failed load still lets later user edits through to the
            // item.
            _loading = false;
        }

        /// <summary>
        /// Writes the changed value into its column and reprocesses the preview, unless the value
        /// is the one already stored.
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (_loading || _item == null)
            {
                return;
            }
            NumericUpDown changed = (NumericUpDown)sender;
            // NewNumericUpDown stored the IMAGEPROPERTY index as a boxed int, so it unboxes
            // straight to int.
            int column = (int)changed.Tag;
            // Cast to int, so the stored text is in the same integer form that FilterCustom_Shown
            // reads back.
            string value = ((int)changed.Value).ToString();
            if (_item.SubItems[column].Text != value)
            {
                _item.SubItems[column].Text = value;
                IPChanged();
            }
        }

        private void IPChanged()
        {
            try
            {
                // The owner processes realimage_backup with the item's current settings, and the
                // result replaces the preview image. If this throws, the error is shown as a
                // warning and the preview stays as it was.
                _Owner.UpdateimageViewPicBoxImage(_Owner.IPProcessing(_item, _imageViewPicBox.realimage_backup, false, false));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Every spin box is made here with its limits, its column tag and the shared change
        /// handler.
        /// </summary>
        private NumericUpDown NewNumericUpDown(IMAGEPROPERTY column, int minimum, int maximum, int width)
        {
            NumericUpDown numericUpDown = new NumericUpDown();
            numericUpDown.Minimum = minimum;
            numericUpDown.Maximum = maximum;
            numericUpDown.Width = width;
            numericUpDown.Tag = (int)column;
            // The handler is attached at creation, so the values set while loading also raise it;
            // _loading is what keeps them out of the item.
            numericUpDown.ValueChanged += new EventHandler(numericUpDown_ValueChanged);
            return numericUpDown;
        }

        /// <summary>
        /// Builds the controls in code. Weight i sits at column i % 5, row i / 5, so the grid order
        /// matches the subitem order. Weights and offset range from -255 to 255, input from 0 to
        /// 100, and scale from 1 to 9999, so scale is never zero.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // weighttableLayoutPanel: the 5x5 weights, row by row
            // 
            this.weighttableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.weighttableLayoutPanel.ColumnCount = 5;
            this.weighttableLayoutPanel.RowCount = 5;
            this.weighttableLayoutPanel.Location = new System.Drawing.Point(6, 6);
            this.weighttableLayoutPanel.Size = new System.Drawing.Size(300, 135);
            this.weighttableLayoutPanel.Name = "weighttableLayoutPanel";
            this.weightnumericUpDowns = new NumericUpDown[25];
            for (int i = 0; i < 25; i++)
            {
                this.weightnumericUpDowns[i] = NewNumericUpDown(IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_00 + i, -255, 255, 54);
                this.weightnumericUpDowns[i].Name = string.Format("weight{0}{1}numericUpDown", i / 5, i % 5);
                this.weighttableLayoutPanel.Controls.Add(this.weightnumericUpDowns[i], i % 5, i / 5);
            }
            // 
            // input, scale and offset
            // 
            this.inputlabel = new System.Windows.Forms.Label();
            this.inputlabel.Text = "Input";
            this.inputlabel.Location = new System.Drawing.Point(6, 150);
            this.inputlabel.Size = new System.Drawing.Size(44, 20);
            this.inputnumericUpDown = NewNumericUpDown(IMAGEPROPERTY.IP_FILTER_CUSTOM_INPUT, 0, 100, 50);
            this.inputnumericUpDown.Location = new System.Drawing.Point(50, 147);
            this.scalelabel = new System.Windows.Forms.Label();
            this.scalelabel.Text = "Scale";
            this.scalelabel.Location = new System.Drawing.Point(104, 150);
            this.scalelabel.Size = new System.Drawing.Size(40, 20);
            this.scalenumericUpDown = NewNumericUpDown(IMAGEPROPERTY.IP_FILTER_CUSTOM_SCALE, 1, 9999, 56);
            this.scalenumericUpDown.Location = new System.Drawing.Point(144, 147);
            this.offsetlabel = new System.Windows.Forms.Label();
            this.offsetlabel.Text = "Offset";
            this.offsetlabel.Location = new System.Drawing.Point(204, 150);
            this.offsetlabel.Size = new System.Drawing.Size(44, 20);
            this.offsetnumericUpDown = NewNumericUpDown(IMAGEPROPERTY.IP_FILTER_CUSTOM_OFFSET, -255, 255, 50);
            this.offsetnumericUpDown.Location = new System.Drawing.Point(248, 147);
            // 
            // FilterCustom
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClientSize = new System.Drawing.Size(310, 178);
            this.Controls.Add(this.weighttableLayoutPanel);
            this.Controls.Add(this.inputlabel);
            this.Controls.Add(this.inputnumericUpDown);
            this.Controls.Add(this.scalelabel);
            this.Controls.Add(this.scalenumericUpDown);
            this.Controls.Add(this.offsetlabel);
            this.Controls.Add(this.offsetnumericUpDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterCustom";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
