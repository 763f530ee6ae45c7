/*
 * Keeps the thumbnail list of scanned raw images, saves it to disk, exports selected images and
 * maps clicks on the preview to a crop rectangle. AddImage turns a raw file or a memory stream
 * into a thumbnail: it appends the scaled bitmap to original_thumbnailArrayList, a bordered copy
 * to thumbnailImageList under the same key, and a ListViewItem whose sub-items are indexed by
 * IMAGEPROPERTY. SaveSettings later reads those same sub-items and bitmaps back and serializes
 * them with BinaryFormatter. Grouping builds one group table per column and regroups the view by
 * the clicked column. Export walks the selected items, optionally runs image processing, saves
 * through the native libraries and reports the written files, using native callbacks and the raw
 * header field stMiiRawImgHeader held as form state.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Resources;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;


namespace zeus
{
    public partial class MainForm : Form
    {
        //--------------------------------------------------------------------------------//
        #region  saveSettings
        private void SaveSettings()
        {
            // Rebuilds the whole saved state from the list view: every item becomes one
            // ThumbnailProperties in a single bucket, and that bucket is written over
            // APSettingsFile. Nothing is merged with the file's earlier contents, so an item
            // removed from the view is gone from the file after this runs.
            Log.Write("SaveSettings Start");

            ThumbnailSettings thumbnailSettings = new ThumbnailSettings();

            int index = 0;
            ThumbnailProperties thumbnailProperties;
            ThumbnailBucket imageBucket;
            imageBucket = new ThumbnailBucket();
            // The bucket records the thumbnail folder setting current at save time, alongside its
            // thumbnails.
            imageBucket.thumbnailPath = global::zeus.Properties.Settings.Default.MAIN_ThumbnailsPath;
            imageBucket.thumbnails = new ArrayList();


            foreach (ListViewItem item in this.thumbnailView.Items)
            {
                thumbnailProperties = new ThumbnailProperties();

                // Each field is read from the sub-item at its IMAGEPROPERTY position, so the
                // sub-item order built by AddImage through NewListViewItem must match the enum. An
                // item with fewer sub-items makes this indexing throw ArgumentOutOfRangeException.
                thumbnailProperties.imageName = item.SubItems[(int)IMAGEPROPERTY.IMAGE_NAME].Text;
                thumbnailProperties.createDate = item.SubItems[(int)IMAGEPROPERTY.CREATE_DATE].Text;
                thumbnailProperties.fileName = item.SubItems[(int)IMAGEPROPERTY.RAW_FILENAME].Text;
                thumbnailProperties.raw_depth = item.SubItems[(int)IMAGEPROPERTY.RAW_DEPTH].Text;
                thumbnailProperties.raw_pixeltype = item.SubItems[(int)IMAGEPROPERTY.RAW_PIXELTYPE].Text;
                thumbnailProperties.raw_rowBytes = item.SubItems[(int)IMAGEPROPERTY.RAW_ROWBYTES].Text;
                thumbnailProperties.raw_width = item.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text;
                thumbnailProperties.raw_height = item.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text;
                thumbnailProperties.raw_xRes = item.SubItems[(int)IMAGEPROPERTY.RAW_XRES].Text;
                thumbnailProperties.raw_yRes = item.SubItems[(int)IMAGEPROPERTY.RAW_YRES].Text;

                thumbnailProperties.ip_brightness = item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text;
                thumbnailProperties.ip_contrast = item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text;
                thumbnailProperties.ip_smoothing_strength = item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text;
                thumbnailProperties.ip_smoothing_preserveDetail = item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text;
                thumbnailProperties.ip_filter = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text;
                // The filter intensity is written as the fixed text "1" instead of being read from
                // a sub-item.
                thumbnailProperties.ip_filter_intensity = "1";
                thumbnailProperties.ip_filter_luminosity_intensity = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text;
                thumbnailProperties.ip_filter_detail_enh_intensity = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text;

                thumbnailProperties.ip_rotation = item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text;
                thumbnailProperties.iccprofilefilename = item.SubItems[(int)IMAGEPROPERTY.ICCPROFILEFILENAME].Text;
                thumbnailProperties.version = item.SubItems[(int)IMAGEPROPERTY.VERSION].Text;

                // The custom filter's 25 weights are named by row then column, weight_00 through
                // weight_44, and are copied as text one by one.
                thumbnailProperties.ip_filter_custom.weight_00 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_00].Text;
                thumbnailProperties.ip_filter_custom.weight_01 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_01].Text;
                thumbnailProperties.ip_filter_custom.weight_02 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_02].Text;
                thumbnailProperties.ip_filter_custom.weight_03 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_03].Text;
                thumbnailProperties.ip_filter_custom.weight_04 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_04].Text;

                thumbnailProperties.ip_filter_custom.weight_10 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_10].Text;
                thumbnailProperties.ip_filter_custom.weight_11 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_11].Text;
                thumbnailProperties.ip_filter_custom.weight_12 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_12].Text;
                thumbnailProperties.ip_filter_custom.weight_13 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_13].Text;
                thumbnailProperties.ip_filter_custom.weight_14 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_14].Text;

                thumbnailProperties.ip_filter_custom.weight_20 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_20].Text;
                thumbnailProperties.ip_filter_custom.weight_21 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_21].Text;
                thumbnailProperties.ip_filter_custom.weight_22 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_22].Text;
                thumbnailProperties.ip_filter_custom.weight_23 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_23].Text;
                thumbnailProperties.ip_filter_custom.weight_24 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_24].Text;

                thumbnailProperties.ip_filter_custom.weight_30 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_30].Text;
                thumbnailProperties.ip_filter_custom.weight_31 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_31].Text;
                thumbnailProperties.ip_filter_custom.weight_32 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_32].Text;
                thumbnailProperties.ip_filter_custom.weight_33 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_33].Text;
                thumbnailProperties.ip_filter_custom.weight_34 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_34].Text;

                thumbnailProperties.ip_filter_custom.weight_40 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_40].Text;
                thumbnailProperties.ip_filter_custom.weight_41 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_41].Text;
                thumbnailProperties.ip_filter_custom.weight_42 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_42].Text;
                thumbnailProperties.ip_filter_custom.weight_43 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_43].Text;
                thumbnailProperties.ip_filter_custom.weight_44 = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_44].Text;
                thumbnailProperties.ip_filter_custom.intput = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_INPUT].Text;
                thumbnailProperties.ip_filter_custom.scale = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_SCALE].Text;
                thumbnailProperties.ip_filter_custom.offset = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_OFFSET].Text;

                thumbnailProperties.ip_filter_usm.mask = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text;
                thumbnailProperties.ip_filter_usm.strength = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text;
                thumbnailProperties.ip_filter_usm.dark = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text;
                thumbnailProperties.ip_filter_usm.threshold = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text;
                thumbnailProperties.ip_filter_usm.light = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text;

                thumbnailProperties.ip_filter_gb.mask = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text;
                thumbnailProperties.ip_filter_gb.strength = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text;
                thumbnailProperties.ip_filter_gb.threshold = item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text;
                thumbnailProperties.scale_value = item.SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text;

                // Finds the bitmap by the position of the item's ImageKey inside
                // thumbnailImageList and reads that same position in original_thumbnailArrayList.
                // This holds only while both lists are appended and removed in step, as AddImage
                // does. IndexOfKey returns -1 for an unknown key, and the ArrayList indexer throws
                // on -1.
                thumbnailProperties.image = (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)];

                imageBucket.thumbnails.Add(thumbnailProperties);

                ++index;
            }

            thumbnailSettings.Add(imageBucket);
            // File.Create truncates any existing file before Serialize runs; if Serialize throws,
            // the last-scan date below is not updated.
            using (Stream fileStream = File.Create(APSettingsFile))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormatter.Serialize(fileStream, thumbnailSettings);
                fileStream.Close();

                // The last-scan date and the settings store are saved only after the serialization
                // succeeded.
                global::zeus.Properties.Settings.Default.MAIN_LastScanDate = DateTime.Now;
                global::zeus.Properties.Settings.Default.Save();

                Log.Write("SaveSettings End");
            }
        }
        #endregion

        //--------------------------------------------------------------------------------//
        #region  manual add
        private void ManualAddImage()
        {
            // Adds every raw file found directly in one chosen folder, not in its subfolders, in
            // the order Directory.GetFiles returns them.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            string[] files = Directory.GetFiles(fbd.SelectedPath);

            string shortfilename;
            foreach (string file in files)
            {
                // CompareTo is case-sensitive, so only an extension written exactly as ".raw"
                // matches; a file ending in ".RAW" is skipped.
                if (Path.GetExtension(file).CompareTo(".raw") == 0)
                {
                    shortfilename = Path.GetFileNameWithoutExtension(file);
                    // The file name is split into a ten-character date part and a numeric index,
                    // and both go into the shared state that AddImage reads to build the key. For
                    // example, a name made of ten characters followed by "000042" sets
                    // MAIN_TodayImageIndex to 42. A name shorter than ten characters throws
                    // ArgumentOutOfRangeException, and a non-numeric remainder throws
                    // FormatException; either one ends the loop.
                    todayDate = shortfilename.Substring(0, 10);
                    global::zeus.Properties.Settings.Default.MAIN_TodayImageIndex = System.Convert.ToInt32(shortfilename.Substring(10));
                    this.AddImage(file);
                }
            }
        }
        #endregion add picture

        //--------------------------------------------------------------------------------//
        private void AddImage(object imageObject)
        {
            // Accepts either a MemoryStream holding an encoded image or a path to a raw file. The
            // key and index come from todayDate and MAIN_TodayImageIndex as they stand on entry,
            // and the index is advanced only when an item was actually added.
            Log.Write("AddImage Start");

            Image resizedImage = null;
            // ToString serves as the type test: MemoryStream does not override it, so it returns
            // its full type name, while a string returns its own text, the path.
            String type = imageObject.ToString();

            if (type.Equals("System.IO.MemoryStream"))
            {
                resizedImage = System.Drawing.Image.FromStream((Stream)imageObject);
            }
            else if (type.GetType().FullName.Equals("System.String"))
            {
                // Any input that is not a MemoryStream reaches this branch, and its text is taken
                // as a raw file path. The header read here stays in the stMiiRawImgHeader field
                // and supplies the raw columns of the new item. A stream input leaves that field
                // as the previous raw file set it.
                if (MainForm.MIIDTGAPI_GatMiiRAWInfo(type, ref stMiiRawImgHeader) != (int)MIIDTGAPI_RC.UILRC_SUCCESS)
                {
                    Log.Write("AddImage : MIIDTGAPI_GatMiiRAWInfo fail.");
                    Log.Write("AddImage End");

                    MessageBox.Show("MIIDTGAPI_GatMiiRAWInfo() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The raw image is scaled to fit a thumbNailSize square; a null result means it
                // could not be read, and nothing is added.
                resizedImage = this.MiiRawResized(type, stMiiRawImgHeader, (uint)thumbNailSize, (uint)thumbNailSize);

                if (resizedImage == null)
                {
                    Log.Write("AddImage : MiiRawResized fail.");
                    Log.Write("AddImage End");

                    MessageBox.Show(MDLocalize.GetString("Msg_NoScannedImage"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // "D6" pads the index to six digits, so index 42 gives "000042" and the key is
            // todayDate followed by those six digits. The same key names the image in
            // thumbnailImageList and the item, which is how SaveSettings later finds the bitmap.
            // Two images added with the same date and index would share a key.
            String key = todayDate + global::zeus.Properties.Settings.Default.MAIN_TodayImageIndex.ToString("D6");
            String imageIndex = global::zeus.Properties.Settings.Default.MAIN_TodayImageIndex.ToString("D6");

            // The scaled 32-bit ARGB copy is kept without a border; the bordered version drawn
            // from it below is what the list shows. Both lists grow by one here, which keeps their
            // positions aligned.
            this.original_thumbnailArrayList.Add(MDUtilities.imageResize(resizedImage, thumbNailSize, thumbNailSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb,
                System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic,
                System.Drawing.Drawing2D.SmoothingMode.HighQuality,
                System.Drawing.Drawing2D.PixelOffsetMode.HighQuality));

            thumbnailImageList.Images.Add(key, GetThumbNail((Bitmap)original_thumbnailArrayList[original_thumbnailArrayList.Count - 1], thumbNailSize, thumbNailSize, thumbBorderColor, resizedImage.Width, resizedImage.Height, 0));
            // The source image is disposed only after both copies were drawn from it; its width
            // and height were passed to GetThumbNail before that.
            resizedImage.Dispose();

            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
            DateTimeFormatInfo dtfi = ci.DateTimeFormat;
            dtfi.ShortDatePattern = "yyyy-MM-dd";
            dtfi.ShortTimePattern = "h:mm:ss tt";

            // The processing columns come from the current settings, so a new image takes the
            // adjustments in force when it is added. Smoothing values fall back to "0" and "False"
            // unless functionneed.texturesmppthing is 1, and the filter falls back to "0" unless
            // functionneed.filters is 1. The ICC profile name is decoded from the header's byte
            // array with the system default encoding, and the last value is -1 as text.
            ListViewItem imageItem = this.NewListViewItem(key,
                global::zeus.Properties.Settings.Default.AP_SETTING_FILE_VERSION,
                imageIndex,
                todayDate,
                key,
                stMiiRawImgHeader.wDepth.ToString(),
                stMiiRawImgHeader.wFormat.ToString(),
                stMiiRawImgHeader.dwRowBytes.ToString(),
                stMiiRawImgHeader.dwWidth.ToString(),
                stMiiRawImgHeader.dwHeight.ToString(),
                stMiiRawImgHeader.XResolution.ToString(),
                stMiiRawImgHeader.YResolution.ToString(),
                global::zeus.Properties.Settings.Default.IP_GENERAL_Brightness.ToString(),
                global::zeus.Properties.Settings.Default.IP_GENERAL_Contrast.ToString(),
                functionneed.texturesmppthing == 1 ? global::zeus.Properties.Settings.Default.IP_CLOTH_SmoothingStrength.ToString() : "0",
                functionneed.texturesmppthing == 1 ? global::zeus.Properties.Settings.Default.IP_CLOTH_SmoothingPreserveDetail.ToString() : "False",
                functionneed.filters == 1 ? global::zeus.Properties.Settings.Default.IP_CLOTH_Filter.ToString() : "0",
                global::zeus.Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString(),
                global::zeus.Properties.Settings.Default.IP_GENERAL_Rotate.ToString(),
                System.Text.Encoding.Default.GetString(stMiiRawImgHeader.szICCProfileFilename),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_00.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_01.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_02.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_03.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_04.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_10.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_11.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_12.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_13.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_14.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_20.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_21.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_22.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_23.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_24.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_30.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_31.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_32.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_33.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_34.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_40.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_41.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_42.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_43.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_44.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Input.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Scale.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_Custom_Offset.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_USM_MASK.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_USM_STRENGTH.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_USM_DARK.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_USM_THRESHOLD.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_USM_LIGHT.ToString(),

                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_GB_MASK.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_GB_STRENGTH.ToString(),
                global::zeus.Properties.Settings.Default.IP_CLOTH_Filter_GB_THRESHOLD.ToString(),

                Convert.ToSingle(-1).ToString());


            this.thumbnailView.Items.Add(imageItem);

            // Rebuilding the group tables after the add places the new item into its creation-date
            // group.
            this.UpdateThumbnailView();

            // Scrolls to the item just appended, which is the last one in Items.
            thumbnailView.Items[thumbnailView.Items.Count - 1].EnsureVisible();

            // Advancing the index means the next image of the same date gets the next number; the
            // value reaches disk when Settings.Default.Save is next called, as in SaveSettings.
            ++global::zeus.Properties.Settings.Default.MAIN_TodayImageIndex;

            Log.Write("AddImage End");
        }

        //--------------------------------------------------------------------------------//
        private void UpdateThumbnailView()
        {
            // ListView groups need Windows XP or later, so on older systems no tables are built
            // and groupTables stays as it was.
            if (isRunningXPOrLater)
            {
                // Builds one group table per column from scratch, so SetGroups can switch to any
                // column without rescanning the items; afterwards the view is grouped by creation
                // date.
                this.groupTables = new Hashtable[this.thumbnailView.Columns.Count];

                for (int columnIdx = 0; columnIdx < this.thumbnailView.Columns.Count; columnIdx++)
                {
                    this.groupTables[columnIdx] = CreateGroupsTable(columnIdx);
                }

                SetGroups(IMAGEPROPERTY.CREATE_DATE);
            }
        }
        //--------------------------------------------------------------------------------//
        private void ShowImage(Image img)
        {
            // The swap is posted with BeginInvoke so the picture box is changed on the UI thread;
            // this method returns, and logs its end, before the delegate runs. A null image leaves
            // the current preview alone.
            Log.Write("ShowImage Start");

            if (img != null)
            {
                this.BeginInvoke((System.Action)delegate()
                {
                // The previous preview image is disposed before the new one is assigned, so img
                // now belongs to the picture box and is disposed by the next call.
                if (this.naviPicBox.Image != null)
                {
                    this.naviPicBox.Image.Dispose();
                    this.naviPicBox.Image = null;
                }
                this.naviPicBox.Image = img;
                });
            }

            Log.Write("ShowImage End");
        }

        //--------------------------------------------------------------------------------//
        private void SetGroups(IMAGEPROPERTY column)
        {
            // Replaces all groups with the ones prepared for this column by the last
            // UpdateThumbnailView call. An item whose text has no entry in that table gets a null
            // group.
            this.thumbnailView.Groups.Clear();

            Hashtable table = this.groupTables[(int)column];

            ListViewGroup[] arrGroup = new ListViewGroup[table.Count];
            table.Values.CopyTo(arrGroup, 0);
            // Groups are sorted in descending order with ListViewGroupSorter before being added,
            // because the ListView shows groups in the order of its collection.
            Array.Sort(arrGroup, new ListViewGroupSorter(SortOrder.Descending));
            this.thumbnailView.Groups.AddRange(arrGroup);

            foreach (ListViewItem item in this.thumbnailView.Items)
            {
                // The Hashtable is keyed by the sub-item text, so every item with the same text
                // lands in the same group.
                String subKey = item.SubItems[(int)column].Text;
                item.Group = (ListViewGroup)table[subKey];
            }
        }
        //--------------------------------------------------------------------------------//
        private Hashtable CreateGroupsTable(int column)
        {
            // Builds one left-aligned group for each distinct text in the given column, using the
            // text as both key and header. Repeats of a text are skipped by the Contains check,
            // and an empty view gives an empty table.
            Hashtable table = new Hashtable();

            foreach (ListViewItem item in this.thumbnailView.Items)
            {
                String subKey = item.SubItems[column].Text;

                if (!table.Contains(subKey))
                {
                    table.Add(subKey, new ListViewGroup(subKey, HorizontalAlignment.Left));
                }
            }
            return table;
        }

        //--------------------------------------------------------------------------------//
        private void thumbnailView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Toggles the sort order. A click switches to Ascending when the view is Descending
            // or, on XP or later, when a column other than the last one is clicked; otherwise it
            // switches to Descending. So three clicks on a newly chosen column give Ascending,
            // Descending, Ascending. On older systems the column is not compared, and every click
            // just flips the order.
            Log.Write("thumbnailView_ColumnClick Start");

            //Determine whether the column is the same as the last column clicked.
            if (this.thumbnailView.Sorting == SortOrder.Descending || ((isRunningXPOrLater && e.Column != this.groupColumn)))
            {
                //Set the sort order to ascending when using a new column.
                this.thumbnailView.Sorting = SortOrder.Ascending;
            }
            else
            {
                //Set the sort order to descending when using the same column.
                this.thumbnailView.Sorting = SortOrder.Descending;
            }

            // groupColumn remembers the clicked column for the next comparison.
            this.groupColumn = e.Column;

            //Set Groups for Windows XP
            if (isRunningXPOrLater)
            {
                // The column index is cast straight to IMAGEPROPERTY, which assumes the view's
                // columns follow the enum order. It also indexes groupTables, which has one entry
                // per column.
                this.SetGroups((IMAGEPROPERTY)(e.Column));
            }

            Log.Write("thumbnailView_ColumnClick End");
        }

        //--------------------------------------------------------------------------------//
        #region export
        private void exportSettingButton_Click(object sender, EventArgs e)
        {
            Log.Write("exportSettingButton_Click Start");

            // Only an OK result refreshes the export button's tooltip with the selected-item count
            // and the format now chosen; a cancel leaves the tooltip as it was.
            DialogResult result = exportForm.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                ttTip.SetToolTip(exportBtn, String.Format(MDLocalize.GetString("ToolTip_Export"), thumbnailView.SelectedItems.Count, exportForm.GetCurrentFormat()));
            }

            Log.Write("exportSettingButton_Click End");
        }

        //--------------------------------------------------------------------------------//
        public void ProgressCallbackfunc(int value)
        {
            // Passed to both native libraries as their progress handler; it only forwards the
            // value to the progress form.
            this.progressform.Setprogressvalue(value);
        }

        public int MiidtgapiXferCallbackfunc(ref ACQ_IMAGEMEMXFER stXfer)
        {
            // Forwards the transfer structure from the acquisition library to APPIPAPI_Xfer,
            // together with the progress handler, and returns its code unchanged.
            return APPIPAPI_Xfer(ref stXfer, ProgressCallbackfunc);
        }

        // The native libraries keep the export's callbacks after exportBtn_Click returns, so the
        // form holds them and the garbage collector leaves them alone.
        private ProgressCallback progressCallback;
        private MiidtgapiImageXferCallback imgXferCallback;

        private void exportBtn_Click(object sender, EventArgs e)
        {
            // Exports the selected items one by one in list order. It stops at the first item that
            // cannot be named, whose target file already exists, or that fails to save. Items
            // exported before a stop stay exported and are still listed in the summary.
            Log.Write("exportBtn_Click Start");

            List<String> exportedFileNameList = new List<string>();
            List<String> exportedFilePathList = new List<string>();
            String rawFilePath = null;
            String exportFilePath = null;
            String tmpFilePath = null;
            int count = 0;
            int ret = 0;
            int scancnt = 0;

            // The progress form is shown only when Ini.isshowexportprogress is set, but it is
            // updated and hidden in either case; the main form is disabled for the whole export.
            if (Ini.isshowexportprogress)
                this.progressform.Show();

            progressform.Setscancount(scancnt, thumbnailView.SelectedItems.Count);
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            // These delegates are passed to native code and are held in the form's fields.
            progressCallback = new ProgressCallback(this.ProgressCallbackfunc);
            APPIPAPI_SetProgressCallBack(progressCallback);

            ACQ_IMAGEINFO si = new ACQ_IMAGEINFO();
            ACQ_SETUPMEMXFER stsmx = new ACQ_SETUPMEMXFER();
            imgXferCallback = new MiidtgapiImageXferCallback(this.MiidtgapiXferCallbackfunc);
            // The acquisition library gets the transfer callback, which routes its image data
            // through MiidtgapiXferCallbackfunc into the processing library; both libraries get
            // the same progress handler.
            MIIDTGAPI_ImageXferCallBack(imgXferCallback);

            MIIDTGAPI_SetProgressCallBack(progressCallback);

            foreach (ListViewItem item in this.thumbnailView.Items)
            {
                if (item.Selected == false)
                {
                    continue;
                }

                // The counter is advanced before work starts, so with three items selected the
                // progress form shows 1 of 3 while the first selected item is exported.
                this.progressform.Setscancount(++scancnt, thumbnailView.SelectedItems.Count);
                rawFilePath = getrawfilename(item);

                // The export form supplies the target name. A null name or an existing file ends
                // the whole export with a warning instead of skipping that item, so no existing
                // file is overwritten.
                exportFilePath = exportForm.GetCurrentFileName();
                if (exportFilePath == null)
                {
                    MessageBox.Show(MDLocalize.GetString("Msg_GetFileNameError"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }

                //file exist?
                if (File.Exists(exportFilePath))
                {
                    MessageBox.Show(MDLocalize.GetString("Msg_FileExistSetAnother"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }

                //folder exist?
                if (!Directory.Exists(exportFilePath))
                {
                    // Directory.Exists is given the full target file path, and the target's parent
                    // folder is created; CreateDirectory does nothing when that folder already
                    // exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(exportFilePath));
                }

                // The ICC profile name stored in the item is handed to the acquisition library,
                // with a flag set by whether that text is empty.
                if (String.IsNullOrEmpty(item.SubItems[(int)IMAGEPROPERTY.ICCPROFILEFILENAME].Text))
                    MIIDTGAPI_SetICCProfileFilename(true, item.SubItems[(int)IMAGEPROPERTY.ICCPROFILEFILENAME].Text);
                else
                    MIIDTGAPI_SetICCProfileFilename(false, item.SubItems[(int)IMAGEPROPERTY.ICCPROFILEFILENAME].Text);

                // Items whose processing settings changed go through the processing library first;
                // other items are saved straight from the raw file. The last argument of
                // MIIDTGAPI_SaveImage is true on the processed path and false on the direct path.
                if (this.isItemipchanged(item))
                {
                    // The item's settings are copied into the ipseting field, and APPIPAPI_EXPORT
                    // then processes the raw file with them.
                    this.prepareIPsettingsforprocessing(item, ref ipseting, false);

                    ret = APPIPAPI_EXPORT(rawFilePath, ipseting);

                    // The image and memory description of the processed result is read from the
                    // processing library and handed to the acquisition library, so the save that
                    // follows uses the processed data's layout.
                    APPIPAPI_GetXferImgInfo(ref si);
                    APPIPAPI_GetXferMemInfo(ref stsmx);

                    MIIDTGAPI_SetXferImgInfo(si);
                    MIIDTGAPI_SetXferMemInfo(stsmx);

                    // JPEG 2000 is written in two steps: a temporary BMP is saved, then the
                    // external converter turns it into the target file and deletes the BMP
                    // ("-AutoDel:on").
                    // A failed processing (ret not 1) saves nothing and stops the export below.
                    if (ret == (int)APPIP_RC.APPIP_RC_SUCCESS && global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue == (int)FORMAT.JPEG2K)
                    {
                        FORMAT tempformat = (FORMAT)global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue;
                        global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue = (int)FORMAT.BMP;
                        tmpFilePath = exportForm.GetCurrentFileName();
                        // The temporary name inserts "tmp" before the extension in the same
                        // folder, so a name "scan.bmp" becomes "scantmp.bmp".
                        tmpFilePath = Path.Combine(Path.GetDirectoryName(tmpFilePath), Path.GetFileNameWithoutExtension(tmpFilePath) + "tmp" + Path.GetExtension(tmpFilePath));
                        ret = MIIDTGAPI_SaveImage(rawFilePath, tmpFilePath, exportForm.GetFormattoACQFFvalue(), true);
                        // The format setting is restored right after the save, whether or not the
                        // save succeeded, so the JPEG 2000 choice is kept.
                        global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue = (int)tempformat;
                        if (ret == (int)MIIDTGAPI_RC.UILRC_SUCCESS)
                        {
                            Process p = new Process();
                            ProcessStartInfo mypsi = new ProcessStartInfo();
                            mypsi.WindowStyle = ProcessWindowStyle.Hidden;
                            mypsi.FileName = exportForm.J2kpath;
                            mypsi.Arguments = String.Format("-fOri:\"{0}\" -fTar:\"{1}\" -AutoDel:on", tmpFilePath, exportFilePath);
                            p.StartInfo = mypsi;
                            // The converter is started without waiting for it, and disposing the
                            // Process only releases its handle. ret here is the code of the
                            // temporary BMP save, so the target can be counted as exported below
                            // before the converter has written it.
                            p.Start();
                            p.Dispose();
                        }
                    }
                    else if (ret == (int)APPIP_RC.APPIP_RC_SUCCESS)
                    {
                        ret = MIIDTGAPI_SaveImage(rawFilePath, exportFilePath, exportForm.GetFormattoACQFFvalue(), true);
                    }

                    // The processing library's transfer is aborted after every processed item,
                    // whatever the save returned.
                    APPIPAPI_AbortXfer();
                }
                else
                {
                    // Same two-step JPEG 2000 path as in the processed branch, but saving directly
                    // from the raw file.
                    if (global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue == (int)FORMAT.JPEG2K)
                    {
                        FORMAT tempformat = (FORMAT)global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue;
                        global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue = (int)FORMAT.BMP;
                        tmpFilePath = exportForm.GetCurrentFileName();
                        tmpFilePath = Path.Combine(Path.GetDirectoryName(tmpFilePath), Path.GetFileNameWithoutExtension(tmpFilePath) + "tmp" + Path.GetExtension(tmpFilePath));
                        ret = MIIDTGAPI_SaveImage(rawFilePath, tmpFilePath, exportForm.GetFormattoACQFFvalue(), false);
                        global::zeus.Properties.Settings.Default.EXPORT_FileFormatValue = (int)tempformat;
                        if (ret == (int)MIIDTGAPI_RC.UILRC_SUCCESS)
                        {
                            Process p = new Process();
                            ProcessStartInfo mypsi = new ProcessStartInfo();
                            mypsi.WindowStyle = ProcessWindowStyle.Hidden;          //j2k converstion process
                            mypsi.FileName = exportForm.J2kpath;
                            mypsi.Arguments = String.Format("-fOri:\"{0}\" -fTar:\"{1}\" -AutoDel:on", tmpFilePath, exportFilePath);
                            p.StartInfo = mypsi;
                            p.Start();
                            p.Dispose();
                        }
                    }
                    else
                    {
                        ret = MIIDTGAPI_SaveImage(rawFilePath, exportFilePath, exportForm.GetFormattoACQFFvalue(), false);
                    }
                }

                // On success, the export form advances to its next name, and the image name and
                // path are recorded for the summary. On failure, any file already at the target
                // path is deleted and the loop stops without advancing the name.
                if (ret == (int)MIIDTGAPI_RC.UILRC_SUCCESS)
                {
                    exportForm.GetNextFileName();
                    exportedFileNameList.Add(item.SubItems[(int)IMAGEPROPERTY.IMAGE_NAME].Text);
                    exportedFilePathList.Add(exportFilePath);
                }
                else
                {
                    if (File.Exists(exportFilePath))
                    {
                        File.Delete(exportFilePath);
                    }
                    break;
                }


            }

            // Runs on every exit from the loop, whether it finished or broke off.
            this.Enabled = true;
            this.progressform.Hide();
            this.Cursor = Cursors.Default;


            // With several items selected, all but the first selected item in list order are
            // deselected, so one item stays selected after the export.
            if (thumbnailView.SelectedItems.Count > 1)
            {
                foreach (ListViewItem item in this.thumbnailView.Items)
                {
                    if (item.Selected)
                    {
                        if (count != 0)
                        {
                            item.Selected = false;
                        }
                        count++;
                    }
                }
            }

            // The summary is shown only when at least one file was written; its folder line uses
            // the directory of the first exported path, even if later files went elsewhere.
            if (exportedFileNameList.Count != 0)
            {
                String message = String.Format(MDLocalize.GetString("Msg_ExportLocation"), Path.GetDirectoryName(exportedFilePathList[0]));
                message += String.Format("\r\n\r\n");

                count = 0;
                for (; count < exportedFileNameList.Count; ++count)
                {
                    message += String.Format(MDLocalize.GetString("Msg_ExportToFile"),
                        exportedFileNameList[count], Path.GetFileName(exportedFilePathList[count]));
                    message += String.Format("\r\n");
                }

                message += String.Format("\r\n");
                message += String.Format(MDLocalize.GetString("Msg_TotalExportCount"), exportedFileNameList.Count);
                message += String.Format("\r\n");

                // The information box is shown inside a CenterDialog created for this form and
                // disposed right after it closes.
                using (CenterDialog d = new CenterDialog(this))
                {
                    MessageBox.Show(message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            Log.Write("exportBtn_Click End");
        }
        #endregion export
        //--------------------------------------------------------------------------------//
        //keyboard shortcut.

        private void MainForm_KeyDown(Object sender, KeyEventArgs e)
        {
            // Ctrl with the numeric keypad plus or minus calls the zoom button handlers directly,
            // with null sender and arguments; the main-keyboard plus and minus are different Keys
            // values and do nothing here.
            if (e.Control)
            {
                if (e.KeyCode.Equals(Keys.Add))
                {
                    zoominBtn_Click(null, null);
                }
                if (e.KeyCode.Equals(Keys.Subtract))
                {
                    zoomoutBtn_Click(null, null);
                }
            }
        }
        //--------------------------------------------------------------------------------//
        private void thumbnailView_KeyDown(object sender, KeyEventArgs e)
        {
            Log.Write("thumbnailView_KeyDown Start");

            // Ctrl+A selects every item and refreshes the export tooltip with the new count.
            if (e.Control && e.KeyCode == Keys.A)
            {
                foreach (ListViewItem item in this.thumbnailView.Items)
                {
                    item.Selected = true;
                }

                ttTip.SetToolTip(exportBtn, String.Format(MDLocalize.GetString("ToolTip_Export"), thumbnailView.SelectedItems.Count, exportForm.GetCurrentFormat()));
            }
            //remove selected picture
            else if (e.KeyCode == Keys.Delete)
            {
                // Each selected item is passed to deleteselectedimages by its current Index, and
                // isdeleted records whether anything was selected.
                bool isdeleted = false;

                foreach (ListViewItem item in this.thumbnailView.Items)
                {
                    if (!item.Selected)
                        continue;

                    isdeleted = true;
                    this.deleteselectedimages(item.Index);
                }

                if (isdeleted)
                {
                    // After a deletion, the preview and the image view are cleared, and a full
                    // collection with pending finalizers is forced so the released bitmaps are
                    // freed at once.
                    this.naviPicBox.Image = null;
                    this.imageViewPicBox.initparam();
                    this.imageViewPicBox.Refresh();

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                // Settings are saved on every Delete key press, even when nothing was selected, so
                // the file matches the remaining list.
                this.SaveSettings();
            }


            Log.Write("thumbnailView_KeyDown End");
        }

        //--------------------------------------------------------------------------------//
        private int CalculateCropArea(MouseEventArgs e)
        {
            // Turns a point in the navigation preview into a crop rectangle of at most 1000 by
            // 1000 pixels in raw-image coordinates, stored in rectCropArea. Returns -1 when there
            // is no preview or no selection, -2 when the point lies outside the drawn image, 2
            // when the new rectangle equals the previous one, and 1 when it changed. Once past the
            // first two returns, rectCropArea is always rewritten.
            Log.Write("CalculateCropArea Start");

            // Check that you have an image.
            if (naviPicBox.Image == null || thumbnailView.SelectedItems.Count == 0)
            {
                Log.Write("CalculateCropArea End");
                return -1;
            }

            ListViewItem item = thumbnailView.SelectedItems[0];
            if (item == null)
            {
                Log.Write("CalculateCropArea End");
                return -1;
            }

            int cropWidth = 1000;
            int cropHeight = 1000;
            // Rotations 1 and 3 swap width and height, as quarter turns do, so the crop is first
            // computed in the rotated frame the preview shows. Rotation, width or height text that
            // is not a number throws FormatException.
            int rotation = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text);
            int imageWidth = int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text);
            int imageHeight = int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text);
            // The previous rectangle is kept so the result can tell whether anything changed.
            Rectangle tempRect = rectCropArea;
            int swap = imageWidth;

            if (rotation == 1 || rotation == 3)
            {
                imageWidth = imageHeight;
                imageHeight = swap;
            }

            System.Drawing.Size picBoxSize = naviPicBox.Size;
            // The drawn image's width and height are clamped to at least 1 because they are
            // divisors below.
            Rectangle imageRect = new Rectangle((int)naviPic_ImgRect.X, (int)naviPic_ImgRect.Y,
                (int)naviPic_ImgRect.Width < 1 ? 1 : (int)naviPic_ImgRect.Width,
                (int)naviPic_ImgRect.Height < 1 ? 1 : (int)naviPic_ImgRect.Height);

            if (e == null)
            {
                // Without mouse arguments, the point defaults to the drawn image's top-left
                // corner, so with a centered preview the crop lands at the image's top-left.
                e = new MouseEventArgs(MouseButtons.Left, 1, imageRect.X, imageRect.Y, 0);
            }

            // Don't crop if the mouse is not in the picture.
            if ((e.X < imageRect.X) || (e.X > imageRect.X + imageRect.Width) ||
                (e.Y < imageRect.Y) || (e.Y > imageRect.Y + imageRect.Height))
            {
                Log.Write("CalculateCropArea End");
                return -2;
            }

            // The point is measured from the left and top of an image assumed to be centered in
            // the picture box, then scaled to raw pixels. Example: a 400-pixel-wide box showing a
            // 300-pixel-wide image, clicked at X 200, gives 200 - 50 = 150; for a 3000-pixel-wide
            // raw image that becomes 150 * 3000 / 300 = 1500.
            int centerX = Math.Abs(e.X - (picBoxSize.Width - imageRect.Width) / 2);
            int centerY = Math.Abs(e.Y - (picBoxSize.Height - imageRect.Height) / 2);

            // map the clicked point from the preview to image coordinates
            centerX = centerX * imageWidth / imageRect.Width;
            centerY = centerY * imageHeight / imageRect.Height;

            // An image no wider than the crop is taken at full width less one pixel. Otherwise the
            // crop is centered on the point and pushed inside near either edge. Continuing the
            // example, 1500 is more than 500 from both edges, so X = 1000 and the width is 1000.
            if (cropWidth >= imageWidth)
            {
                rectCropArea.X = 0;
                rectCropArea.Width = imageWidth - 1;
            }
            else
            {
                if (centerX <= cropWidth / 2)
                {
                    rectCropArea.X = 0;
                }
                else if (imageWidth - centerX < cropWidth / 2)
                {
                    rectCropArea.X = imageWidth - cropWidth;
                }
                else
                {
                    rectCropArea.X = centerX - cropWidth / 2;
                }
                rectCropArea.Width = cropWidth;
            }

            // Vertical placement follows the same rules as horizontal placement.
            if (cropHeight >= imageHeight)
            {
                rectCropArea.Y = 0;
                rectCropArea.Height = imageHeight - 1;
            }
            else
            {
                if (centerY <= cropHeight / 2)
                {
                    rectCropArea.Y = 0;
                }
                else if (imageHeight - centerY < cropHeight / 2)
                {
                    rectCropArea.Y = imageHeight - cropHeight;
                }
                else
                {
                    rectCropArea.Y = centerY - cropHeight / 2;
                }
                rectCropArea.Height = cropHeight;
            }

            // Keeps the right and bottom edges at least one pixel inside the image. A crop pushed
            // against the right edge, at X = width - 1000, loses one pixel here and becomes 999
            // wide.
            if (rectCropArea.X + rectCropArea.Width >= imageWidth)
            {
                rectCropArea.Width = imageWidth - rectCropArea.X - 1;
            }
            if (rectCropArea.Y + rectCropArea.Height >= imageHeight)
            {
                rectCropArea.Height = imageHeight - rectCropArea.Y - 1;
            }

            // map the crop area back to the unrotated raw image
            if (rotation != 0)
            {
                // Converts the rectangle from the rotated frame back to raw coordinates and swaps
                // the dimensions back for rotations 1 and 3. Example for rotation 1 with a 3000 by
                // 2000 raw image: the rotated frame is 2000 wide, and a crop at X 500, Y 1000,
                // 1000 by 1000, maps to X 1000 and Y 2000 - 500 - 1000 = 500.
                Rectangle rotatedRect = rectCropArea;
                swap = imageWidth;

                if (rotation == 1)
                {
                    rectCropArea.X = rotatedRect.Y;
                    rectCropArea.Y = imageWidth - rotatedRect.X - rotatedRect.Width;
                    rectCropArea.Width = rotatedRect.Height;
                    rectCropArea.Height = rotatedRect.Width;
                    imageWidth = imageHeight;
                    imageHeight = swap;
                }
                else if (rotation == 2)
                {
                    // Rotation 2 mirrors the rectangle in both axes, and the dimensions stay as
                    // they are.
                    rectCropArea.X = imageWidth - rectCropArea.X - rectCropArea.Width;
                    rectCropArea.Y = imageHeight - rectCropArea.Y - rectCropArea.Height;
                }
                else if (rotation == 3)
                {
                    rectCropArea.X = imageHeight - rotatedRect.Y - rotatedRect.Height;
                    rectCropArea.Y = rotatedRect.X;
                    rectCropArea.Width = rotatedRect.Height;
                    rectCropArea.Height = rotatedRect.Width;
                    imageWidth = imageHeight;
                    imageHeight = swap;
                }

                // The edge clamp is repeated against the raw dimensions.
                if (rectCropArea.X + rectCropArea.Width >= imageWidth)
                {
                    rectCropArea.Width = imageWidth - rectCropArea.X - 1;
                }
                if (rectCropArea.Y + rectCropArea.Height >= imageHeight)
                {
                    rectCropArea.Height = imageHeight - rectCropArea.Y - 1;
                }
            }

            if (rectCropArea.Equals(tempRect))
            {
                Log.Write("CalculateCropArea End");
                return 2; // same value 
            }

            Log.Write("CalculateCropArea End");
            return 1;
        }
    }
}
