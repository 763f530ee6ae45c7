/*
 * Builds processed previews and thumbnails for the images listed in thumbnailView, and keeps the
 * navigator and main view in step with them. Each page's processing settings live as text in its
 * ListViewItem's sub items, indexed by IMAGEPROPERTY. IPProcessing clones a page image, fills the
 * shared ipseting from those sub items through prepareIPsettingsforprocessing, hands the locked
 * pixels to APPIPAPI_PREVIEW and rotates the result. The Update methods then place that result in
 * thumbnailImageList, naviPicBox and imageViewPicBox. resetBtn_Click rewrites the sub items from
 * Properties.Settings defaults and reloads the controls. The geometry helpers scale page and view
 * rectangles into naviPicBox coordinates, and the form adds Help and About entries to its system
 * menu.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NTwain;
using NTwain.Data;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;

namespace zeus
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns a new processed bitmap that the caller owns, or null when there is no item, no
        /// source image, an unsupported pixel format, or any exception. ori_img itself is not
        /// changed, because the work is done on a clone. If item is null and isusingSelectedItems
        /// is true, the first selected thumbnail supplies the settings; if item is null otherwise,
        /// nothing is done. isthumbnail is passed on to prepareIPsettingsforprocessing, which
        /// switches off smoothing and filtering for thumbnails.
        /// </summary>
        public Image IPProcessing(ListViewItem item, Image ori_img, bool isthumbnail, bool isusingSelectedItems = false)
        {
            Log.Write("IPProcessing Start");
            if (item == null)
            {
                if (!isusingSelectedItems)
                {
                    Log.Write("IPProcessing End : !isusingSelectedItems");
                    return null;
                }

                if (thumbnailView.SelectedItems.Count <= 0)
                {
                    Log.Write("IPProcessing End : thumbnailView.SelectedItems.Count <= 0");
                    return null;
                }

                item = thumbnailView.SelectedItems[0];
            }

            if (ori_img == null)
            {
                Log.Write("IPProcessing End : ori_img is null");
                return null;
            }

            Bitmap bmp = null;
            try
            {
                // Image.Clone on a Bitmap yields a Bitmap, so the cast holds for bitmap input. The
                // ReadWrite lock below lets the processing call change this copy's pixels while
                // ori_img stays as it was.
                bmp = (Bitmap)ori_img.Clone();

                // Only three pixel layouts are passed on: 24-bit as BGR colour, 32-bit ARGB as BGR
                // plus a fourth byte, and 8-bit indexed as single-plane gray. Any other format,
                // for example 1-bit or 32bppPArgb, ends in the default branch, which releases the
                // clone and returns null.
                APPIP_IMAGEFORMAT image_format = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
                APPIP_IMAGETYPE image_type = APPIP_IMAGETYPE.APPIP_IT_Color;
                switch (bmp.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        image_format = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
                        image_type = APPIP_IMAGETYPE.APPIP_IT_Color;
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        image_format = APPIP_IMAGEFORMAT.APPIP_IF_BGR0;
                        image_type = APPIP_IMAGETYPE.APPIP_IT_Color;
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                        image_format = APPIP_IMAGEFORMAT.APPIP_IF_PLANAR;
                        image_type = APPIP_IMAGETYPE.APPIP_IT_Gray;
                        break;
                    default:
                        Log.Write(string.Format("IPProcessing End : bmp.PixelFormat is {0}", bmp.PixelFormat));
                        bmp.Dispose();
                        return null;
                }

                // The lock must be released by UnlockBits before RotateFlip or returning bmp; if
                // APPIPAPI_PREVIEW throws, the catch disposes the clone and returns null.
                System.Drawing.Imaging.BitmapData BmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
                // Fills the form-level ipseting from the item's sub items, and that same struct is
                // passed to APPIPAPI_PREVIEW. Sub item text that does not convert throws here and
                // ends in the catch below.
                prepareIPsettingsforprocessing(item, ref ipseting, isthumbnail);
                Log.Write(string.Format("IPProcessing : APPIPAPI_PREVIEW Start"));
                // Stride can be larger than Width times the bytes per pixel, because GDI+ pads
                // rows to four bytes. For example, a 24-bit image 101 pixels wide has Width 101
                // and Stride 304. VerticalResolution is truncated to a whole number, so 299.9 dpi
                // is passed as 299.
                APPIPAPI_PREVIEW(BmpData.Scan0, (uint)BmpData.Width, (uint)BmpData.Height, (uint)BmpData.Stride, (uint)BmpData.PixelFormat, (ushort)image_format, (ushort)image_type, (uint)bmp.VerticalResolution, ipseting);
                Log.Write(string.Format("IPProcessing : APPIPAPI_PREVIEW End"));
                bmp.UnlockBits(BmpData);
                // The stored value is cast straight to RotateFlipType: 0 leaves the image as it
                // is, 1 turns it 90 degrees clockwise, 2 turns it 180 and 3 turns it 270. Values 1
                // and 3 swap width and height, and GetThumbNail and GetImageRectangleofNaviImg
                // swap the real size to match.
                int Rotate = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text);
                bmp.RotateFlip((RotateFlipType)Rotate);
                Log.Write("IPProcessing En");
                return bmp;
            }
            catch (Exception e)
            {
                // The clone is the only object this method created, so it is released here.
                // UpdateimageViewPicBoxImage treats the null result as nothing to show.
                if (bmp != null) bmp.Dispose();
                Log.Write(string.Format("IPProcessing End : {0}", e.Message));
                MessageBox.Show(e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        /// <summary>
        /// Refreshes both views of one page after its settings change, the thumbnail and navigator
        /// first and then the main view. The main view is processed from
        /// imageViewPicBox.realimage_backup rather than from the image on screen, so repeated
        /// changes start from the same source instead of building on earlier results. isthumbnail
        /// false keeps smoothing and filters on.
        /// </summary>
        public void IPProcessingOnSelectedItemOfMainFrom(ListViewItem item)
        {
            Log.Write("IPProcessingOnSelectedItemOfMainFrom Start");
            Updateselectedthumbnail(item);
            UpdateimageViewPicBoxImage(IPProcessing(item, imageViewPicBox.realimage_backup, false, false));
            Log.Write("IPProcessingOnSelectedItemOfMainFrom End");
        }

        /// <summary>
        /// Reprocesses the page's original thumbnail with thumbnail settings, frames it with
        /// GetThumbNail and stores it under the item's ImageKey. Any failure, such as a key missing
        /// from the list or a sub item that is not a number, is logged and shown in a message box.
        /// </summary>
        public void Updateselectedthumbnail(ListViewItem item)
        {
            Log.Write("Updateselectedthumbnail Start");
            try
            {
                // The same ImageKey indexes both thumbnailImageList and
                // original_thumbnailArrayList, so the two lists must stay in the same order. A
                // null result from IPProcessing goes into GetThumbNail, which returns null for a
                // null bitmap. Sub items 6 and 7 hold the real width and height, and 18 holds the
                // rotation.
                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)] = GetThumbNail((Bitmap)IPProcessing(item, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)], true, false), thumbNailSize, thumbNailSize, thumbBorderColor, int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text));
                // The navigator shows the entry read back from the image list, a new copy. It is
                // not the bitmap just built, and the copy it replaces is disposed.
                Image oldNaviImage = naviPicBox.Image;
                naviPicBox.Image = thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)];
                if (oldNaviImage != null) oldNaviImage.Dispose();
            }
            catch (Exception e)
            {
                Log.Write(string.Format("Updateselectedthumbnail End : {0}", e.Message));
                MessageBox.Show(e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Log.Write("Updateselectedthumbnail End");
        }

        /// <summary>
        /// Stores an image the caller has already built under imagekey and shows the list's entry
        /// in the navigator, with no processing or framing. A key that is not in the list gives
        /// index -1, and the resulting exception is reported in a message box.
        /// </summary>
        public void Updateselectedthumbnail(string imagekey, System.Drawing.Image image)
        {
            Log.Write(string.Format("Updateselectedthumbnail Start"));
            try
            {
                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(imagekey)] = image;
                naviPicBox.Image = thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(imagekey)];
            }
            catch (Exception e)
            {
                Log.Write(string.Format("Updateselectedthumbnail End : {0}", e.Message));
                MessageBox.Show(e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Log.Write("Updateselectedthumbnail End");
        }

        /// <summary>
        /// Takes ownership of image: the previous realimage is disposed and replaced, then the
        /// control repaints. A null image, which IPProcessing returns on any failure, leaves both
        /// the current picture and realimage_backup untouched.
        /// </summary>
        public void UpdateimageViewPicBoxImage(Image image)
        {
            Log.Write(string.Format("UpdateimageViewPicBoxImage Start"));
            if (image != null)
            {
                if (imageViewPicBox.realimage != null)
                {
                    imageViewPicBox.realimage.Dispose();
                    imageViewPicBox.realimage = null;
                }
                imageViewPicBox.realimage = image;
                imageViewPicBox.Refresh();
            }
            Log.Write(string.Format("UpdateimageViewPicBoxImage End"));
        }

        #region ip
        /// <summary>
        /// Resets every selected page to the stored defaults. Each item's sub items are rewritten,
        /// its thumbnail is rebuilt from the unprocessed original, and the controls are loaded from
        /// the new values, so with several pages selected they end up showing the last page's
        /// values. With exactly one page selected, the main view, navigator and zoom are reset as
        /// well. The lamp choice then goes back to the right lamp and is sent to the source if one
        /// is open.
        /// </summary>
        private void resetBtn_Click(object sender, EventArgs e)
        {
            Log.Write("resetBtn_Click Start");

            // itemSelectionChanged stays true for the whole loop when the selection is not exactly
            // one page. It is cleared after the loop whatever the count.
            if (thumbnailView.SelectedItems.Count != 1)
            {
                itemSelectionChanged = true;
            }

            foreach (ListViewItem item in thumbnailView.SelectedItems)
            {
                if (item.Selected)
                {
                    item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text = Properties.Settings.Default.IP_GENERAL_Brightness.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text = Properties.Settings.Default.IP_GENERAL_Contrast.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text = Properties.Settings.Default.IP_CLOTH_SmoothingStrength.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text = Properties.Settings.Default.IP_CLOTH_SmoothingPreserveDetail.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text = Properties.Settings.Default.IP_CLOTH_Filter.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text = Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString();
                    // Sub items 16 and 17 both get the filter intensity default;
                    // prepareIPsettingsforprocessing reads 16 for the luminosity filter and 17
                    // for every other filter.
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text = Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text = Properties.Settings.Default.IP_GENERAL_Rotate.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_00].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_00.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_01].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_01.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_02].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_02.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_03].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_03.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_04].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_04.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_10].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_10.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_11].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_11.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_12].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_12.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_13].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_13.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_14].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_14.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_20].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_20.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_21].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_21.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_22].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_22.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_23].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_23.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_24].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_24.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_30].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_30.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_31].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_31.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_32].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_32.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_33].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_33.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_34].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_34.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_40].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_40.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_41].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_41.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_42].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_42.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_43].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_43.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_44].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_44.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_INPUT].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Input.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_SCALE].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Scale.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_OFFSET].Text = Properties.Settings.Default.IP_CLOTH_Filter_Custom_Offset.ToString();
                    // The three PreviewCheck flags are global settings, not per-page sub items, so
                    // resetting any page turns them on for every page.
                    Properties.Settings.Default.IP_CLOTH_Filter_Custom_PreviewCheck = true;
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text = Properties.Settings.Default.IP_CLOTH_Filter_USM_MASK.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text = Properties.Settings.Default.IP_CLOTH_Filter_USM_STRENGTH.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text = Properties.Settings.Default.IP_CLOTH_Filter_USM_DARK.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text = Properties.Settings.Default.IP_CLOTH_Filter_USM_THRESHOLD.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text = Properties.Settings.Default.IP_CLOTH_Filter_USM_LIGHT.ToString();
                    Properties.Settings.Default.IP_CLOTH_Filter_USM_PreviewCheck = true;
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text = Properties.Settings.Default.IP_CLOTH_Filter_GB_MASK.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text = Properties.Settings.Default.IP_CLOTH_Filter_GB_STRENGTH.ToString();
                    item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text = Properties.Settings.Default.IP_CLOTH_Filter_GB_THRESHOLD.ToString();
                    // Sub item 57 is the zoom value; "-1" is the "fit" entry of the scale list,
                    // so a single-page reset puts scaletrackBar on "fit" in the loop below.
                    item.SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text = "-1";
                    Properties.Settings.Default.IP_CLOTH_Filter_GB_PreviewCheck = true;
                    // Setting a TrackBar Value outside its Minimum to Maximum range throws
                    // ArgumentOutOfRangeException, so the stored defaults must lie inside each
                    // control's range.
                    brightnessTrackBar.Value = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text);
                    brightnessNumberUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text;
                    contrastTrackBar.Value = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text);
                    contrastNumberUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text;
                    smoothingStrengthTrackBar.Value = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text);
                    smoothingStrengthnumericUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text;
                    smoothingPreserveDetailCheckBox.Checked = System.Convert.ToBoolean(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text);
                    // The preserve-detail box is hidden whenever the smoothing strength is 0. This
                    // matches prepareIPsettingsforprocessing, which sends cPreserveDetail 0 at
                    // that strength.
                    smoothingPreserveDetailCheckBox.Visible = (smoothingStrengthTrackBar.Value == 0) ? false : true;
                    try
                    {
                        // If the stored text does not convert to an int, the catch selects
                        // FILTER.NONE instead.
                        filterComboBox.SelectedValue = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text);
                    }
                    catch
                    {
                        filterComboBox.SelectedValue = FILTER.NONE;
                    }
                    FilterUIUpdate(item);

                    scalelabel.Text = MDLocalize.GetString("Scale_Fit");
                }
                // The thumbnail is rebuilt from the unprocessed original, without calling
                // IPProcessing, so the reset page shows no processing.
                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)] = GetThumbNail((Bitmap)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)], thumbNailSize, thumbNailSize, thumbBorderColor, int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text));
            }
            itemSelectionChanged = false;

            if (thumbnailView.SelectedItems.Count == 1)
            {
                // The navigator image is looked up by MAIN_SelectedImageKey, a stored setting, not
                // by the selected item's ImageKey. That setting must name the selected page for
                // the navigator to match it.
                naviPicBox.Image = thumbnailImageList.Images[Properties.Settings.Default.MAIN_SelectedImageKey];
                // The order matters. The view is reset first with the new rotation and scale -1,
                // then naviPic_ImgRect is computed, and only after that UpdateNaviCropRect runs,
                // because GetCropRectFofNaviImg offsets the crop rectangle by naviPic_ImgRect.
                // InitScalecontrol receives the fit scale that the reset has just worked out.
                imageViewPicBox.reset(System.Convert.ToInt32(thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text), System.Convert.ToSingle(thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text));
                naviPic_ImgRect = GetImageRectangleofNaviImg(thumbnailView.SelectedItems[0]);
                UpdateNaviCropRect();
                InitScalecontrol(imageViewPicBox.fitimagescalevalue);
                // Looks for the scale list entry whose text equals the stored value and moves
                // scaletrackBar to it. With no match, the trackbar keeps its current position.
                for (int i = 0; i < scaleoptionsAL.Count; i++)
                {
                    if (scaleoptionsAL[i].ToString() == thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text)
                    {
                        scaletrackBar.Value = i;
                        break;
                    }
                }

            }

            #region skip

            rightLampRadioBtn.Checked = true;

            // The one-value capability carries lampStatusNumber as it stands at this point, after
            // the right lamp radio button has been checked.
            TWOneValue v = new TWOneValue();
            v.Item = Convert.ToUInt32(lampStatusNumber);
            v.ItemType = ItemType.UInt16;

            // A TWAIN state of 4 or higher means a data source is open, which is the first state
            // in which its capabilities can be set. Below that, only the radio button changes.
            if (_twain.State >= 4)
            {
                // The capability id is the CAP_AUTOLAMPCONTROL_STR value cast to CapabilityId. The
                // using block disposes the capability once the set call returns.
                using (TWCapability capLampUp = new TWCapability((CapabilityId)CAP_AUTOLAMPCONTROL_STR.ICAP_LAMPUP_CONTROL, v))
                    _twain.CurrentSource.DGControl.Capability.MiiSetCurrent(capLampUp);
            }
            #endregion skip
            Log.Write("resetBtn_Click End");
        }

        private bool isItemipchanged(ListViewItem item)
        {
            // Returns true for every item without reading it.
            return true;
        }

        /// <summary>
        /// Builds a framed thumbnail canvas of at most imgWidth by imgHeight, never larger than the
        /// source bitmap, and draws the bitmap centred in it while keeping the page's real aspect
        /// ratio. realWidth and realHeight are the unrotated page size from the sub items; rotate 1
        /// or 3 swaps them because IPProcessing has already turned the bitmap 90 or 270 degrees.
        /// Returns null for a null bitmap, and also after a message box on any exception.
        /// </summary>
        private Image GetThumbNail(Bitmap bitmap, int imgWidth, int imgHeight, Color penColor, int realWidth, int realHeight, int rotate)
        {
            try
            {
                if (bitmap == null) return null;

                if (rotate == 1 || rotate == 3)
                {
                    int temp = realWidth;
                    realWidth = realHeight;
                    realHeight = temp;
                }

                // Clamping to the source size keeps small bitmaps from being enlarged. For
                // example, a limit of 100 with an 80 by 60 bitmap gives an 80 by 60 canvas.
                imgWidth = Math.Min(bitmap.Width, imgWidth);
                imgHeight = Math.Min(bitmap.Height, imgHeight);

                Bitmap bmp = new Bitmap(imgWidth, imgHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                Graphics g = Graphics.FromImage(bmp);

                int calwidth = (imgWidth - thumbBorderRectBand) > 0 ? (imgWidth - thumbBorderRectBand) : 1;
                int calheight = (imgHeight - thumbBorderRectBand) > 0 ? (imgHeight - thumbBorderRectBand) : 1;
                Calculatesizetoscale(realWidth, realHeight, ref calwidth, ref calheight, Math.Min(imgWidth, imgHeight));

                // The draw size comes from scaling the whole page so that its longer side equals
                // the longer canvas side. For example, a 2000 by 1000 page on a 100 by 100 canvas
                // gives scale 0.05 and a 100 by 50 rectangle, which the centring below places at x
                // 0, y 25.
                RectangleF drawRect = CalculatesizetoscaleF(realWidth, realHeight, new RectangleF(0, 0, realWidth, realHeight), Math.Max(imgWidth, imgHeight));


                float drawX = (float)(imgWidth / 2.0) - (float)(drawRect.Width / 2.0);
                float drawY = (float)(imgHeight / 2.0) - (float)(drawRect.Height / 2.0);
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawImage(bitmap, drawX, drawY, drawRect.Width, drawRect.Height);

                // A 2-pixel border in the given colour is stroked along the canvas edge, on top of
                // the drawn image.
                Pen pen = new Pen(penColor, 2.0f);
                g.DrawRectangle(pen, 0, 0, bmp.Width, bmp.Height);
                pen.Dispose();
                g.Dispose();
                return bmp;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, MDUtilities.twainAPName + "_GetThumbNail", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        /// <summary>
        /// Maps a filter id stored under an older settings layout to the current FILTER value.
        /// Mapping happens only while the current settings file version is "100001". Otherwise, and
        /// for any version other than null or "1", nID comes back unchanged. A null version maps
        /// only ids 1 and 2. For example, version "1" with id 3 gives FILTER.USM.
        /// </summary>
        private int convertFilterIDfromolderversion(string version, int nID)
        {
            int returnID = nID;
            if (Properties.Settings.Default.AP_SETTING_FILE_VERSION.CompareTo("100001") == 0)
            {
                Log.Write(string.Format("convertFilterIDfromolderversion Start"));
                if (version == null)
                {
                    Log.Write(string.Format("convertFilterIDfromolderversion : version == null"));
                    switch (nID)
                    {
                        case 1:
                            returnID = (int)FILTER.EDGE_STRONG;
                            break;
                        case 2:
                            returnID = (int)FILTER.NOISE;
                            break;
                        default:
                            returnID = (int)FILTER.NONE;
                            break;
                    }
                }
                else if (version.CompareTo("1") == 0)
                {
                    Log.Write(string.Format("convertFilterIDfromolderversion : version == 1"));
                    switch (nID)
                    {
                        // FILTER.NONE's own value is listed first so that it survives the switch.
                        // It cannot equal any of 1 to 9, because a duplicate case label would not
                        // compile.
                        case (int)FILTER.NONE:
                            returnID = (int)FILTER.NONE;
                            break;
                        case 1:
                            returnID = (int)FILTER.EDGE_STRONG;
                            break;
                        case 2:
                            returnID = (int)FILTER.NOISE;
                            break;
                        case 3:
                            returnID = (int)FILTER.USM;
                            break;
                        case 4:
                            returnID = (int)FILTER.UNSHARP_MASK;
                            break;
                        case 5:
                            returnID = (int)FILTER.UNSHARP_MASK2;
                            break;
                        case 6:
                            returnID = (int)FILTER.SOFT_BLUR;
                            break;
                        case 7:
                            returnID = (int)FILTER.NONE;
                            break;
                        case 8:
                            returnID = (int)FILTER.LAPLACIAN;
                            break;
                        case 9:
                            returnID = (int)FILTER.SHARPENING_SMALL;
                            break;
                        default:
                            returnID = (int)FILTER.NONE;
                            break;
                    }
                }
                Log.Write(string.Format("convertFilterIDfromolderversion End"));
            }
            return returnID;
        }

        /// <summary>
        /// Returns the current AP_SETTING_FILE_VERSION for a null or "1" version, and the given
        /// string for anything else. Pass the version to convertFilterIDfromolderversion before
        /// this mapping, because that method converts ids only for null and "1".
        /// </summary>
        private string convertAPsettingversionfromolderversion(string version)
        {
            string returnversion;
            Log.Write(string.Format("convertAPsettingversionfromolderversion Start"));
            if (version == null)
            {
                returnversion = Properties.Settings.Default.AP_SETTING_FILE_VERSION;
            }
            else if (version.CompareTo("1") == 0)
            {
                returnversion = Properties.Settings.Default.AP_SETTING_FILE_VERSION;
            }
            else
            {
                returnversion = version;
            }
            Log.Write(string.Format("convertAPsettingversionfromolderversion End"));
            return returnversion;
        }

        /// <summary>
        /// Copies one page's sub item texts into ip, converting each to the width the processing
        /// struct uses. Brightness and contrast are always set. For a thumbnail only smoothing and
        /// the filter id are switched off before the early return, so rotation and the custom,
        /// Gaussian blur and unsharp-mask fields keep whatever the last full call left in the
        /// struct. Text that is not a number or does not fit its type throws FormatException or
        /// OverflowException to the caller; for example, "-5" overflows a UInt16 field.
        /// </summary>
        private void prepareIPsettingsforprocessing(ListViewItem item, ref IPSettings ip, bool isthumbnail)
        {
            ip.nBrightness              = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text);
            ip.nContrast                = System.Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text);
            if (isthumbnail)
            {
                ip.stTextureSmoothing.cEnable   = 0;
                ip.stFilter.nFilterID           = 0;
                return;
            }
            else
            {
                // Keep this line before the two lines that follow, which read the strength back
                // through ipseting.
                ip.stTextureSmoothing.nStrength = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text);
                // cEnable and cPreserveDetail test ipseting, not ip. This only matches nStrength
                // when ip is passed by reference as ipseting, which is how IPProcessing calls it.
                ip.stTextureSmoothing.cEnable   = (byte)(ipseting.stTextureSmoothing.nStrength == 0 ? 0 : 1);
                ip.stTextureSmoothing.cPreserveDetail = (byte)(ipseting.stTextureSmoothing.nStrength == 0 ? 0 : System.Convert.ToBoolean(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text) ? 1 : 0);

                // Luminosity reads its intensity from sub item 16; every other filter reads it
                // from 17.
                int intensityIndex = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text) == (ushort)FILTER.LUMINOSITY ? (int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY : (int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY;
                ip.stFilter.nFilterID = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text);
                ip.stFilter.nIntensity = System.Convert.ToUInt16(item.SubItems[intensityIndex].Text);
            }

            ip.nRotation                    = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text);

            // The custom filter takes 25 signed weights, named by two digits from 0 to 4, plus an
            // unsigned input and scale and a signed offset.
            ip.stFilter.stCustom.nInput     = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_INPUT].Text);
            ip.stFilter.stCustom.nScale     = System.Convert.ToUInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_SCALE].Text);
            ip.stFilter.stCustom.nOffset    = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_OFFSET].Text);
            ip.stFilter.stCustom.nWeight00  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_00].Text);
            ip.stFilter.stCustom.nWeight01  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_01].Text);
            ip.stFilter.stCustom.nWeight02  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_02].Text);
            ip.stFilter.stCustom.nWeight03  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_03].Text);
            ip.stFilter.stCustom.nWeight04  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_04].Text);
            ip.stFilter.stCustom.nWeight10  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_10].Text);
            ip.stFilter.stCustom.nWeight11  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_11].Text);
            ip.stFilter.stCustom.nWeight12  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_12].Text);
            ip.stFilter.stCustom.nWeight13  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_13].Text);
            ip.stFilter.stCustom.nWeight14  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_14].Text);
            ip.stFilter.stCustom.nWeight20  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_20].Text);
            ip.stFilter.stCustom.nWeight21  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_21].Text);
            ip.stFilter.stCustom.nWeight22  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_22].Text);
            ip.stFilter.stCustom.nWeight23  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_23].Text);
            ip.stFilter.stCustom.nWeight24  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_24].Text);
            ip.stFilter.stCustom.nWeight30  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_30].Text);
            ip.stFilter.stCustom.nWeight31  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_31].Text);
            ip.stFilter.stCustom.nWeight32  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_32].Text);
            ip.stFilter.stCustom.nWeight33  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_33].Text);
            ip.stFilter.stCustom.nWeight34  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_34].Text);
            ip.stFilter.stCustom.nWeight40  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_40].Text);
            ip.stFilter.stCustom.nWeight41  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_41].Text);
            ip.stFilter.stCustom.nWeight42  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_42].Text);
            ip.stFilter.stCustom.nWeight43  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_43].Text);
            ip.stFilter.stCustom.nWeight44  = System.Convert.ToInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_44].Text);

            // Gaussian blur and unsharp-mask values are filled on every full call, whichever
            // filter is chosen, so the struct always carries all of these parameter sets.
            ip.stFilter.stGaussianBlur.nMask      = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_MASK].Text);
            ip.stFilter.stGaussianBlur.nStrength  = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_STRENGTH].Text);
            ip.stFilter.stGaussianBlur.nThreshold = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_GB_THRESHOLD].Text);

            ip.stFilter.stUSM.nMask = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text);
            ip.stFilter.stUSM.nStrength = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text);
            ip.stFilter.stUSM.nThreshold = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text);
            ip.stFilter.stUSM.nDark = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text);
            ip.stFilter.stUSM.nLight = System.Convert.ToUInt16(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text);
        }
        #endregion ip

        #region AboutHelp

        protected override void WndProc(ref Message m)
        {
            // The base class handles every message first. Only system commands whose WParam equals
            // one of the two ids added in OnHandleCreated get extra handling.
            base.WndProc(ref m); 

            // メニューが選択された場合
            if (m.Msg == Constants.SYSCOMMAND) 
            { 
                // 選択されたメニューを調べる 
                IntPtr wp = m.WParam; 
                switch (wp.ToInt32()) 
                { 
                    case Constants.HelpSysMenuID: 
                        buttonHelp_Click();
                        break;
                    case Constants.AboutSysMenuID: 
                        buttonAbout_Click();
                        break; 
                    default:
                        break;
                } 
            } 
        } 
        protected override void OnHandleCreated(EventArgs e) 
        { 
            // Adds a separator and the Help and About items to the window's system menu at
            // positions 5, 6 and 7, in that order so each item lands after the previous one. This
            // runs each time the window handle is created, and the ids must match the cases in
            // WndProc.
            base.OnHandleCreated(e); 

            //ウィンドウのシステムメニューのハンドルを取得 
            IntPtr hSysMenu = GetSystemMenu(this.Handle, false); 
 
            //区切り線を追加 
            InsertMenu(hSysMenu, 5, Constants.BYPOSITION | Constants.SEPARATOR, 0, string.Empty); 
 
            //「バージョン情報...」を追加 
            InsertMenu(hSysMenu, 6, Constants.BYPOSITION, Constants.HelpSysMenuID, MDLocalize.GetString("Main_Menu_Help")); 
            InsertMenu(hSysMenu, 7, Constants.BYPOSITION, Constants.AboutSysMenuID, MDLocalize.GetString("Main_Menu_About")); 
        }

        /// <summary>
        /// Starts Help\Reference.pdf under the program folder by its path. Any failure, such as a
        /// missing file, is reported in a message box owned by this form.
        /// </summary>
        private void buttonHelp_Click()
        {
            try
            {
                string helpPath = Path.Combine(Application.StartupPath, @"Help\Reference.pdf");
                System.Diagnostics.Process.Start(helpPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK);
            }
        }
        /// <summary>
        /// Shows the About box modally, so the call returns only when the box is closed.
        /// </summary>
        private void buttonAbout_Click()
        {
	        AboutBox about = new AboutBox();
            about.ShowDialog();
        }

        #endregion AboutHelp

        #region Usability improvement

        /// <summary>
        /// Fits a source size into a square of side maximum: the longer side becomes maximum, and
        /// the other side is scaled, truncated and kept at least 1. For example, 3000 by 2000 with
        /// maximum 100 gives 100 by 66. For a square source neither branch runs, and dstWidth and
        /// dstHeight keep the values passed in.
        /// </summary>
        private void Calculatesizetoscale(int srcWidth, int srcHeight, ref int dstWidth, ref int dstHeight, int maximum)
        {
            if (srcWidth > srcHeight)
            {
                dstWidth = maximum;
                dstHeight = (int)((float)srcHeight / srcWidth * dstWidth);
                if (dstHeight < 1) dstHeight = 1;
            }
            else if (srcWidth < srcHeight)
            {
                dstHeight = maximum;
                dstWidth = (int)((float)srcWidth / srcHeight * dstHeight);
                if (dstWidth < 1) dstWidth = 1;
            }
        } 

        /// <summary>
        /// Scales srcCropRect by dstMax divided by the longer side of the full source, so a
        /// rectangle inside an image maps to the same spot in a copy whose longer side is dstMax.
        /// Negative coordinates are clamped to 0, and width and height are kept between 1 and
        /// dstMax. For example, a 4000 by 3000 source with crop (1000, 500, 2000, 1500) and dstMax
        /// 200 gives scale 0.05 and (50, 25, 100, 75).
        /// </summary>
        public RectangleF CalculatesizetoscaleF(float srcW, float srcH, RectangleF srcCropRect, float dstMax)
        {
            RectangleF dstDrawRect = new RectangleF();
            float calScale = dstMax / Math.Max(srcW, srcH);
            dstDrawRect.Location = new PointF(srcCropRect.X * calScale, srcCropRect.Y * calScale);
            dstDrawRect.Width = srcCropRect.Width * calScale;
            dstDrawRect.Height = srcCropRect.Height * calScale;

            if (dstDrawRect.Location.X < 0)
            {
                dstDrawRect.Location = new PointF(0, srcCropRect.Y * calScale);
            }

            if (dstDrawRect.Location.Y < 0)
            {
                dstDrawRect.Location = new PointF(dstDrawRect.Location.X, 0);
            }

            if (dstDrawRect.Width <= 0) dstDrawRect.Width = 1;
            if (dstDrawRect.Height <= 0) dstDrawRect.Height = 1;

            if (dstDrawRect.Width > dstMax) dstDrawRect.Width = dstMax;
            if (dstDrawRect.Height > dstMax) dstDrawRect.Height = dstMax;

            return dstDrawRect;
        }
        RectangleF GetImageRectangleofNaviImg(ListViewItem selectedItem)
        {
            // Works out where the page sits inside naviPicBox. The page's real size, swapped for
            // rotation 1 or 3, is scaled so its longer side fills the longer side of
            // GetNaviImageBounds, then centred in the picture box. Without a navigator image it
            // returns the 1 by 1 rectangle at the origin. resetBtn_Click stores the result in
            // naviPic_ImgRect.
            Log.Write("GetImageRectangleofNaviImg Start");
            RectangleF rect = new RectangleF(0, 0, 1, 1);

            if (naviPicBox.Image != null)
            {
                int rotate = System.Convert.ToInt32(selectedItem.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text);

                int realWidth = int.Parse(selectedItem.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text);
                int realHeight = int.Parse(selectedItem.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text);
                int temp = realWidth;

                if (rotate == 1 || rotate == 3)
                {
                    realWidth = realHeight;
                    realHeight = temp;
                }

                Rectangle bounds = GetNaviImageBounds();

                rect = CalculatesizetoscaleF(realWidth, realHeight, new RectangleF(0, 0, realWidth, realHeight), Math.Max(bounds.Width, bounds.Height));

                // Centring example: a 200 by 150 rectangle in a 220 by 220 box is placed at (10,
                // 35).
                rect.X = Math.Abs((naviPicBox.Size.Width - rect.Width) / 2.0f);
                rect.Y = Math.Abs((naviPicBox.Size.Height - rect.Height) / 2.0f);
            }
            Log.Write("GetImageRectangleofNaviImg End");
            return rect;
        }

        /* getCroprectofnaviImg */
        RectangleF GetCropRectFofNaviImg(ListViewItem selectedItem)
        {
            // Maps the part of the main image in view, imageViewPicBox.move_drawrect inside
            // moveimage, into navigator coordinates with the same longer-side scale, then shifts
            // it by naviPic_ImgRect's origin. For example, moveimage 4000 by 3000, a bounds
            // longest side of 200 and move_drawrect (2000, 1500, 1000, 750) give (100, 75, 50,
            // 37.5) before the shift. selectedItem is not read.
            RectangleF rect = new RectangleF(0, 0, 1, 1);
            if (naviPicBox.Image != null && imageViewPicBox.moveimage != null)
            {
                Rectangle bounds = GetNaviImageBounds();
                rect = CalculatesizetoscaleF(imageViewPicBox.moveimage.Width, imageViewPicBox.moveimage.Height, imageViewPicBox.move_drawrect, Math.Max(bounds.Width, bounds.Height));
                rect.X = rect.X + naviPic_ImgRect.X;
                rect.Y = rect.Y + naviPic_ImgRect.Y;
            }
            return rect;
        }

        public void UpdateNaviCropRect()
        {
            // Recomputes naviPic_DrawRect and repaints the navigator only when exactly one page is
            // selected and both the navigator image and moveimage exist. Otherwise the stored
            // rectangle keeps its last value. naviPic_ImgRect must already match the current page.
            if (thumbnailView.SelectedItems.Count == 1 && thumbnailView.SelectedItems[0] != null && naviPicBox.Image != null && imageViewPicBox.moveimage != null)
            {
                naviPic_DrawRect = GetCropRectFofNaviImg(thumbnailView.SelectedItems[0]);
                naviPicBox.Refresh();
            }
        }
        #endregion Usability improvement
    }
}
