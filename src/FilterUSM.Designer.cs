namespace zeus
{
    partial class FilterUSM
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterUSM));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.strengthtrackBar = new System.Windows.Forms.TrackBar();
            this.strengthnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.thresholdnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.thresholdtrackBar = new System.Windows.Forms.TrackBar();
            this.darknumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.darktrackBar = new System.Windows.Forms.TrackBar();
            this.lightnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lighttrackBar = new System.Windows.Forms.TrackBar();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.masksizetrackBar = new System.Windows.Forms.TrackBar();
            this.masksizelabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.strengthtrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.strengthnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdtrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.darknumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.darktrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lighttrackBar)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.masksizetrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // strengthtrackBar
            // 
            resources.ApplyResources(this.strengthtrackBar, "strengthtrackBar");
            this.strengthtrackBar.Maximum = 800;
            this.strengthtrackBar.Name = "strengthtrackBar";
            this.strengthtrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.strengthtrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
            this.strengthtrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
            // 
            // strengthnumericUpDown
            // 
            resources.ApplyResources(this.strengthnumericUpDown, "strengthnumericUpDown");
            this.strengthnumericUpDown.Maximum = new decimal(new int[] {
            800,
            0,
            0,
            0});
            this.strengthnumericUpDown.Name = "strengthnumericUpDown";
            this.strengthnumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyUp);
            this.strengthnumericUpDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown_MouseUp);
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
            // darknumericUpDown
            // 
            resources.ApplyResources(this.darknumericUpDown, "darknumericUpDown");
            this.darknumericUpDown.Name = "darknumericUpDown";
            this.darknumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyUp);
            this.darknumericUpDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown_MouseUp);
            // 
            // darktrackBar
            // 
            resources.ApplyResources(this.darktrackBar, "darktrackBar");
            this.darktrackBar.Maximum = 100;
            this.darktrackBar.Name = "darktrackBar";
            this.darktrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.darktrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
            this.darktrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
            // 
            // lightnumericUpDown
            // 
            resources.ApplyResources(this.lightnumericUpDown, "lightnumericUpDown");
            this.lightnumericUpDown.Name = "lightnumericUpDown";
            this.lightnumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyUp);
            this.lightnumericUpDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown_MouseUp);
            // 
            // lighttrackBar
            // 
            resources.ApplyResources(this.lighttrackBar, "lighttrackBar");
            this.lighttrackBar.Maximum = 100;
            this.lighttrackBar.Name = "lighttrackBar";
            this.lighttrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.lighttrackBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trackbar_KeyUp);
            this.lighttrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel5, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel6, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.lighttrackBar, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.label8, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.lightnumericUpDown, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.darktrackBar, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.darknumericUpDown, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.label7, 2, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.strengthtrackBar, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.strengthnumericUpDown, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label6, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.thresholdtrackBar, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.thresholdnumericUpDown, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.masksizetrackBar, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.masksizelabel, 1, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // masksizetrackBar
            // 
            resources.ApplyResources(this.masksizetrackBar, "masksizetrackBar");
            this.masksizetrackBar.LargeChange = 1;
            this.masksizetrackBar.Maximum = 5;
            this.masksizetrackBar.Name = "masksizetrackBar";
            this.masksizetrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.masksizetrackBar.Value = 5;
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
            // FilterUSM
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterUSM";
            ((System.ComponentModel.ISupportInitialize)(this.strengthtrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.strengthnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.thresholdtrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.darknumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.darktrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lighttrackBar)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.masksizetrackBar)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TrackBar strengthtrackBar;
        private System.Windows.Forms.NumericUpDown strengthnumericUpDown;
        private System.Windows.Forms.NumericUpDown thresholdnumericUpDown;
        private System.Windows.Forms.TrackBar thresholdtrackBar;
        private System.Windows.Forms.NumericUpDown darknumericUpDown;
        private System.Windows.Forms.TrackBar darktrackBar;
        private System.Windows.Forms.NumericUpDown lightnumericUpDown;
        private System.Windows.Forms.TrackBar lighttrackBar;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.TrackBar masksizetrackBar;
        private System.Windows.Forms.Label masksizelabel;
    }
}
