/*
 * Starts the main window, opens the TWAIN scanner source, and runs scans and shutdown. The
 * constructor runs a fixed sequence: language check, splash screen, INI load, TWAIN setup, native
 * image library init, thumbnail restore from the binary settings file, thumbnail re-render and
 * layout, and any exception in it ends the process. A scan disables the form, sets the source's
 * transfer capabilities and a TIFF target file named from the date and the daily index in
 * Properties.Settings, then enables the source. Each DataTransferred event adds the image, saves
 * settings and prepares the next file name, and SourceDisabled re-enables the form. Closing steps
 * TWAIN down, exits the native libraries and saves settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using NTwain;
using NTwain.Data;


namespace zeus
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// True when the OS reports visual-style theme support.
        /// </summary>
        private bool isRunningXPOrLater = OSFeature.Feature.IsPresent(OSFeature.Themes);
        /// <summary>
        /// Crop rectangle, starting at the origin with a 100 by 100 size.
        /// </summary>
        private Rectangle rectCropArea = new Rectangle(0,0,100,100);
        private IPSettings ipseting = new IPSettings();
        private SD_MiiRawImgHeader stMiiRawImgHeader = new SD_MiiRawImgHeader();
        /// <summary>
        /// Edge length in pixels of the square thumbnails; used both as the ImageList size and as
        /// the target size passed to GetThumbNail.
        /// </summary>
        private int thumbNailSize = 96;
        /// <summary>
        /// Border colour passed to GetThumbNail when thumbnails are rebuilt in the constructor.
        /// </summary>
        private Color thumbBorderColor = Color.SkyBlue;
        /// <summary>
        /// One shared ToolTip that holds the localized hints for the toolbar buttons.
        /// </summary>
        private ToolTip ttTip = new ToolTip();
        /// <summary>
        /// Feature flags read by LoadSettings; a value other than 1 for a feature makes restored
        /// items drop that feature's saved settings.
        /// </summary>
        private FunctionNeeded functionneed = new FunctionNeeded();

        private Pen penRed = new Pen(Color.Red, 2);

        private PointF naviPic_start = new PointF();

        /// <summary>
        /// Every step must succeed in this order, because later steps read what earlier ones build.
        /// The INI is read before SetupTwain, the dialogs exist before AdjustMainFromPosition reads
        /// their heights, and the thumbnail collections exist before LoadSettings fills them. Any
        /// exception closes the splash, shows the message and exits the process.
        /// </summary>
        public MainForm()
        {
            try
            {
                Log.Write("MainForm Start");

                #region language setting
                // The error text is a literal rather than an MDLocalize string, since localized
                // strings cannot be read when culture setup fails.
                if (!MDLocalize.InitUICulture())
                {
                    string message = "File Lost! please reinstall your application!" ;
                    MessageBox.Show(message);
                    Environment.Exit(0);
                }
                #endregion
                MDUtilities.CheckDotNetFramework4ClientProfile();
                MDUtilities.HandleUserConfigCorrupt();

                // The splash screen shows progress text during startup; MainForm_Load or the catch
                // block closes it and sets the field back to null.
                startform = new StartForm();
                startform.Show();
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_InitializeComponents"));

                InitializeComponent();

                InitParamByAP();

                // Ini.isneedscanner, read later in SetupTwain, comes from this file, so the load
                // must happen before TWAIN setup.
                Ini.LoadIni(APIniFilename);
                this.Icon = zeus.Properties.Resources.CubiMainIcon;
                this.Text = MDUtilities.twainAPName;

                // Clamps each dimension of the designer size to the primary screen's working area.
                // For example, a client height of 1100 on a 1040-pixel working area becomes 1040,
                // while the width is left as is if it fits.
                this.ClientSize = new System.Drawing.Size(
                        this.ClientSize.Width > System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width ? System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width : this.ClientSize.Width,
                        this.ClientSize.Height > System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height ? System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height : this.ClientSize.Height);
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_CheckLibraries"));
                #region Check Necessary Dlls
                MDUtilities.CheckNecessaryDlls();
                #endregion

                startform.updatestring(MDLocalize.GetString("Msg_StartForm_TwainSetup"));
                // SetupTwain may exit the process itself when the expected data source is missing
                // or cannot be opened while a scanner is required.
                SetupTwain();
                CheckSupportedScannerAndDongle();

                // Each dialog is created only if it does not exist yet. AdjustMainFromPosition
                // later copies their heights into the filter panels, so they must exist before it
                // runs.
                if (exportForm == null) { exportForm = new ExportSettingsForm(); }
                if (progressform == null) { progressform = new ProgressBarForm(); }
                if (filtercustomForm == null) { filtercustomForm = new FilterCustom(this); }
                if (filterusmForm == null) { filterusmForm = new FilterUSM(this); }
                if (filtergaussianblurForm == null) { filtergaussianblurForm = new FilterGaussianBlur(this); }

                Log.Write("APPIPAPIRESIZE_Init Start");
                // Both native libraries must report APPIP_RC_SUCCESS; any other return code stops
                // the application before the views that use them are built.
                if (APPIPAPIRESIZE_Init() != (int)APPIP_RC.APPIP_RC_SUCCESS)
                {
                    MessageBox.Show("APPIPAPIRESIZE_Init fail.", MDUtilities.twainAPName);
                    System.Environment.Exit(0);
                }
                Log.Write("APPIPAPIRESIZE_Init End");

                Log.Write("APPIPAPI_Init Start");
                if (APPIPAPI_Init(0) != (int)APPIP_RC.APPIP_RC_SUCCESS)
                {
                    MessageBox.Show("APPIPAPI_Init fail.", MDUtilities.twainAPName);
                    System.Environment.Exit(0);
                }
                Log.Write("APPIPAPI_Init End");
                // Creates thumbnailImageList and original_thumbnailArrayList, which LoadSettings
                // clears and fills, so this call must come first.
                InitThumbnailView();
                InitIPView();

                startform.updatestring(MDLocalize.GetString("Msg_StartForm_LoadSettings"));
                LoadSettings();
                Initiptabcontrol();
                InitScannerControlView();
                EnabledScalecontrols(false);
                InitScalecontrol(1f);
                // The handler is attached only after the tab control and scanner view are set up,
                // so their initial selection changes do not raise it.
                this.ipTabControl.SelectedIndexChanged += new EventHandler(this.ipTabControl_SelectedIndexChanged);

                #region ThumbnailImageListListImagesAdd
                Log.Write("thumbnailImageListImagesAdd Start");
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_PrepareThumbnailImages"));
                // Rebuilds every displayed thumbnail from its unprocessed copy in
                // original_thumbnailArrayList, applying the item's saved processing and rotation.
                // The copy is found by the ImageList index of the item's key, which relies on
                // LoadSettings appending to both lists in step. A raw width, height or rotation
                // cell that is not an integer throws, and the catch block then exits.
                foreach (ListViewItem lvi in thumbnailView.Items)
                {
                    thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(lvi.ImageKey)] =
                        GetThumbNail((Bitmap)IPProcessing(lvi, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(lvi.ImageKey)], true, false), thumbNailSize, thumbNailSize, thumbBorderColor, int.Parse(lvi.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text), int.Parse(lvi.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text), int.Parse(lvi.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text));
                }
                Log.Write("thumbnailImageListImagesAdd End");
                #endregion

                // Shows the thumbnail of the image that was selected when settings were last saved
                // in the navigation box.
                this.naviPicBox.Image = thumbnailImageList.Images[Properties.Settings.Default.MAIN_SelectedImageKey];

                //ToolTip
                ttTip.SetToolTip(this.scanBtn, MDLocalize.GetString("ToolTip_Scan"));
                ttTip.SetToolTip(this.scanSetupBtn, MDLocalize.GetString("ToolTip_ScanSetup"));
                ttTip.SetToolTip(this.exportSettingsBtn, MDLocalize.GetString("ToolTip_ExportSettings"));
                ttTip.SetToolTip(this.resetBtn, MDLocalize.GetString("ToolTip_Reset"));
                ttTip.SetToolTip(this.fitimageBtn, MDLocalize.GetString("Scale_Fit"));
                ttTip.SetToolTip(this.actualimageBtn, MDLocalize.GetString("Scale_100"));

                // Brings the main window to the foreground, since the splash screen was shown
                // first.
                SetForegroundWindow(this.Handle);

                imageViewPicBox.Owner = this;
                // The navigation draw rectangle and image rectangle both start as the whole
                // navigation box.
                naviPic_DrawRect = new RectangleF(0, 0, naviPicBox.Size.Width, naviPicBox.Size.Height);
                naviPic_ImgRect = new RectangleF(0, 0, naviPicBox.Size.Width, naviPicBox.Size.Height);
                AdjustMainFromPosition();

                startform.updatestring(MDLocalize.GetString("Msg_StartForm_MainFormLoad"));
                Log.Write("MainForm End");
            }
            catch (Exception ex)
            {
                // Startup failed part way through: close the splash, report the error and exit
                // rather than run a half-built window.
                if( startform != null)
                {
                    startform.Close();
                    startform = null;
                }
                Log.Write("MainForm End");
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
        }

        #region DgControl Handling

        /// <summary>
        /// Runs after the constructor. It restores the saved selection, which loads the preview,
        /// and then closes the splash screen.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Log.EscapeChar("\n");
            Log.Write("MainForm_Load Start");
            // Mono never performs the layout put off while InitializeComponent suspended it, and
            // the preview stays 1x1: it is sized to its panel before the selection below loads it.
            splitContainer2.Panel1.PerformLayout();
            foreach (ListViewItem lvi in thumbnailView.Items)
            {
                // Selects only the item whose key matches the saved key and clears the selection
                // on all the others.
                lvi.Selected = lvi.ImageKey == Properties.Settings.Default.MAIN_SelectedImageKey;
            }
            if (startform != null)
            {
                startform.Close();
                startform = null;
            }
            Log.Write("MainForm_Load End");
        }

        /// <summary>
        /// Opens a TWAIN session, wires its events, and opens the data source whose name equals
        /// MDUtilities.twainDSName. If there is no such source, or it cannot be opened while a
        /// scanner is required, the process exits. If it cannot be opened and no scanner is
        /// required, startup continues with the scan buttons disabled.
        /// </summary>
        private void SetupTwain()
        {
            Log.Write("SetupTwain Start");
            // Identifies this application to the data source manager for the image data group,
            // using the entry assembly's metadata.
            var appid = TWIdentity.CreateFromAssembly(DataGroups.Image, Assembly.GetEntryAssembly());

            _twain = new TwainSession(appid);

             _twain.StateChanged += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("State changed to " + _twain.State + " on thread " + Thread.CurrentThread.ManagedThreadId);

            };

             _twain.TransferError += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Got xfer error on thread " + Thread.CurrentThread.ManagedThreadId);

            };

             // Handles one finished image transfer. With native data the image comes from a
             // stream; otherwise it is read from the .raw path rebuilt from todayDate and the
             // current daily index, which must match the name set up before the transfer. It then
             // prepares the target file for the next image in the same batch.
             _twain.DataTransferred += (s, e) =>
            {
                

                try
                {
                    Log.Write("_twain.DataTransferred Start");
                    PlatformInfo.Current.Log.Info("Transferred data event on thread " + Thread.CurrentThread.ManagedThreadId);

                    if (e.NativeData != IntPtr.Zero)
                    {
                        Log.Write("_twain.DataTransferred : Native mode");
                        var stream = e.GetNativeImageStream();
                        // A null stream adds nothing and skips the settings save.
                        if (stream != null)
                        {
                            AddImage(stream);
                            SaveSettings();
                        }

                    }
                    else
                    {
                        Log.Write("_twain.DataTransferred : File mode");
                        string fileName = todayDate + Properties.Settings.Default.MAIN_TodayImageIndex.ToString("D6");
                        fileName = Properties.Settings.Default.MAIN_ThumbnailsPath + fileName + ".raw";
                        AddImage(fileName);
                        SaveSettings();
                    }
                    
                    //next filename
                    CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
                    DateTimeFormatInfo dtfi = ci.DateTimeFormat;
                    dtfi.ShortDatePattern = @"yyyy-MM-dd";
                    dtfi.ShortTimePattern = @"h:mm:ss tt";
                    todayDate = DateTime.Now.ToString("d", ci);
                    // Name is date, then the index zero-padded to six digits, then .raw; index 42
                    // gives a name ending in 000042.raw. ThumbnailsPath is joined by plain
                    // concatenation, so it must already end with a directory separator.
                    string nextFileName = todayDate + Properties.Settings.Default.MAIN_TodayImageIndex.ToString("D6");
                    nextFileName = Properties.Settings.Default.MAIN_ThumbnailsPath + nextFileName + ".raw";
                    if (File.Exists(nextFileName))
                    { //auto add suffix if specific file already exist
                        // Passed by ref, so nextFileName may come back changed. A non-negative
                        // return becomes the new daily index.
                        int nextIndex = MDUtilities.AutoAddSuffixToFileName(ref nextFileName, 6);
                        if (nextIndex == -1)
                        {
                            File.Delete(nextFileName); //if purge legacy raw file fail, try delete it.
                        }
                        else
                        {
                            Properties.Settings.Default.MAIN_TodayImageIndex = nextIndex;
                        }
                    }
                    // Points the source at the next TIFF target file while the session is still
                    // transferring, so the next page of the batch is written there.
                    TWSetupFileXfer trfr = new TWSetupFileXfer();
                    trfr.FileName = nextFileName;
                    trfr.Format = NTwain.Data.FileFormat.Tiff;
                    trfr.VRefNum = 0;
                    _twain.CurrentSource.DGControl.SetupRawFileXfer.CustomSet(trfr);
                    
                    Log.Write("_twain.DataTransferred End");
                }
                catch (Exception ett)
                {
                    Log.Write("SetupTwain End");
                    MessageBox.Show(ett.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Enabled = true;
                }

                Log.Write("SetupTwain End");
            };

             // Undoes the this.Enabled = false set by the scan and setup buttons. BeginInvoke
             // marshals the change to the UI thread.
             _twain.SourceDisabled += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Source disabled event on thread " + Thread.CurrentThread.ManagedThreadId);
                this.BeginInvoke(new Action(() =>
                {
                    this.Enabled = true;
                }));

                SetForegroundWindow(this.Handle);
            };
           // Setting CancelAll from _stopScan cancels all remaining pages once a stop is
           // requested. scanButton_Click resets the flag before each scan.
           _twain.TransferReady += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Transferr ready event on thread " + Thread.CurrentThread.ManagedThreadId);
                e.CancelAll = this._stopScan;
            };
            PlatformInfo.Current.Log.Info("Setup thread = " + Thread.CurrentThread.ManagedThreadId);

            // Hands the session the synchronization context of the thread running the constructor,
            // which is the UI thread.
            _twain.SynchronizationContext = SynchronizationContext.Current;

            // TWAIN states: 3 means the source manager is open, 4 a source is open, and 5 or above
            // a source is enabled. An already enabled source is left alone, and an open one is
            // closed so the named source can be opened again below.
            if (_twain.State < 3)
            {
                _twain.Open();
            }
            if (_twain.State > 4)
            {
                return;
            }
            if (_twain.State == 4)
            {
                _twain.CurrentSource.Close();
            }
            bool isFind = false;
            foreach (DataSource ds in _twain)
            {
                Log.Write(String.Format("SetupTwain :  {0}", ds.Name));
                // Name match is an exact, case-sensitive string comparison.
                if( ds.Name.Equals(MDUtilities.twainDSName) )
                {
                    if (ds.Open() != ReturnCode.Failure)
                    {
                        Log.Write("SetupTwain : Open Data Source Success.");
                        isFind = true;
                        break;
                    }
                    else
                    {
                        Log.Write("SetupTwain : Open Data Source Fail.");
                        // When a scanner is required, a failed open ends the application silently.
                        // Otherwise the scan buttons are disabled and isFind is still set, so the
                        // missing-installation message below is not shown.
                        if( Ini.isneedscanner )
                        {
                            System.Environment.Exit(0);
                        }
                        else
                        {
                            scanBtn.Enabled = false;
                            scanSetupBtn.Enabled = false;

                            isFind = true;
                            break;
                        }
                    }
                }
            }

            // Reached only when no source manager entry has the expected name.
            if( !isFind )
            {
                Log.Write(String.Format("SetupTwain End : Please make sure that {0} has been installed successfully", MDUtilities.APName));
                MessageBox.Show(String.Format(MDLocalize.GetString("Msg_DIInstalled"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                System.Environment.Exit(0);
            }
            Log.Write("SetupTwain End");
        }

        /// <summary>
        /// Steps the session down from state 4 to 3 and then to 2. ForceStepDown catches a session
        /// still above 2, such as one left at 5 or above, where the first two checks do not apply.
        /// For example, state 4 closes the source, which leads to 3, then closes the session, which
        /// leads to 2, and the forced step is skipped.
        /// </summary>
        private void CleanupTwain()
        {
            Log.Write("CleanupTwain Start");
            if (_twain.State == 4)
            {
                _twain.CurrentSource.Close();
            }
            if (_twain.State == 3)
            {
                _twain.Close();
            }
            if (_twain.State > 2)
            {
                _twain.ForceStepDown(2);

            }
            Log.Write("CleanupTwain End");
        }
        #endregion

        /// <summary>
        /// Sizes the filter panels to their dialogs, caps the window size by screen shape, and sets
        /// the splitters and tab widths.
        /// </summary>
        private void AdjustMainFromPosition()
        {
            Log.Write("AdjustMainFromPosition Start");
            filterpanel_custom.Height = filtercustomForm.Height;
            filterpanel_gaussian.Height = filtergaussianblurForm.Height;
            filterpanel_sharpen.Height = filterusmForm.Height;

            int screenWidth;
            int screenHeight;
            int workingWidth;
            int WorkingHeight;
            screenWidth = Screen.PrimaryScreen.Bounds.Width;
            screenHeight = Screen.PrimaryScreen.Bounds.Height;
            workingWidth = Screen.PrimaryScreen.WorkingArea.Width;
            WorkingHeight = Screen.PrimaryScreen.WorkingArea.Height;

            // Screen shape is tested with integer division. 1600 by 1200 gives 1600/4*3 = 1200, so
            // it is 4:3 with a 1600 by 1200 cap. 1920 by 1200 gives 1920/16*10 = 1200, so it is
            // 16:10 with a 1920 by 1200 cap. Anything else, such as 1366 by 768, falls to the 1920
            // by 1080 cap.
            if ((screenWidth / 4 * 3) == screenHeight)
            {
                // The cap is set only if the working area is larger than a limit in either
                // direction. Each dimension is then the smaller of the working area and the limit.
                if (workingWidth > 1600 || WorkingHeight > 1200)
                {
                    this.MaximumSize = new System.Drawing.Size(
                        workingWidth > 1600 ? 1600 : workingWidth,
                        WorkingHeight > 1200 ? 1200 : WorkingHeight
                        );
                }
            }
            else if ((screenWidth / 16 * 10) == screenHeight)
            {
                if (workingWidth > 1920 || WorkingHeight > 1200)
                {
                    this.MaximumSize = new System.Drawing.Size(
                        workingWidth > 1920 ? 1920 : workingWidth,
                        WorkingHeight > 1200 ? 1200 : WorkingHeight
                        );
                }
            }
            else
            {
                if (workingWidth > 1920 || WorkingHeight > 1080)
                {
                    this.MaximumSize = new System.Drawing.Size(
                        workingWidth > 1920 ? 1920 : workingWidth,
                        WorkingHeight > 1080 ? 1080 : WorkingHeight
                        );
                }

            }
            

            this.splitContainer1.Panel1MinSize = 256;
            // Places the splitter so that Panel2 gets its minimum size plus 10 pixels.
            this.splitContainer2.SplitterDistance = this.splitContainer2.Width - this.splitContainer2.SplitterWidth - this.splitContainer2.Panel2MinSize - 10;

            // Chained assignment gives the tab control and both tab pages the width of panel1.
            this.ipTabControl.Width = this.generalTabPage.Width= this.scannerTabPage.Width = this.panel1.Width;
            // Layout is suspended so the flow panel is laid out once, after all panel widths are
            // adjusted, and not after each change.
            flowLayoutPanel_forgeneraltabpage.SuspendLayout(); 
            AdjustGeneralTabPanelsWidth();
            flowLayoutPanel_forgeneraltabpage.ResumeLayout();
            Log.Write("AdjustMainFromPosition End");
        }
        /// <summary>
        /// Builds the empty thumbnail ImageList and its parallel list of unprocessed images, and
        /// sets the list view to large icons sorted by item text.
        /// </summary>
        private void InitThumbnailView()
        {
            Log.Write("InitThumbnailView Start");
            thumbnailImageList = new ImageList();
            thumbnailImageList.ImageSize = new Size(thumbNailSize, thumbNailSize);
            thumbnailImageList.ColorDepth = ColorDepth.Depth32Bit;

            original_thumbnailArrayList = new ArrayList();

            thumbnailView.View = View.LargeIcon;
            thumbnailView.LargeImageList = this.thumbnailImageList;
            thumbnailView.Sorting = SortOrder.Ascending;
            thumbnailView.ColumnClick += new ColumnClickEventHandler(thumbnailView_ColumnClick);
            //add column header
            int colWidth = 32;
            string[] col = new string[] { "Image Name",
                "Created Date",
                "File Name",
                "Depth",
                "Type",
                "Row Bytes",
                "Width",
                "Height",
                "X Res",
                "Y Res",
                "Brightness",
                "Contrast",
                "Smoothing - Strength",
                "Smoothing - Preserve Detail",
                "Filter",
                "Filter - Inetnsity",
                "Rotation", };
            foreach (string text in col)
            {
                ColumnHeader ch = new ColumnHeader();
                ch.Text = text;
                ch.Width = colWidth;
                thumbnailView.Columns.Add(ch);
            }
            UpdateThumbnailView();
            Log.Write("InitThumbnailView End");
        }

        /// <summary>
        /// Comparison delegate for List.Sort that orders pairs by key with string.CompareTo, which
        /// is culture-sensitive, and ignores the values.
        /// </summary>
        private int SortKeyValuePairListByKey(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
        {
            return a.Key.CompareTo(b.Key);
        }
        /// <summary>
        /// Fills the filter combo box with localized names mapped to filter IDs 0 to 8 and selects
        /// "none". Any exception only shows a warning, and startup continues.
        /// </summary>
        private void InitIPView()
        {
            Log.Write("InitIPView Start");
            try
            {
                // The general settings tab starts disabled.
                this.generalTabPage.Enabled = false;

                List<KeyValuePair<string, int>> scale_dict = new List<KeyValuePair<string, int>>()
                {
                    new KeyValuePair < string, int > (MDLocalize.GetString("Filter_Blur"), 1),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_BlurMore"), 2),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_Custom"), 3),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_DetailEnhancement"), 4),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_EdgeEnh"), 5),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_GaussianBlur"), 6),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_Luminosity"), 7),
                    new KeyValuePair<string, int>(MDLocalize.GetString("Filter_USM"), 8),
                };
                // The "none" entry with ID 0 is inserted at the front, so it is listed first ahead
                // of IDs 1 to 8.
                scale_dict.Insert(0, new KeyValuePair<string, int>(MDLocalize.GetString("Filter_None"), 0));

                // The combo box shows each pair's localized Key and reports its Value, the filter
                // ID, as SelectedValue.
                this.filterComboBox.DisplayMember = "Key";
                this.filterComboBox.ValueMember = "Value";
                this.filterComboBox.DataSource = scale_dict;

                this.filterComboBox.SelectedValue = 0;
                // With no filter selected, no intensity control applies, so the luminosity and
                // detail-enhancement controls start hidden.
                this.filterLuminosityIntensityTrackBar.Visible = this.filterLuminosityNumberUpDown.Visible = this.filterDetailEnhIntensityTrackBar.Visible = this.filterDetailEnhNumberUpDown.Visible = false;
            }
            catch (Exception ex)
            {
                Log.Write("InitIPView End");
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Log.Write("InitIPView End");
        }
        /// <summary>
        /// If the thumbnail directory is missing, it is created and no saved settings are read;
        /// failing to create it exits the process. Otherwise the saved ThumbnailSettings are
        /// deserialized and rebuilt into list items, ImageList entries and unprocessed copies.
        /// </summary>
        private void LoadSettings()
        {
            Log.Write("LoadSettings Start");
            if (!Directory.Exists(Properties.Settings.Default.MAIN_ThumbnailsPath))
            {
                try
                {
                    Directory.CreateDirectory(Properties.Settings.Default.MAIN_ThumbnailsPath);
                }
                catch
                {
                    Log.Write("LoadSettings : Create directory fail");
                    Log.Write("LoadSettings End");
                    Console.WriteLine("Failed to create " + Properties.Settings.Default.MAIN_ThumbnailsPath + " directory...");
                    MessageBox.Show(MDLocalize.GetString("Msg_FailCreateDirectory"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    System.Environment.Exit(0);
                }
            }
            else
            {
                Stream stream = null;
                try
                {
                    if (File.Exists(APSettingsFile))
                    {
                        stream = File.Open(APSettingsFile, FileMode.Open);
                        BinaryFormatter bf = new BinaryFormatter();
                        // The file holds a BinaryFormatter graph of ThumbnailSettings, whose
                        // buckets each contain a list of thumbnail properties.
                        ThumbnailSettings tmpThumbnailArr = (ThumbnailSettings)bf.Deserialize(stream);
                        stream.Close();
                        // The three collections are cleared together and then appended in step, so
                        // index i refers to the same image in each of them.
                        thumbnailView.Items.Clear();
                        thumbnailImageList.Images.Clear();
                        original_thumbnailArrayList.Clear();
                        foreach (ThumbnailBucket tb in tmpThumbnailArr)
                        {
                            foreach (ThumbnailProperties tp in tb.thumbnails)
                            {
                                // The same key is used for the ImageList entry and for the
                                // file-name column.
                                string key = convertImageKey(tp.fileName, tp.createDate);
                                // Saved smoothing settings are replaced by "0" and "False" unless
                                // smoothing is enabled in functionneed, and the filter ID becomes
                                // 0 unless filters are enabled. Null luminosity or
                                // detail-enhancement intensities fall back to the shared
                                // ip_filter_intensity, and a null scale value becomes "-1".
                                ListViewItem lt = NewListViewItem(
                                    key,
                                    tp.version,
                                    tp.imageName,
                                    tp.createDate,
                                    key,
                                    tp.raw_depth.ToString(),
                                    tp.raw_pixeltype.ToString(),
                                    tp.raw_rowBytes.ToString(),
                                    tp.raw_width.ToString(),
                                    tp.raw_height.ToString(),
                                    tp.raw_xRes.ToString(),
                                    tp.raw_yRes.ToString(),
                                    tp.ip_brightness.ToString(),
                                    tp.ip_contrast.ToString(),
                                    functionneed.texturesmppthing == 1 ? tp.ip_smoothing_strength : "0",
                                    functionneed.texturesmppthing == 1 ? tp.ip_smoothing_preserveDetail : "False",
                                    functionneed.filters == 1 ? convertFilterIDfromolderversion(tp.version,Convert.ToInt32(tp.ip_filter)).ToString() : 0.ToString(),
                                    tp.ip_filter_luminosity_intensity == null ? tp.ip_filter_intensity : tp.ip_filter_luminosity_intensity,
                                    tp.ip_filter_detail_enh_intensity == null ? tp.ip_filter_intensity : tp.ip_filter_detail_enh_intensity,
                                    tp.ip_rotation.ToString(),
                                    tp.iccprofilefilename,
                                    tp.ip_filter_custom.weight_00,
                                    tp.ip_filter_custom.weight_01,
                                    tp.ip_filter_custom.weight_02,
                                    tp.ip_filter_custom.weight_03,
                                    tp.ip_filter_custom.weight_04,
                                    tp.ip_filter_custom.weight_10,
                                    tp.ip_filter_custom.weight_11,
                                    tp.ip_filter_custom.weight_12,
                                    tp.ip_filter_custom.weight_13,
                                    tp.ip_filter_custom.weight_14,
                                    tp.ip_filter_custom.weight_20,
                                    tp.ip_filter_custom.weight_21,
                                    tp.ip_filter_custom.weight_22,
                                    tp.ip_filter_custom.weight_23,
                                    tp.ip_filter_custom.weight_24,
                                    tp.ip_filter_custom.weight_30,
                                    tp.ip_filter_custom.weight_31,
                                    tp.ip_filter_custom.weight_32,
                                    tp.ip_filter_custom.weight_33,
                                    tp.ip_filter_custom.weight_34,
                                    tp.ip_filter_custom.weight_40,
                                    tp.ip_filter_custom.weight_41,
                                    tp.ip_filter_custom.weight_42,
                                    tp.ip_filter_custom.weight_43,
                                    tp.ip_filter_custom.weight_44,
                                    tp.ip_filter_custom.intput,
                                    tp.ip_filter_custom.scale,
                                    tp.ip_filter_custom.offset,
                                    tp.ip_filter_usm.mask,
                                    tp.ip_filter_usm.strength,
                                    tp.ip_filter_usm.dark,
                                    tp.ip_filter_usm.threshold,
                                    tp.ip_filter_usm.light,
                                    tp.ip_filter_gb.mask,
                                    tp.ip_filter_gb.strength,
                                    tp.ip_filter_gb.threshold,
                                tp.scale_value == null ? "-1" : tp.scale_value
                                );
                                thumbnailView.Items.Add(lt);
                                thumbnailImageList.Images.Add(key, tp.image);
                                // A clone is kept as the unprocessed source that the constructor
                                // uses to re-render this thumbnail with the item's current
                                // settings.
                                original_thumbnailArrayList.Add(tp.image.Clone());
                            }
                        }
                    }
                    UpdateThumbnailView();
                    Log.Write("LoadSettings End");
                }
                catch (Exception ex)
                {
                    // A settings file that cannot be read leaves the view empty and is renamed
                    // aside, so the next start does not read it again.
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    thumbnailView.Items.Clear();
                    thumbnailImageList.Images.Clear();
                    original_thumbnailArrayList.Clear();
                    // Appends the current time to the file name as _ followed by four-digit year,
                    // two-digit month and day, then _hour_minute_second, and keeps the extension.
                    string newname = Path.Combine(Path.GetDirectoryName(APSettingsFile), Path.GetFileNameWithoutExtension(APSettingsFile) + string.Format("_{0:0000}{1:00}{2:00}_{3:00}_{4:00}_{5:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second) + Path.GetExtension(APSettingsFile));
                    File.Move(APSettingsFile, newname);
                    Log.Write(string.Format("LoadSettings : {0}", ex.Message));
                    Log.Write("LoadSettings End");
                }
            }
        }
        #region Event Handlers
        /// <summary>
        /// Works only when a source is open but not enabled (state 4); in any other state the form
        /// is re-enabled at once. It sets the transfer capabilities and the first target file name,
        /// clears _stopScan, and enables the source. The form stays disabled until SourceDisabled
        /// fires or the enable call fails.
        /// </summary>
        private void scanButton_Click(object sender, EventArgs e)
        {
            Log.Write("scanButton_Click Start");
            this.Enabled = false;
            if (_twain.State == 4)
            { 
                // The transfer-mechanism capability is set to memory as a one-value UInt16.
                using (TWCapability xferMechCapability = new TWCapability(CapabilityId.ICapXferMech, new TWOneValue { Item = (uint)XferMech.Memory, ItemType = ItemType.UInt16 }))
                {
                    _twain.CurrentSource.DGControl.Capability.Set(xferMechCapability);
                }

                // The image file format capability is set to TIFF.
                using (TWCapability fileFormatCapability = new TWCapability(CapabilityId.ICapImageFileFormat, new TWOneValue { Item = (uint)NTwain.Data.FileFormat.Tiff, ItemType = ItemType.UInt16 }))
                {
                    _twain.CurrentSource.DGControl.Capability.Set(fileFormatCapability);
                }

                                // Builds the first target name the same way DataTransferred builds
                                // the names for later pages.
                                CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
                DateTimeFormatInfo dtfi = ci.DateTimeFormat;
                dtfi.ShortDatePattern = @"yyyy-MM-dd";
                dtfi.ShortTimePattern = @"h:mm:ss tt";
                todayDate = DateTime.Now.ToString("d", ci);

                string nextFileName = todayDate + Properties.Settings.Default.MAIN_TodayImageIndex.ToString("D6");
                nextFileName = Properties.Settings.Default.MAIN_ThumbnailsPath + nextFileName + ".raw";

                if( File.Exists(nextFileName) ) 
                { //auto add suffix if specific file already exist
                    int nextIndex = MDUtilities.AutoAddSuffixToFileName(ref nextFileName, 6);
                    if (nextIndex == -1)
                    {
                        File.Delete(nextFileName); //if purge legacy raw file fail, try delete it.
                    }
                    else
                    {
                        Properties.Settings.Default.MAIN_TodayImageIndex = nextIndex;
                    }
                }

                TWSetupFileXfer trfr = new TWSetupFileXfer();
                trfr.FileName = nextFileName;
                trfr.Format = NTwain.Data.FileFormat.Tiff;
                trfr.VRefNum = 0;
                _twain.CurrentSource.DGControl.SetupRawFileXfer.CustomSet(trfr);

                _stopScan = false;
                // Sources that report UI control support scan without their own dialog,
                // non-modally. All others show their dialog modally.
                if (_twain.CurrentSource.Capabilities.CapUIControllable.IsSupported)
                {
                    if( _twain.CurrentSource.Enable(SourceEnableMode.NoUI, false, this.Handle) != ReturnCode.Success)
                    {
                        this.Enabled = true;
                    }
                }
                else
                {
                    if (_twain.CurrentSource.Enable(SourceEnableMode.ShowUI, true, this.Handle) != ReturnCode.Success)
                    {
                        this.Enabled = true;
                    }
                }
            }
            else
            {
                this.Enabled = true;
            }
            Log.Write("scanButton_Click End");
        }

        /// <summary>
        /// Opens the source's own dialog by enabling it with its UI shown. The form stays disabled
        /// until the source is disabled again, and an enable failure or a TwainException re-enables
        /// it at once.
        /// </summary>
        private void scanSetupButton_Click(object sender, EventArgs e)
        {
            Log.Write("scanSetupButton_Click Start");
            this.Enabled = false;
            try
            {
                if (_twain.CurrentSource.Enable(SourceEnableMode.ShowUI, true, this.Handle) != ReturnCode.Success)
                {
                    this.Enabled = true;
                }
            }
            catch (NTwain.TwainException twain_ex)
            {
                Log.Write(String.Format("scanSetupButton_Click : {0}", twain_ex.Message));
                Log.Write("scanSetupButton_Click End");
                MessageBox.Show(twain_ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Enabled = true;
            }
            Log.Write("scanSetupButton_Click End");
        }

        /// <summary>
        /// Closes the TWAIN session first, then exits both native libraries opened in the
        /// constructor, and last saves settings so the thumbnails and daily index survive to the
        /// next start.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.EscapeChar("\n");
            Log.Write("MainForm_FormClosing Start");
            CleanupTwain();
            Log.Write("APPIPAPIRESIZE_Exit\\APPIPAPI_Exit Start");
            APPIPAPIRESIZE_Exit();
            APPIPAPI_Exit();
            Log.Write("APPIPAPIRESIZE_Exit\\APPIPAPI_Exit End");

            SaveSettings();

            Log.Write("MainForm_FormClosing End");
        }

        #endregion
    }
}
