/*
 * Settings panel for a Gaussian blur filter, with three parameters: mask size (track position
 * 0–2), strength (1–10) and threshold (0–255). Strength and threshold each pair a track bar with a
 * numeric box. FilterGaussianBlur_Shown loads the values from sub-items of a list view item. After
 * that, key-up and mouse-up handlers call valuechanged, which writes the new value into the item
 * and syncs the paired control. Only when a value really changed do they call IPChanged, which has
 * the owner form reprocess the pan box's backup image with the item and show the result. Until
 * FilterGaussianBlur_Shown supplies an item, edits change nothing.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace zeus
{
	public class FilterGaussianBlur : System.Windows.Forms.Form
	{
		private MainForm _Owner;
		private ListViewItem _item;
		private DDPanBox.DDPanBox _imageViewPicBox;

		/// <summary>
		/// Maps a mask track bar position to its label text by list index, so position 2 shows "7x7
		/// ".
		/// </summary>
		List<KeyValuePair<string, int>> masksizeList;

		System.ComponentModel.IContainer components = null;
		private NumericUpDown thresholdnumericUpDown;
		private TrackBar thresholdtrackBar;
		private NumericUpDown strengthnumericUpDown;
		private TrackBar strengthtrackBar;
		private global::System.Windows.Forms.Label label4;
		private global::System.Windows.Forms.Label label2;
		private global::System.Windows.Forms.Label label1;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		private TableLayoutPanel tableLayoutPanel3;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel4;
		private TrackBar masksizetrackBar;
		private Label masksizelabel;

		public FilterGaussianBlur(MainForm owner)
		{
			try {
				_Owner = owner;

				InitializeComponent();

				masksizeList = new List<KeyValuePair<string, int>>();
				masksizeList.Add(new KeyValuePair<string, int>("3x3 ", 0));
				masksizeList.Add(new KeyValuePair<string, int>("5x5 ", 1));
				masksizeList.Add(new KeyValuePair<string, int>("7x7 ", 2));
			}
			catch (Exception ex) {
				MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		public void FilterGaussianBlur_Shown(ref ListViewItem item, ref DDPanBox.DDPanBox imageViewPicBox)
		{
			try {
				_item = item;
				_imageViewPicBox = imageViewPicBox;

				if (_item != null) {
					// The mask, strength and threshold values are set in that order. Bad sub-item
					// text or an out-of-range value throws, and the catch then leaves the
					// remaining controls at their old values. The mask label is indexed by the
					// track bar value, so it must be set after it.
					masksizetrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text);
					masksizelabel.Text = masksizeList[masksizetrackBar.Value].Key;

					strengthtrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text);
					strengthnumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text;

					thresholdtrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text);
					thresholdnumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text;
				}
			}
			catch (Exception ex) {
				MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void trackbar_MouseUp(object sender, MouseEventArgs e)
		{
			// Changes apply on release, so dragging a bar does not reprocess the image at every
			// step.
			if (valuechanged(sender)) {
				IPChanged();
			}
		}

		private void trackbar_KeyUp(object sender, KeyEventArgs e)
		{
			if (valuechanged(sender)) {
				IPChanged();
			}
		}

		private void numericUpDown_KeyUp(object sender, KeyEventArgs e)
		{
			if (valuechanged(sender)) {
				IPChanged();
			}
		}

		private void numericUpDown_MouseUp(Object sender, MouseEventArgs e)
		{
			if (valuechanged(sender)) {
				IPChanged();
			}
		}

		private void masksizecomboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (valuechanged(sender)) {
				IPChanged();
			}
		}

		/// <summary>
		/// Copies the sender's value into the item and its paired control. Returns true only when
		/// the stored value changed, so unchanged input, or no item, causes no reprocessing.
		/// </summary>
		private bool valuechanged(object sender)
		{
			// For strength and threshold, the track bar mirrors the stored sub-item. That is why
			// the numeric box branches compare against the bar rather than re-reading the item.
			bool changed = false;
			if (_item == null) {
				return changed;
			}

			if (sender == this.strengthtrackBar) {
				if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text) != this.strengthtrackBar.Value) {
					// This chained assignment puts the bar's value into both the numeric box text
					// and the sub-item.
					_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text = this.strengthnumericUpDown.Text = this.strengthtrackBar.Value.ToString();
					changed = true;
				}
			}
			else if (sender == this.strengthnumericUpDown) {
				// The decimal Value is cast to int, so any fraction is dropped.
				int value = (int)((NumericUpDown)sender).Value;

				if (value != this.strengthtrackBar.Value) {
					// An out-of-range entry is reverted to the bar's value in the box and is not
					// stored, so changed stays false.
					if (value > strengthnumericUpDown.Maximum || value < strengthnumericUpDown.Minimum) {
						strengthnumericUpDown.Text = strengthtrackBar.Value.ToString();
					}
					else {
						_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text = value.ToString();
						strengthtrackBar.Value = value;
						changed = true;
					}
				}
			}
			else if (sender == this.thresholdtrackBar) {
				if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text) != this.thresholdtrackBar.Value) {
					_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text = this.thresholdnumericUpDown.Text = this.thresholdtrackBar.Value.ToString();
					changed = true;
				}
			}
			else if (sender == this.thresholdnumericUpDown) {
				int value = (int)((NumericUpDown)sender).Value;

				if (value != this.thresholdtrackBar.Value) {
					if (value > thresholdnumericUpDown.Maximum || value < thresholdnumericUpDown.Minimum) {
						thresholdnumericUpDown.Text = thresholdtrackBar.Value.ToString();
					}
					else {
						_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text = value.ToString();
						thresholdtrackBar.Value = value;
						changed = true;
					}
				}
			}
			else if (sender == this.masksizetrackBar) {
				if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text) != this.masksizetrackBar.Value) {
					_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text = this.masksizetrackBar.Value.ToString();
					// A mask change also refreshes the size label from masksizeList, using the
					// same index as the stored value.
					this.masksizelabel.Text = masksizeList[this.masksizetrackBar.Value].Key;
					changed = true;
				}
			}
			return changed;
		}

		private void IPChanged()
		{
			try {
				if (_item != null) {
					// Passes the item's current settings and the pan box's realimage_backup to
					// IPProcessing, then displays the returned image. Failures become a warning
					// box instead of propagating.
					_Owner.UpdateimageViewPicBoxImage(_Owner.IPProcessing(_item, _imageViewPicBox.realimage_backup, false, false));
				}
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout: ApplyResources supplies the resource-driven placement and text. The
		/// explicit Minimum and Maximum settings here fix the ranges that valuechanged and
		/// FilterGaussianBlur_Shown rely on.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterGaussianBlur));
			this.thresholdnumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.thresholdtrackBar = new System.Windows.Forms.TrackBar();
			this.strengthnumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.strengthtrackBar = new System.Windows.Forms.TrackBar();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.masksizetrackBar = new System.Windows.Forms.TrackBar();
			this.masksizelabel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.thresholdnumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.thresholdtrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strengthnumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strengthtrackBar)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.masksizetrackBar)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// thresholdnumericUpDown
			// 
			resources.ApplyResources(this.thresholdnumericUpDown, "thresholdnumericUpDown");
			this.thresholdnumericUpDown.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.thresholdnumericUpDown.Name = "thresholdnumericUpDown";
			this.thresholdnumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyUp);
			this.thresholdnumericUpDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown_MouseUp);
			// 
			// thresholdtrackBar
			// 
			resources.ApplyResources(this.thresholdtrackBar, "thresholdtrackBar");
			this.thresholdtrackBar.Maximum = 255;
			this.thresholdtrackBar.Name = "thresholdtrackBar";
			this.thresholdtrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.thresholdtrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
			this.thresholdtrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
			// 
			// strengthnumericUpDown
			// 
			resources.ApplyResources(this.strengthnumericUpDown, "strengthnumericUpDown");
			this.strengthnumericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.strengthnumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.strengthnumericUpDown.Name = "strengthnumericUpDown";
			this.strengthnumericUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.strengthnumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyUp);
			this.strengthnumericUpDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown_MouseUp);
			// 
			// strengthtrackBar
			// 
			resources.ApplyResources(this.strengthtrackBar, "strengthtrackBar");
			this.strengthtrackBar.Minimum = 1;
			this.strengthtrackBar.Name = "strengthtrackBar";
			this.strengthtrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.strengthtrackBar.Value = 2;
			this.strengthtrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
			this.strengthtrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 1, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.strengthtrackBar, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.strengthnumericUpDown, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.thresholdtrackBar, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.thresholdnumericUpDown, 1, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this.masksizetrackBar, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.masksizelabel, 1, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// masksizetrackBar
			// 
			resources.ApplyResources(this.masksizetrackBar, "masksizetrackBar");
			this.masksizetrackBar.LargeChange = 1;
			this.masksizetrackBar.Maximum = 2;
			this.masksizetrackBar.Name = "masksizetrackBar";
			this.masksizetrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.masksizetrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
			this.masksizetrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
			// 
			// masksizelabel
			// 
			resources.ApplyResources(this.masksizelabel, "masksizelabel");
			this.masksizelabel.BackColor = System.Drawing.SystemColors.Window;
			this.masksizelabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.masksizelabel.Name = "masksizelabel";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tableLayoutPanel1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// FilterGaussianBlur
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterGaussianBlur";
			((System.ComponentModel.ISupportInitialize)(this.thresholdnumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.thresholdtrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strengthnumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strengthtrackBar)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.masksizetrackBar)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
