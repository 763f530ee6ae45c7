using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NTwain;
using NTwain.Data;

namespace zeus
{
    partial class MainForm
    {

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.scanSetupBtn = new System.Windows.Forms.Button();
            this.scanBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.exportBtn = new System.Windows.Forms.Button();
            this.exportSettingsBtn = new System.Windows.Forms.Button();
            this.thumbnailView = new System.Windows.Forms.ListView();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.resetBtn = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ipTabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.flowLayoutPanel_forgeneraltabpage = new System.Windows.Forms.FlowLayoutPanel();
            this.brightnesspanel = new System.Windows.Forms.Panel();
            this.brightnesstableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.brightnesstitlelabel = new System.Windows.Forms.Label();
            this.brightnesstableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.brightnessTrackBar = new System.Windows.Forms.TrackBar();
            this.brightnessNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.contrastpanel = new System.Windows.Forms.Panel();
            this.contrasttableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.contrasttableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.contrastNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.contrastTrackBar = new System.Windows.Forms.TrackBar();
            this.contrasttitlelabel = new System.Windows.Forms.Label();
            this.texturesmoothingpanel = new System.Windows.Forms.Panel();
            this.texturesmoothingtableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.smoothingPreserveDetailCheckBox = new System.Windows.Forms.CheckBox();
            this.smoothingStrengthtitlelabel = new System.Windows.Forms.Label();
            this.texturesmoothingtableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.smoothingStrengthnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.smoothingStrengthTrackBar = new System.Windows.Forms.TrackBar();
            this.filterpanel = new System.Windows.Forms.Panel();
            this.filtertableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.filtertitlelabel = new System.Windows.Forms.Label();
            this.filterComboBox = new System.Windows.Forms.ComboBox();
            this.filterpanel_custom = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_custom = new System.Windows.Forms.TableLayoutPanel();
            this.filterpanel_sharpen = new System.Windows.Forms.Panel();
            this.filterpanel_gaussian = new System.Windows.Forms.Panel();
            this.filterpanel_detailenhancement = new System.Windows.Forms.Panel();
            this.filtertableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.filtertableLayoutPanel3 = new System.Windows.Forms.Panel();
            this.filterDetailEnhIntensityTrackBar = new System.Windows.Forms.TrackBar();
            this.filterLuminosityIntensityTrackBar = new System.Windows.Forms.TrackBar();
            this.filtertableLayoutPane4 = new System.Windows.Forms.Panel();
            this.filterDetailEnhNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.filterLuminosityNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.rotatepanel = new System.Windows.Forms.Panel();
            this.rotatetableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.rotatetableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.rightRotateBtn = new System.Windows.Forms.Button();
            this.leftRotateBtn = new System.Windows.Forms.Button();
            this.rotatetitlelabel = new System.Windows.Forms.Label();
            this.scannerTabPage = new System.Windows.Forms.TabPage();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.rightLampRadioBtn = new System.Windows.Forms.RadioButton();
            this.allLampRadioBtn = new System.Windows.Forms.RadioButton();
            this.leftLampRadioBtn = new System.Windows.Forms.RadioButton();
            this.lampsettingLabel = new System.Windows.Forms.Label();
            this.naviPicBox = new System.Windows.Forms.PictureBox();
            this.navipicLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.actualimageBtn = new System.Windows.Forms.Button();
            this.scalelabel = new System.Windows.Forms.Label();
            this.zoomoutBtn = new System.Windows.Forms.Button();
            this.zoominBtn = new System.Windows.Forms.Button();
            this.fitimageBtn = new System.Windows.Forms.Button();
            this.scaletrackBar = new System.Windows.Forms.TrackBar();
            this.imageViewPicBox = new DDPanBox.DDPanBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.ipTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.flowLayoutPanel_forgeneraltabpage.SuspendLayout();
            this.brightnesspanel.SuspendLayout();
            this.brightnesstableLayoutPanel1.SuspendLayout();
            this.brightnesstableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNumberUpDown)).BeginInit();
            this.contrastpanel.SuspendLayout();
            this.contrasttableLayoutPanel1.SuspendLayout();
            this.contrasttableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contrastNumberUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).BeginInit();
            this.texturesmoothingpanel.SuspendLayout();
            this.texturesmoothingtableLayoutPanel1.SuspendLayout();
            this.texturesmoothingtableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smoothingStrengthnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothingStrengthTrackBar)).BeginInit();
            this.filterpanel.SuspendLayout();
            this.filtertableLayoutPanel.SuspendLayout();
            this.filterpanel_custom.SuspendLayout();
            this.filterpanel_detailenhancement.SuspendLayout();
            this.filtertableLayoutPanel2.SuspendLayout();
            this.filtertableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterDetailEnhIntensityTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterLuminosityIntensityTrackBar)).BeginInit();
            this.filtertableLayoutPane4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterDetailEnhNumberUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterLuminosityNumberUpDown)).BeginInit();
            this.rotatepanel.SuspendLayout();
            this.rotatetableLayoutPanel1.SuspendLayout();
            this.rotatetableLayoutPanel2.SuspendLayout();
            this.scannerTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviPicBox)).BeginInit();
            this.navipicLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scaletrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Resize += new System.EventHandler(this.splitContainer1_Panel2_Resize);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.thumbnailView, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.scanSetupBtn, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.scanBtn, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // scanSetupBtn
            // 
            resources.ApplyResources(this.scanSetupBtn, "scanSetupBtn");
            this.scanSetupBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.scanSetupBtn.Image = global::zeus.Properties.Resources.settings;
            this.scanSetupBtn.Name = "scanSetupBtn";
            this.scanSetupBtn.UseVisualStyleBackColor = false;
            this.scanSetupBtn.Click += new System.EventHandler(this.scanSetupButton_Click);
            // 
            // scanBtn
            // 
            this.scanBtn.BackColor = System.Drawing.Color.SkyBlue;
            resources.ApplyResources(this.scanBtn, "scanBtn");
            this.scanBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.scanBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DeepSkyBlue;
            this.scanBtn.Name = "scanBtn";
            this.scanBtn.UseVisualStyleBackColor = false;
            this.scanBtn.Click += new System.EventHandler(this.scanButton_Click);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.exportBtn, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.exportSettingsBtn, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // exportBtn
            // 
            this.exportBtn.BackColor = System.Drawing.Color.SkyBlue;
            resources.ApplyResources(this.exportBtn, "exportBtn");
            this.exportBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.exportBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DeepSkyBlue;
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.UseVisualStyleBackColor = false;
            this.exportBtn.Click += new System.EventHandler(this.exportBtn_Click);
            // 
            // exportSettingsBtn
            // 
            resources.ApplyResources(this.exportSettingsBtn, "exportSettingsBtn");
            this.exportSettingsBtn.Image = global::zeus.Properties.Resources.settings;
            this.exportSettingsBtn.Name = "exportSettingsBtn";
            this.exportSettingsBtn.UseVisualStyleBackColor = false;
            this.exportSettingsBtn.Click += new System.EventHandler(this.exportSettingButton_Click);
            // 
            // thumbnailView
            // 
            resources.ApplyResources(this.thumbnailView, "thumbnailView");
            this.thumbnailView.BackColor = System.Drawing.SystemColors.Control;
            this.thumbnailView.GridLines = true;
            this.thumbnailView.HideSelection = false;
            this.thumbnailView.LabelEdit = true;
            this.thumbnailView.Name = "thumbnailView";
            this.thumbnailView.ShowItemToolTips = true;
            this.thumbnailView.TileSize = new System.Drawing.Size(128, 128);
            this.thumbnailView.UseCompatibleStateImageBehavior = false;
            this.thumbnailView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.thumbnailView_ColumnClick);
            this.thumbnailView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.thumbnailView_ItemSelectionChanged);
            this.thumbnailView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.thumbnailView_KeyDown);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.imageViewPicBox);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel4);
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.resetBtn, 0, 3);
            this.tableLayoutPanel4.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.naviPicBox, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.navipicLayoutPanel2, 0, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // resetBtn
            // 
            this.resetBtn.BackColor = System.Drawing.Color.Maroon;
            resources.ApplyResources(this.resetBtn, "resetBtn");
            this.resetBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.resetBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Tomato;
            this.resetBtn.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.resetBtn.Name = "resetBtn";
            this.resetBtn.UseVisualStyleBackColor = false;
            this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ipTabControl);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ipTabControl
            // 
            this.ipTabControl.Controls.Add(this.generalTabPage);
            this.ipTabControl.Controls.Add(this.scannerTabPage);
            resources.ApplyResources(this.ipTabControl, "ipTabControl");
            this.ipTabControl.Multiline = true;
            this.ipTabControl.Name = "ipTabControl";
            this.ipTabControl.SelectedIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.flowLayoutPanel_forgeneraltabpage);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            // 
            // flowLayoutPanel_forgeneraltabpage
            // 
            resources.ApplyResources(this.flowLayoutPanel_forgeneraltabpage, "flowLayoutPanel_forgeneraltabpage");
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.brightnesspanel);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.contrastpanel);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.texturesmoothingpanel);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.filterpanel);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.filterpanel_custom);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.filterpanel_sharpen);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.filterpanel_gaussian);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.filterpanel_detailenhancement);
            this.flowLayoutPanel_forgeneraltabpage.Controls.Add(this.rotatepanel);
            this.flowLayoutPanel_forgeneraltabpage.Name = "flowLayoutPanel_forgeneraltabpage";
            this.flowLayoutPanel_forgeneraltabpage.SizeChanged += new System.EventHandler(this.flowLayoutPanel_forgeneraltabpage_SizeChanged);
            // 
            // brightnesspanel
            // 
            this.brightnesspanel.Controls.Add(this.brightnesstableLayoutPanel1);
            resources.ApplyResources(this.brightnesspanel, "brightnesspanel");
            this.brightnesspanel.Name = "brightnesspanel";
            // 
            // brightnesstableLayoutPanel1
            // 
            resources.ApplyResources(this.brightnesstableLayoutPanel1, "brightnesstableLayoutPanel1");
            this.brightnesstableLayoutPanel1.Controls.Add(this.brightnesstitlelabel, 0, 0);
            this.brightnesstableLayoutPanel1.Controls.Add(this.brightnesstableLayoutPanel2, 0, 1);
            this.brightnesstableLayoutPanel1.Name = "brightnesstableLayoutPanel1";
            // 
            // brightnesstitlelabel
            // 
            this.brightnesstitlelabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.brightnesstitlelabel, "brightnesstitlelabel");
            this.brightnesstitlelabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.brightnesstitlelabel.Name = "brightnesstitlelabel";
            // 
            // brightnesstableLayoutPanel2
            // 
            resources.ApplyResources(this.brightnesstableLayoutPanel2, "brightnesstableLayoutPanel2");
            this.brightnesstableLayoutPanel2.Controls.Add(this.brightnessTrackBar, 0, 0);
            this.brightnesstableLayoutPanel2.Controls.Add(this.brightnessNumberUpDown, 1, 0);
            this.brightnesstableLayoutPanel2.Name = "brightnesstableLayoutPanel2";
            // 
            // brightnessTrackBar
            // 
            resources.ApplyResources(this.brightnessTrackBar, "brightnessTrackBar");
            this.brightnessTrackBar.LargeChange = 20;
            this.brightnessTrackBar.Maximum = 100;
            this.brightnessTrackBar.Minimum = -100;
            this.brightnessTrackBar.Name = "brightnessTrackBar";
            this.brightnessTrackBar.TickFrequency = 20;
            this.brightnessTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.brightnessTrackBar.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // brightnessNumberUpDown
            // 
            resources.ApplyResources(this.brightnessNumberUpDown, "brightnessNumberUpDown");
            this.brightnessNumberUpDown.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.brightnessNumberUpDown.Name = "brightnessNumberUpDown";
            this.brightnessNumberUpDown.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // contrastpanel
            // 
            this.contrastpanel.Controls.Add(this.contrasttableLayoutPanel1);
            resources.ApplyResources(this.contrastpanel, "contrastpanel");
            this.contrastpanel.Name = "contrastpanel";
            // 
            // contrasttableLayoutPanel1
            // 
            resources.ApplyResources(this.contrasttableLayoutPanel1, "contrasttableLayoutPanel1");
            this.contrasttableLayoutPanel1.Controls.Add(this.contrasttableLayoutPanel2, 0, 1);
            this.contrasttableLayoutPanel1.Controls.Add(this.contrasttitlelabel, 0, 0);
            this.contrasttableLayoutPanel1.Name = "contrasttableLayoutPanel1";
            // 
            // contrasttableLayoutPanel2
            // 
            resources.ApplyResources(this.contrasttableLayoutPanel2, "contrasttableLayoutPanel2");
            this.contrasttableLayoutPanel2.Controls.Add(this.contrastNumberUpDown, 1, 0);
            this.contrasttableLayoutPanel2.Controls.Add(this.contrastTrackBar, 0, 0);
            this.contrasttableLayoutPanel2.Name = "contrasttableLayoutPanel2";
            // 
            // contrastNumberUpDown
            // 
            resources.ApplyResources(this.contrastNumberUpDown, "contrastNumberUpDown");
            this.contrastNumberUpDown.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.contrastNumberUpDown.Name = "contrastNumberUpDown";
            this.contrastNumberUpDown.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // contrastTrackBar
            // 
            resources.ApplyResources(this.contrastTrackBar, "contrastTrackBar");
            this.contrastTrackBar.LargeChange = 20;
            this.contrastTrackBar.Maximum = 100;
            this.contrastTrackBar.Minimum = -100;
            this.contrastTrackBar.Name = "contrastTrackBar";
            this.contrastTrackBar.TickFrequency = 20;
            this.contrastTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.contrastTrackBar.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // contrasttitlelabel
            // 
            this.contrasttitlelabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.contrasttitlelabel, "contrasttitlelabel");
            this.contrasttitlelabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.contrasttitlelabel.Name = "contrasttitlelabel";
            // 
            // texturesmoothingpanel
            // 
            this.texturesmoothingpanel.Controls.Add(this.texturesmoothingtableLayoutPanel1);
            resources.ApplyResources(this.texturesmoothingpanel, "texturesmoothingpanel");
            this.texturesmoothingpanel.Name = "texturesmoothingpanel";
            // 
            // texturesmoothingtableLayoutPanel1
            // 
            resources.ApplyResources(this.texturesmoothingtableLayoutPanel1, "texturesmoothingtableLayoutPanel1");
            this.texturesmoothingtableLayoutPanel1.Controls.Add(this.smoothingPreserveDetailCheckBox, 0, 2);
            this.texturesmoothingtableLayoutPanel1.Controls.Add(this.smoothingStrengthtitlelabel, 0, 0);
            this.texturesmoothingtableLayoutPanel1.Controls.Add(this.texturesmoothingtableLayoutPanel2, 0, 1);
            this.texturesmoothingtableLayoutPanel1.Name = "texturesmoothingtableLayoutPanel1";
            // 
            // smoothingPreserveDetailCheckBox
            // 
            resources.ApplyResources(this.smoothingPreserveDetailCheckBox, "smoothingPreserveDetailCheckBox");
            this.smoothingPreserveDetailCheckBox.Name = "smoothingPreserveDetailCheckBox";
            this.smoothingPreserveDetailCheckBox.UseVisualStyleBackColor = true;
            this.smoothingPreserveDetailCheckBox.CheckStateChanged += new System.EventHandler(this.IPChanged);
            // 
            // smoothingStrengthtitlelabel
            // 
            this.smoothingStrengthtitlelabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.smoothingStrengthtitlelabel, "smoothingStrengthtitlelabel");
            this.smoothingStrengthtitlelabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.smoothingStrengthtitlelabel.Name = "smoothingStrengthtitlelabel";
            // 
            // texturesmoothingtableLayoutPanel2
            // 
            resources.ApplyResources(this.texturesmoothingtableLayoutPanel2, "texturesmoothingtableLayoutPanel2");
            this.texturesmoothingtableLayoutPanel2.Controls.Add(this.smoothingStrengthnumericUpDown, 1, 0);
            this.texturesmoothingtableLayoutPanel2.Controls.Add(this.smoothingStrengthTrackBar, 0, 0);
            this.texturesmoothingtableLayoutPanel2.Name = "texturesmoothingtableLayoutPanel2";
            // 
            // smoothingStrengthnumericUpDown
            // 
            resources.ApplyResources(this.smoothingStrengthnumericUpDown, "smoothingStrengthnumericUpDown");
            this.smoothingStrengthnumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.smoothingStrengthnumericUpDown.Name = "smoothingStrengthnumericUpDown";
            this.smoothingStrengthnumericUpDown.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // smoothingStrengthTrackBar
            // 
            resources.ApplyResources(this.smoothingStrengthTrackBar, "smoothingStrengthTrackBar");
            this.smoothingStrengthTrackBar.LargeChange = 1;
            this.smoothingStrengthTrackBar.Maximum = 5;
            this.smoothingStrengthTrackBar.Name = "smoothingStrengthTrackBar";
            this.smoothingStrengthTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.smoothingStrengthTrackBar.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // filterpanel
            // 
            this.filterpanel.BackColor = System.Drawing.SystemColors.Control;
            this.filterpanel.Controls.Add(this.filtertableLayoutPanel);
            resources.ApplyResources(this.filterpanel, "filterpanel");
            this.filterpanel.Name = "filterpanel";
            // 
            // filtertableLayoutPanel
            // 
            this.filtertableLayoutPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.filtertableLayoutPanel, "filtertableLayoutPanel");
            this.filtertableLayoutPanel.Controls.Add(this.filtertitlelabel, 0, 0);
            this.filtertableLayoutPanel.Controls.Add(this.filterComboBox, 0, 1);
            this.filtertableLayoutPanel.Name = "filtertableLayoutPanel";
            // 
            // filtertitlelabel
            // 
            this.filtertitlelabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.filtertitlelabel, "filtertitlelabel");
            this.filtertitlelabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.filtertitlelabel.Name = "filtertitlelabel";
            // 
            // filterComboBox
            // 
            resources.ApplyResources(this.filterComboBox, "filterComboBox");
            this.filterComboBox.DropDownHeight = 200;
            this.filterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filterComboBox.FormattingEnabled = true;
            this.filterComboBox.Name = "filterComboBox";
            this.filterComboBox.SelectedIndexChanged += new System.EventHandler(this.IPChanged);
            // 
            // filterpanel_custom
            // 
            this.filterpanel_custom.BackColor = System.Drawing.SystemColors.ControlLight;
            this.filterpanel_custom.Controls.Add(this.tableLayoutPanel_custom);
            resources.ApplyResources(this.filterpanel_custom, "filterpanel_custom");
            this.filterpanel_custom.Name = "filterpanel_custom";
            // 
            // tableLayoutPanel_custom
            // 
            resources.ApplyResources(this.tableLayoutPanel_custom, "tableLayoutPanel_custom");
            this.tableLayoutPanel_custom.Name = "tableLayoutPanel_custom";
            // 
            // filterpanel_sharpen
            // 
            this.filterpanel_sharpen.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.filterpanel_sharpen, "filterpanel_sharpen");
            this.filterpanel_sharpen.Name = "filterpanel_sharpen";
            // 
            // filterpanel_gaussian
            // 
            this.filterpanel_gaussian.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.filterpanel_gaussian, "filterpanel_gaussian");
            this.filterpanel_gaussian.Name = "filterpanel_gaussian";
            // 
            // filterpanel_detailenhancement
            // 
            this.filterpanel_detailenhancement.BackColor = System.Drawing.SystemColors.ControlLight;
            this.filterpanel_detailenhancement.Controls.Add(this.filtertableLayoutPanel2);
            resources.ApplyResources(this.filterpanel_detailenhancement, "filterpanel_detailenhancement");
            this.filterpanel_detailenhancement.Name = "filterpanel_detailenhancement";
            // 
            // filtertableLayoutPanel2
            // 
            resources.ApplyResources(this.filtertableLayoutPanel2, "filtertableLayoutPanel2");
            this.filtertableLayoutPanel2.Controls.Add(this.filtertableLayoutPanel3, 0, 0);
            this.filtertableLayoutPanel2.Controls.Add(this.filtertableLayoutPane4, 1, 0);
            this.filtertableLayoutPanel2.Name = "filtertableLayoutPanel2";
            // 
            // filtertableLayoutPanel3
            // 
            this.filtertableLayoutPanel3.Controls.Add(this.filterDetailEnhIntensityTrackBar);
            this.filtertableLayoutPanel3.Controls.Add(this.filterLuminosityIntensityTrackBar);
            resources.ApplyResources(this.filtertableLayoutPanel3, "filtertableLayoutPanel3");
            this.filtertableLayoutPanel3.Name = "filtertableLayoutPanel3";
            // 
            // filterDetailEnhIntensityTrackBar
            // 
            resources.ApplyResources(this.filterDetailEnhIntensityTrackBar, "filterDetailEnhIntensityTrackBar");
            this.filterDetailEnhIntensityTrackBar.BackColor = System.Drawing.SystemColors.ControlLight;
            this.filterDetailEnhIntensityTrackBar.LargeChange = 1;
            this.filterDetailEnhIntensityTrackBar.Maximum = 12;
            this.filterDetailEnhIntensityTrackBar.Minimum = 1;
            this.filterDetailEnhIntensityTrackBar.Name = "filterDetailEnhIntensityTrackBar";
            this.filterDetailEnhIntensityTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.filterDetailEnhIntensityTrackBar.Value = 1;
            this.filterDetailEnhIntensityTrackBar.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // filterLuminosityIntensityTrackBar
            // 
            resources.ApplyResources(this.filterLuminosityIntensityTrackBar, "filterLuminosityIntensityTrackBar");
            this.filterLuminosityIntensityTrackBar.LargeChange = 1;
            this.filterLuminosityIntensityTrackBar.Maximum = 3;
            this.filterLuminosityIntensityTrackBar.Minimum = 1;
            this.filterLuminosityIntensityTrackBar.Name = "filterLuminosityIntensityTrackBar";
            this.filterLuminosityIntensityTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.filterLuminosityIntensityTrackBar.Value = 1;
            this.filterLuminosityIntensityTrackBar.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // filtertableLayoutPane4
            // 
            this.filtertableLayoutPane4.Controls.Add(this.filterDetailEnhNumberUpDown);
            this.filtertableLayoutPane4.Controls.Add(this.filterLuminosityNumberUpDown);
            resources.ApplyResources(this.filtertableLayoutPane4, "filtertableLayoutPane4");
            this.filtertableLayoutPane4.Name = "filtertableLayoutPane4";
            // 
            // filterDetailEnhNumberUpDown
            // 
            resources.ApplyResources(this.filterDetailEnhNumberUpDown, "filterDetailEnhNumberUpDown");
            this.filterDetailEnhNumberUpDown.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.filterDetailEnhNumberUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.filterDetailEnhNumberUpDown.Name = "filterDetailEnhNumberUpDown";
            this.filterDetailEnhNumberUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.filterDetailEnhNumberUpDown.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // filterLuminosityNumberUpDown
            // 
            resources.ApplyResources(this.filterLuminosityNumberUpDown, "filterLuminosityNumberUpDown");
            this.filterLuminosityNumberUpDown.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.filterLuminosityNumberUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.filterLuminosityNumberUpDown.Name = "filterLuminosityNumberUpDown";
            this.filterLuminosityNumberUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.filterLuminosityNumberUpDown.ValueChanged += new System.EventHandler(this.IPChanged);
            // 
            // rotatepanel
            // 
            this.rotatepanel.Controls.Add(this.rotatetableLayoutPanel1);
            resources.ApplyResources(this.rotatepanel, "rotatepanel");
            this.rotatepanel.Name = "rotatepanel";
            // 
            // rotatetableLayoutPanel1
            // 
            resources.ApplyResources(this.rotatetableLayoutPanel1, "rotatetableLayoutPanel1");
            this.rotatetableLayoutPanel1.Controls.Add(this.rotatetableLayoutPanel2, 0, 1);
            this.rotatetableLayoutPanel1.Controls.Add(this.rotatetitlelabel, 0, 0);
            this.rotatetableLayoutPanel1.Name = "rotatetableLayoutPanel1";
            // 
            // rotatetableLayoutPanel2
            // 
            resources.ApplyResources(this.rotatetableLayoutPanel2, "rotatetableLayoutPanel2");
            this.rotatetableLayoutPanel2.Controls.Add(this.rightRotateBtn, 3, 0);
            this.rotatetableLayoutPanel2.Controls.Add(this.leftRotateBtn, 0, 0);
            this.rotatetableLayoutPanel2.Name = "rotatetableLayoutPanel2";
            // 
            // rightRotateBtn
            // 
            resources.ApplyResources(this.rightRotateBtn, "rightRotateBtn");
            this.rightRotateBtn.FlatAppearance.BorderSize = 0;
            this.rightRotateBtn.Image = global::zeus.Properties.Resources.rotate_right;
            this.rightRotateBtn.Name = "rightRotateBtn";
            this.rightRotateBtn.UseVisualStyleBackColor = true;
            this.rightRotateBtn.Click += new System.EventHandler(this.rotate_Clicked);
            // 
            // leftRotateBtn
            // 
            resources.ApplyResources(this.leftRotateBtn, "leftRotateBtn");
            this.leftRotateBtn.FlatAppearance.BorderSize = 0;
            this.leftRotateBtn.Image = global::zeus.Properties.Resources.rotate_left;
            this.leftRotateBtn.Name = "leftRotateBtn";
            this.leftRotateBtn.UseVisualStyleBackColor = true;
            this.leftRotateBtn.Click += new System.EventHandler(this.rotate_Clicked);
            // 
            // rotatetitlelabel
            // 
            this.rotatetitlelabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.rotatetitlelabel, "rotatetitlelabel");
            this.rotatetitlelabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.rotatetitlelabel.Name = "rotatetitlelabel";
            // 
            // scannerTabPage
            // 
            this.scannerTabPage.BackColor = System.Drawing.Color.Gainsboro;
            this.scannerTabPage.Controls.Add(this.pictureBox3);
            this.scannerTabPage.Controls.Add(this.pictureBox2);
            this.scannerTabPage.Controls.Add(this.pictureBox1);
            this.scannerTabPage.Controls.Add(this.rightLampRadioBtn);
            this.scannerTabPage.Controls.Add(this.allLampRadioBtn);
            this.scannerTabPage.Controls.Add(this.leftLampRadioBtn);
            this.scannerTabPage.Controls.Add(this.lampsettingLabel);
            resources.ApplyResources(this.scannerTabPage, "scannerTabPage");
            this.scannerTabPage.Name = "scannerTabPage";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::zeus.Properties.Resources.Right_light;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::zeus.Properties.Resources.All_light;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::zeus.Properties.Resources.left_light;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // rightLampRadioBtn
            // 
            resources.ApplyResources(this.rightLampRadioBtn, "rightLampRadioBtn");
            this.rightLampRadioBtn.Checked = true;
            this.rightLampRadioBtn.Name = "rightLampRadioBtn";
            this.rightLampRadioBtn.TabStop = true;
            this.rightLampRadioBtn.UseVisualStyleBackColor = true;
            this.rightLampRadioBtn.CheckedChanged += new System.EventHandler(this.LampRadioBtn_CheckedChanged);
            // 
            // allLampRadioBtn
            // 
            resources.ApplyResources(this.allLampRadioBtn, "allLampRadioBtn");
            this.allLampRadioBtn.Name = "allLampRadioBtn";
            this.allLampRadioBtn.UseVisualStyleBackColor = true;
            this.allLampRadioBtn.CheckedChanged += new System.EventHandler(this.LampRadioBtn_CheckedChanged);
            // 
            // leftLampRadioBtn
            // 
            resources.ApplyResources(this.leftLampRadioBtn, "leftLampRadioBtn");
            this.leftLampRadioBtn.Name = "leftLampRadioBtn";
            this.leftLampRadioBtn.UseVisualStyleBackColor = true;
            this.leftLampRadioBtn.CheckedChanged += new System.EventHandler(this.LampRadioBtn_CheckedChanged);
            // 
            // lampsettingLabel
            // 
            this.lampsettingLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.lampsettingLabel, "lampsettingLabel");
            this.lampsettingLabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.lampsettingLabel.Name = "lampsettingLabel";
            // 
            // naviPicBox
            // 
            this.naviPicBox.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.naviPicBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.naviPicBox, "naviPicBox");
            this.naviPicBox.Name = "naviPicBox";
            this.naviPicBox.TabStop = false;
            this.naviPicBox.Paint += new System.Windows.Forms.PaintEventHandler(this.naviPicBox_Paint);
            this.naviPicBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.naviPicBox_MouseDown);
            this.naviPicBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.naviPicBox_MouseMove);
            this.naviPicBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.naviPicBox_MouseUp);
            this.naviPicBox.Resize += new System.EventHandler(this.naviPicBox_Resize);
            // 
            // navipicLayoutPanel2
            // 
            resources.ApplyResources(this.navipicLayoutPanel2, "navipicLayoutPanel2");
            this.navipicLayoutPanel2.Controls.Add(this.actualimageBtn, 5, 0);
            this.navipicLayoutPanel2.Controls.Add(this.scalelabel, 0, 0);
            this.navipicLayoutPanel2.Controls.Add(this.zoomoutBtn, 1, 0);
            this.navipicLayoutPanel2.Controls.Add(this.zoominBtn, 3, 0);
            this.navipicLayoutPanel2.Controls.Add(this.fitimageBtn, 4, 0);
            this.navipicLayoutPanel2.Controls.Add(this.scaletrackBar, 2, 0);
            this.navipicLayoutPanel2.Name = "navipicLayoutPanel2";
            // 
            // actualimageBtn
            // 
            resources.ApplyResources(this.actualimageBtn, "actualimageBtn");
            this.actualimageBtn.Name = "actualimageBtn";
            this.actualimageBtn.UseVisualStyleBackColor = true;
            this.actualimageBtn.Click += new System.EventHandler(this.actualimageBtn_Click);
            // 
            // scalelabel
            // 
            resources.ApplyResources(this.scalelabel, "scalelabel");
            this.scalelabel.Name = "scalelabel";
            // 
            // zoomoutBtn
            // 
            this.zoomoutBtn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.zoomoutBtn, "zoomoutBtn");
            this.zoomoutBtn.FlatAppearance.BorderSize = 0;
            this.zoomoutBtn.Name = "zoomoutBtn";
            this.zoomoutBtn.UseVisualStyleBackColor = true;
            this.zoomoutBtn.Click += new System.EventHandler(this.zoomoutBtn_Click);
            // 
            // zoominBtn
            // 
            this.zoominBtn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.zoominBtn, "zoominBtn");
            this.zoominBtn.FlatAppearance.BorderSize = 0;
            this.zoominBtn.Name = "zoominBtn";
            this.zoominBtn.UseVisualStyleBackColor = true;
            this.zoominBtn.Click += new System.EventHandler(this.zoominBtn_Click);
            // 
            // fitimageBtn
            // 
            resources.ApplyResources(this.fitimageBtn, "fitimageBtn");
            this.fitimageBtn.FlatAppearance.BorderSize = 0;
            this.fitimageBtn.Image = global::zeus.Properties.Resources.Fit;
            this.fitimageBtn.Name = "fitimageBtn";
            this.fitimageBtn.UseVisualStyleBackColor = true;
            this.fitimageBtn.Click += new System.EventHandler(this.fitimageBtn_Click);
            // 
            // scaletrackBar
            // 
            resources.ApplyResources(this.scaletrackBar, "scaletrackBar");
            this.scaletrackBar.LargeChange = 1;
            this.scaletrackBar.Name = "scaletrackBar";
            this.scaletrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.scaletrackBar.ValueChanged += new System.EventHandler(this.scaletrackBar_ValueChanged);
            // 
            // imageViewPicBox
            // 
            resources.ApplyResources(this.imageViewPicBox, "imageViewPicBox");
            this.imageViewPicBox.Name = "imageViewPicBox";
            this.imageViewPicBox.realimage = null;
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ipTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.flowLayoutPanel_forgeneraltabpage.ResumeLayout(false);
            this.brightnesspanel.ResumeLayout(false);
            this.brightnesstableLayoutPanel1.ResumeLayout(false);
            this.brightnesstableLayoutPanel2.ResumeLayout(false);
            this.brightnesstableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNumberUpDown)).EndInit();
            this.contrastpanel.ResumeLayout(false);
            this.contrasttableLayoutPanel1.ResumeLayout(false);
            this.contrasttableLayoutPanel2.ResumeLayout(false);
            this.contrasttableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contrastNumberUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).EndInit();
            this.texturesmoothingpanel.ResumeLayout(false);
            this.texturesmoothingtableLayoutPanel1.ResumeLayout(false);
            this.texturesmoothingtableLayoutPanel1.PerformLayout();
            this.texturesmoothingtableLayoutPanel2.ResumeLayout(false);
            this.texturesmoothingtableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smoothingStrengthnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothingStrengthTrackBar)).EndInit();
            this.filterpanel.ResumeLayout(false);
            this.filtertableLayoutPanel.ResumeLayout(false);
            this.filterpanel_custom.ResumeLayout(false);
            this.filterpanel_detailenhancement.ResumeLayout(false);
            this.filtertableLayoutPanel2.ResumeLayout(false);
            this.filtertableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterDetailEnhIntensityTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterLuminosityIntensityTrackBar)).EndInit();
            this.filtertableLayoutPane4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterDetailEnhNumberUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterLuminosityNumberUpDown)).EndInit();
            this.rotatepanel.ResumeLayout(false);
            this.rotatetableLayoutPanel1.ResumeLayout(false);
            this.rotatetableLayoutPanel2.ResumeLayout(false);
            this.scannerTabPage.ResumeLayout(false);
            this.scannerTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviPicBox)).EndInit();
            this.navipicLayoutPanel2.ResumeLayout(false);
            this.navipicLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.scaletrackBar)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
