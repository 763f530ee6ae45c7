/*
 * Reads uncompressed raw image files into GDI+ bitmaps and keeps the main form's adjustment
 * controls in step with the selected thumbnail. LoadCropArea seeks row by row to read only a
 * rectangle of a file, and MiiRawResized either copies a whole small image or streams rows out of
 * the native resize calls. Both accept only 24-bit color or 8-bit gray: color bytes are reordered
 * per pixel, and gray bitmaps get a linear gray palette. Each thumbnail's settings are kept as
 * subitem text. The selection handler loads these into the controls while itemSelectionChanged is
 * set, and IPChanged reads that flag before reprocessing and writes control values back. Deleting
 * an item removes its raw file, image list entry, unprocessed thumbnail and list item together, so
 * the lists stay aligned by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using NTwain;
using NTwain.Data;
namespace zeus
{
    public partial class MainForm : Form
    {
        #region methods

        #region toprocess

        /// <summary>
        /// Reads only the croprect part of a raw file into a new bitmap, seeking past everything
        /// else so the full image is never held in memory. dataposition is the byte offset of the
        /// first pixel row, and srcRowBytes is the file's row length including padding. croprect is
        /// in source pixels and must lie inside the image. Returns null when the file is missing
        /// (with a message box), when the format is neither 24-bit color nor 8-bit gray (log only),
        /// or on any exception (with a message box). The caller owns the returned bitmap.
        /// </summary>
        public System.Drawing.Image LoadCropArea(string rawfilename, Rectangle croprect, ushort srcDepth, ushort srcFormat, uint srcRowBytes, long dataposition)
        {
            // Declared outside the try so that the catch block can close the file after a failure
            // part-way through reading.
            System.IO.FileStream fs = null;
            try
            {
                Log.Write("LoadCropArea Start");
                if (!System.IO.File.Exists(rawfilename))
                {
                    Log.Write(string.Format("LoadCropArea End : {0} not exist", rawfilename));
                    MessageBox.Show(string.Format(MDLocalize.GetString("Msg_RawImageNotExist"), rawfilename), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                //srcFormat : 1 ==> RGB : 0 ==> gray,  srcDepth : bits per pixel

                if ( (srcFormat != (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB || srcDepth != (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) && (srcFormat != (int)SD_eMiiPixelFormat.SD_MII_CONTONE || srcDepth != (int)SD_eMiiBitsPerPixel.SD_MII_8BPP))
                {
                    // The test above passes only two pairs: color format at 24 bits per pixel, or
                    // contone at 8. Any other combination, such as color at 8 bits, ends here and
                    // is only logged, with no message box.
                    Log.Write(string.Format("LoadCropArea End : image type not supported(srcFormat = {0}, srcDepth = {1})", srcFormat, srcDepth));
                    return null;
                }

                int srcWidth = croprect.Width;
                int srcHeight = croprect.Height;
                // Bytes read per crop row are 3 per pixel for color and 1 for gray, so a
                // 100-pixel-wide crop reads 300 or 100 bytes.
                int readbytes_asrow = (srcFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && srcDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) ? srcWidth * 3 : srcWidth  ;
                fs = new System.IO.FileStream( rawfilename, FileMode.Open, FileAccess.Read);

                // The pixel format follows the same test: 24-bit RGB for color, or 8-bit indexed
                // for gray. The indexed format gets the gray palette in the branch below.
                Bitmap bm = new Bitmap(srcWidth, srcHeight, (srcFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && srcDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
                // The lock stays held until UnlockBits after the copy loops. The scan pointer
                // walks the locked buffer by Stride, which is the row length rounded up to a
                // multiple of four bytes; for example, 303 data bytes occupy a 304-byte stride.
                System.Drawing.Imaging.BitmapData bmd = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bm.PixelFormat);
                IntPtr ptrbmscan = bmd.Scan0;

                if (srcFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && srcDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP)
                {
                    int nindex = 0;
                    byte[] line = new byte[readbytes_asrow];
                    byte[] tmployedata = new byte[readbytes_asrow];
                    // Worked offset: dataposition 64, srcRowBytes 3000, and croprect X 10 and Y 20
                    // give 64 + 20*3000 + 10*3 = 60094, the first byte of the crop's top-left
                    // pixel.
                    long srdcrowoffset = dataposition + (croprect.Y * srcRowBytes) + (croprect.X * 3);
                    fs.Seek(srdcrowoffset, SeekOrigin.Begin);
                    for (int ty = 0; ty < srcHeight; ty++)
                    {
                        // Each pass reads one crop row into line, which leaves the file position
                        // just past the crop's right edge.
                        fs.Read(line, 0, readbytes_asrow);

                        for (int x = 0; x < srcWidth; x++)
                        {
                            // Swaps the first and third byte of each pixel and leaves the middle
                            // byte in place, turning the file's channel order into the order
                            // Format24bppRgb keeps in memory.
                            nindex = 3 * x;
                            tmployedata[nindex + 2] = line[nindex];       //b
                            tmployedata[nindex + 1] = line[nindex + 1];   //g
                            tmployedata[nindex] = line[nindex + 2];       //r 
                        }

                        // Only readbytes_asrow bytes go into each scan line, so any stride padding
                        // bytes are left untouched.
                        System.Runtime.InteropServices.Marshal.Copy(tmployedata, 0, ptrbmscan, readbytes_asrow);
                        // Skips the rest of this source row and the part of the next row before
                        // the crop. With 3000-byte rows and 300 bytes read, it advances 2700 bytes
                        // and lands on column X of the next row.
                        fs.Seek(srcRowBytes - readbytes_asrow, SeekOrigin.Current);
                        ptrbmscan = IntPtr.Add(ptrbmscan, bmd.Stride);
                    }
                }
                else if(srcFormat == (int)SD_eMiiPixelFormat.SD_MII_CONTONE && srcDepth == (int)SD_eMiiBitsPerPixel.SD_MII_8BPP)
                {
                    // The palette is assigned back because Bitmap.Palette returns a copy; editing
                    // only that copy would leave the bitmap's palette unchanged.
                    bm.Palette = SetGrayPalette(bm.Palette);
                    byte[] data = new byte[readbytes_asrow]; 
                    // At one byte per pixel, the column offset is X itself rather than 3X; with
                    // the numbers above it would be 64 + 60000 + 10.
                    long srdcrowoffset = dataposition + (croprect.Y * srcRowBytes) + croprect.X; 
                    fs.Seek(srdcrowoffset, SeekOrigin.Begin);
                    for (int ty = 0; ty < srcHeight; ty++)
                    {   
                        fs.Read(data,0, readbytes_asrow);
                        // Gray rows need no reordering and are copied straight into the scan line.
                        System.Runtime.InteropServices.Marshal.Copy(data, 0 , ptrbmscan, readbytes_asrow);
                        fs.Seek(srcRowBytes - readbytes_asrow, SeekOrigin.Current);
                        ptrbmscan = IntPtr.Add(ptrbmscan, bmd.Stride);
                    }
                }
                // Unlocking commits the written pixels, so it must happen before the bitmap is
                // returned or drawn.
                bm.UnlockBits(bmd);
                fs.Close();
                Log.Write("LoadCropArea End");
                return bm;
            }
            catch (Exception ex)
            {
                // The stream is released here, and the method then reports the error and returns
                // null like the other failure paths.
                if (fs != null) fs.Close();
                Log.Write(string.Format("LoadCropArea End : {0}", ex.Message));
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Produces a bitmap of a raw file that fits inside dstWidth by dstHeight. A source smaller
        /// than the target on both sides is copied at full size with no scaling. Otherwise the
        /// native resize calls scale it bilinearly by the smaller of the two ratios, which keeps
        /// the aspect ratio. Returns null for an unsupported format, a zero target side, a failed
        /// native step (after a message box) or an exception (after a message box).
        /// </summary>
        public Image MiiRawResized(string rawfilename, SD_MiiRawImgHeader stheader, uint dstWidth, uint dstHeight)
        {
            Log.Write("MiiRawResized Start");
            try
            {
                // Stays null on every path that does not finish a bitmap, and that null is what
                // the caller receives.
                Image returnimg = null;
                //RGB or Gray
                if ((stheader.wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && stheader.wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) || (stheader.wFormat == (int)SD_eMiiPixelFormat.SD_MII_CONTONE && stheader.wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_8BPP))
                {
                    // A zero target side returns null without a message; otherwise it would
                    // produce a scale of zero below.
                    if(dstWidth != 0 && dstHeight != 0)
                    {   
                        ushort wDepth = stheader.wDepth;
                        ushort wFormat = stheader.wFormat;
                        uint dwWidth = stheader.dwWidth;
                        uint dwHeight = stheader.dwHeight;
                        uint dwRowBytes = stheader.dwRowBytes;

                        // Both sides must be strictly smaller. A 300 by 1000 source with a 400 by
                        // 400 target therefore goes to the resize branch, where the scale is
                        // min(400/300, 400/1000) = 0.4 and the result is 120 by 400.
                        if (stheader.dwWidth < dstWidth && stheader.dwHeight < dstHeight)
                        {
                            // The whole file is read into memory. The image bytes start after
                            // dwHeaderSize header bytes and span dwRowBytes times dwHeight.
                            byte[] rawdata = System.IO.File.ReadAllBytes(rawfilename);
                            byte[] imgdata = new byte[dwRowBytes * dwHeight];
                            Array.Copy(rawdata, stheader.dwHeaderSize, imgdata, 0, (int)(dwRowBytes * dwHeight));
                            
                            Bitmap bm = new Bitmap((int)dwWidth, (int)dwHeight, (wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
                            System.Drawing.Imaging.BitmapData bmd = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bm.PixelFormat);
                            IntPtr ptrbmscan = bmd.Scan0;
                            if (wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP)
                            {
                                // Builds the whole image in a managed buffer with the bitmap's
                                // stride layout and copies it in one call, so the padding bytes
                                // stay zero.
                                byte[] tmployedata = new byte[bmd.Height * bmd.Stride];
                                int nindex = 0;
                                for (int ty = 0; ty < dwHeight; ty++)
                                {
                                    // Uses the same first-and-third byte swap as LoadCropArea, but
                                    // addresses both buffers by absolute offsets: the destination
                                    // row by Stride and the source row by dwRowBytes.
                                    for (int x = 0; x < dwWidth; x++)
                                    {
                                        nindex = 3 * x;

                                        // The source rows are dwRowBytes long, padding included.
                                        tmployedata[(ty * bmd.Stride) + nindex + 2] = imgdata[(ty * dwRowBytes) + nindex];
                                        tmployedata[(ty * bmd.Stride) + nindex + 1] = imgdata[(ty * dwRowBytes) + nindex + 1];
                                        tmployedata[(ty * bmd.Stride) + nindex] = imgdata[(ty * dwRowBytes) + nindex + 2];
                                    }

                                }
                                System.Runtime.InteropServices.Marshal.Copy(tmployedata, 0, bmd.Scan0, bmd.Height * bmd.Stride);
                            }
                            else
                            {
                                // The palette is set before any row is copied and is assigned back
                                // for the same reason as in LoadCropArea.
                                bm.Palette = SetGrayPalette(bm.Palette);
                                int readindex = 0;
                                byte[] bmline = new byte[dwRowBytes];
                                for (int ty = 0; ty < dwHeight; ty++)
                                {
                                    // Each source row, including its padding, is copied whole into
                                    // one scan line of the locked bitmap.
                                    System.Array.Copy(imgdata, readindex, bmline, 0, dwRowBytes);
                                    System.Runtime.InteropServices.Marshal.Copy(bmline, 0, ptrbmscan, (int)dwRowBytes);
                                    readindex += (int)dwRowBytes;
                                    ptrbmscan = IntPtr.Add(ptrbmscan, bmd.Stride);
                                }
                            }
                            bm.UnlockBits(bmd);
                            returnimg = bm;
                        }
                        else
                        {
                            // Example: a 2000 by 1000 source with a 400 by 400 target gives
                            // min(0.2, 0.4) = 0.2, so the output is 400 by 200. The casts
                            // truncate, so any fractional part of a side is dropped.
                            float scalevalue = Math.Min((float)dstWidth / stheader.dwWidth, (float)dstHeight / stheader.dwHeight);
                            dwWidth = (uint)(stheader.dwWidth * scalevalue);
                            dwHeight = (uint)(stheader.dwHeight * scalevalue);
                            // Output rows are packed with no padding, so 400 color pixels give
                            // 1200 bytes. The color loop below indexes rowData by the same dwWidth
                            // * 3 per row.
                            dwRowBytes = (stheader.wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && stheader.wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) ? dwWidth * 3 : dwWidth ;

                            // The native calls form one sequence over a single buffer. Negotiate
                            // returns the buffer size for this file and output size, Start
                            // prepares the buffer, Run is called repeatedly to emit rows, and
                            // Finish ends the run. The buffer is freed after all of these, at the
                            // end of this branch.
                            uint outbuffersize = APPIPAPIRESIZE_MIINegotiate((ushort)APPIPRESIZEMETHOD.APPIPRESIZE_BILINEAR, rawfilename, dwWidth, dwHeight);
                            IntPtr ptrbuf = Marshal.AllocHGlobal((int)outbuffersize);

                            Bitmap bm = null;

                            // outbuffersize is unsigned, so this test is true only when Negotiate
                            // returns zero.
                            if (outbuffersize <= 0)
                            {
                                MessageBox.Show("APPIPAPIRESIZE_MIINegotiate() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                short isret = APPIPAPIRESIZE_MIIStart(ptrbuf);
                                if (isret == (short)APPIP_RC.APPIP_RC_SUCCESS)
                                {
                                    uint ntotalrows = 0;
                                    short rowsOutDataRead = 0;
                                    int iRow = 0; int iLine = 0;
                                    //RGB or Gray
                                    bm = new Bitmap((int)dwWidth, (int)dwHeight, (wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP) ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
                                    // The output bitmap is created and locked only after Start
                                    // succeeds.
                                    System.Drawing.Imaging.BitmapData bmd = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bm.PixelFormat);

                                    IntPtr ptrbmscan = bmd.Scan0;

                                    // tmployedata holds the whole output image in stride layout,
                                    // so the color loop can place each row at the running total
                                    // ntotalrows. rowData receives one batch of Run output, and
                                    // bmline holds one gray row.
                                    byte[] tmployedata = new byte[bmd.Stride * bmd.Height];
                                    byte[] rowData = new byte[dwRowBytes * dwHeight];
                                    byte[] bmline = new byte[dwRowBytes];
                                    int readindex = 0;

                                    // Each Run call fills rowData from its start and returns the
                                    // number of rows it wrote. A negative count ends the loop;
                                    // otherwise the loop runs until dwHeight rows have been
                                    // placed.
                                    do
                                    {
                                        rowsOutDataRead = APPIPAPIRESIZE_MIIRun(ptrbuf, rowData);
                                        if (rowsOutDataRead < 0)
                                            break;      // error

                                        if (wFormat == (int)SD_eMiiPixelFormat.SD_MII_COLOR_ARGB && wDepth == (int)SD_eMiiBitsPerPixel.SD_MII_24BPP)
                                        {
                                            int nindex = 0;
                                            iRow = 0;
                                            for (; iRow < rowsOutDataRead; iRow++)
                                            {
                                                iLine = 0;
                                                for (; iLine < dwWidth; iLine++)
                                                {
                                                    nindex = 3 * iLine;

                                                    // ntotalrows selects the destination row across all
                                                    // batches, while iRow selects the row inside the
                                                    // current batch.
                                                    tmployedata[ntotalrows * bmd.Stride + nindex + 2] = rowData[iRow * dwWidth * 3 + nindex];
                                                    tmployedata[ntotalrows * bmd.Stride + nindex + 1] = rowData[iRow * dwWidth * 3 + nindex + 1];
                                                    tmployedata[ntotalrows * bmd.Stride + nindex] = rowData[iRow * dwWidth * 3 + nindex + 2];
                                                }

                                                ntotalrows++;
                                            }
                                            // Copies only this batch. With a 1200-byte stride and
                                            // 16 rows returned, 19200 bytes go from readindex in
                                            // tmployedata to the current scan position, and both
                                            // advance by the same amount so they stay on the same
                                            // row.
                                            Marshal.Copy(tmployedata, readindex, ptrbmscan, rowsOutDataRead * bmd.Stride);
                                            readindex += rowsOutDataRead * bmd.Stride;
                                            ptrbmscan = IntPtr.Add(ptrbmscan, rowsOutDataRead * bmd.Stride);
                                        }
                                        else
                                        {
                                            bm.Palette = SetGrayPalette(bm.Palette);
                                            // readindex restarts at zero because each Run call
                                            // writes its rows from the start of rowData.
                                            readindex = 0;
                                            iRow = 0;
                                            for (; iRow < rowsOutDataRead; iRow++)
                                            {
                                                System.Array.Copy(rowData, readindex, bmline, 0, dwRowBytes);
                                                System.Runtime.InteropServices.Marshal.Copy(bmline, 0, ptrbmscan, (int)dwRowBytes);
                                                readindex += (int)dwRowBytes;
                                                ptrbmscan = IntPtr.Add(ptrbmscan, bmd.Stride);
                                                ntotalrows++;
                                            }
                                        }

                                    } while (ntotalrows < dwHeight);

                                    // The bitmap is unlocked before Finish and before the result
                                    // checks, so it is unlocked on both the success and the
                                    // failure branch.
                                    bm.UnlockBits(bmd);

                                    APPIPAPIRESIZE_MIIFinish(ptrbuf);
                                    // The bitmap is returned only when the last Run gave a
                                    // positive count and exactly dwHeight rows arrived. A negative
                                    // count that ended the loop fails the first test.
                                    if (rowsOutDataRead <= 0 || ntotalrows != dwHeight)
                                    {
                                        MessageBox.Show("APPIPAPIRESIZE_MIIRun() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        returnimg = bm;
                                    }

                                }
                                else
                                {
                                    MessageBox.Show("APPIPAPIRESIZE_MIIStart() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            // Freed on every path through this branch, including a failed
                            // Negotiate or Start.
                            Marshal.FreeHGlobal(ptrbuf);
                        }
                    }
                }
                Log.Write("MiiRawResized End");
                return returnimg;
            }
            catch (Exception exc)
            {
                // Any exception lands here, for example Array.Copy failing because the file is
                // shorter than the header plus the image size. The method then returns null after
                // a message box.
                Log.Write("MiiRawResized End");
                MessageBox.Show(null, exc.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

        }
        /// <summary>
        /// Sets every palette entry to an equal-channel gray whose level is the entry index. In an
        /// 8-bit image, byte 0 shows black, 128 mid gray and 255 white. The palette is changed in
        /// place and returned, so the caller can assign it back to the bitmap.
        /// </summary>
        private ColorPalette SetGrayPalette(ColorPalette plt)
        {
            for (int i = plt.Entries.Length - 1; i >= 0 ; i--)
            {
                plt.Entries[i] = Color.FromArgb(i, i, i);
            }

            return plt;
        }
        #endregion

        /// <summary>
        /// Replaces the extension of a path with .raw and keeps its folder: C:\scan\page1.tif
        /// becomes C:\scan\page1.raw. A backslash is inserted unless the path already ends with
        /// one. On an exception, such as a null path reaching LastIndexOf, it shows the message and
        /// returns null.
        /// </summary>
        public static String ChangeFileNametoRawName(String filename)
        {
            try
            {
                filename = Path.GetDirectoryName(filename) + ((filename.LastIndexOf(@"\") == (filename.Length -1))?  "" : "\\") + Path.GetFileNameWithoutExtension(filename) + ".raw";
                return filename;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// With exactly one thumbnail selected, loads that item's image and stored settings into
        /// the viewer and controls. With none or several selected, it clears the viewer and sets
        /// the controls for batch use. Settings are read from the item's subitems, indexed by
        /// IMAGEPROPERTY, with Convert and int.Parse. Only TwainException is caught here.
        /// </summary>
        private void thumbnailView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            Log.Write("thumbnailView_ItemSelectionChanged Start");
            Cursor = Cursors.WaitCursor;

            // startform may be null; the status text is updated only when it exists.
            if (startform != null)
            {
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_UpdatePreviewImage"));
            }
            try
            {
                // The crop rectangle is cleared on every selection change, so a crop drawn on the
                // previous image is not carried over.
                this.rectCropArea.X = this.rectCropArea.Y = this.rectCropArea.Width = this.rectCropArea.Height = 0;

                if (thumbnailView.SelectedItems.Count == 1)	//Only 1 item selected
                {
                    // Set before any control is loaded. IPChanged reads it, and while it is set,
                    // IPChanged stores values into subitems without reprocessing the image.
                    this.itemSelectionChanged = true;

                    //Display zeus.Properties.Settings.Default.MAIN_SelectedImageKey       
                    zeus.Properties.Settings.Default.MAIN_SelectedImageKey = thumbnailView.SelectedItems[0].ImageKey;

                    //Display navigation picture
                    naviPicBox.Image = thumbnailImageList.Images[zeus.Properties.Settings.Default.MAIN_SelectedImageKey];
                    this.naviPic_ImgRect = GetImageRectangleofNaviImg(thumbnailView.SelectedItems[0]);

                    // imagechanged receives the raw file path, the stored scale and the stored
                    // rotation. A false result ends the handler before any scale or adjustment
                    // control is loaded.
                    if(!imageViewPicBox.imagechanged(getrawfilename(thumbnailView.SelectedItems[0]), Convert.ToSingle(thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text), Convert.ToInt32(thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text)))
                    {
                        this.itemSelectionChanged = false;
                        Cursor = Cursors.Default;
                        Log.Write("thumbnailView_ItemSelectionChanged End");
                        return;
                    }

                    EnabledScalecontrols(true);
                    // InitScalecontrol receives the viewer's fitimagescalevalue for the newly
                    // loaded image, so it must run after imagechanged.
                    InitScalecontrol(imageViewPicBox.fitimagescalevalue);

                    // Looks for the scaleoptionsAL entry whose text equals the stored scale. The
                    // value -1 shows the localised fit label, and any other value is shown as a
                    // percentage, so 0.5 shows as 50%. If nothing matches, the label and trackbar
                    // keep their earlier state.
                    for (int i = 0; i < this.scaleoptionsAL.Count; i++)
                    {
                        if (this.scaleoptionsAL[i].ToString() == thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text)
                        {
                            // The label shows the matching index i, the position the trackbar
                            // takes on the next line.
                            float showscalevalue = Convert.ToSingle(this.scaleoptionsAL[i].ToString());
                            this.scalelabel.Text = (showscalevalue == -1f ? MDLocalize.GetString("Scale_Fit") : Convert.ToString(showscalevalue * 100) + "%");
                            this.scaletrackBar.Value = i;
                            break;
                        }
                    }

                    foreach (ListViewItem item in thumbnailView.SelectedItems)
                    {
                        // This branch has exactly one selected item, so the loop body runs once. A
                        // stored value outside a trackbar's range would make its Value setter
                        // throw. If these assignments raise change events that reach IPChanged,
                        // the flag keeps them from reprocessing.
                        if (item.Selected)
                        {
                            //General
                            brightnessTrackBar.Value = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text);
                            brightnessNumberUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text;
                            contrastTrackBar.Value = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text);
                            contrastNumberUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text;
                            smoothingStrengthTrackBar.Value = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text);
                            smoothingStrengthnumericUpDown.Text = item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text;
                            smoothingPreserveDetailCheckBox.Checked = Convert.ToBoolean(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text);

                            // Filter text that fails to convert falls back to FILTER.NONE.
                            try
                            {
                                filterComboBox.SelectedValue = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text);
                            }
                            catch
                            {
                                filterComboBox.SelectedValue = FILTER.NONE;
                            }

                            // Runs after the filter combo is set, so the visible panels match the
                            // item's stored filter.
                            FilterUIUpdate(item);

                            // Rebuilds the item's thumbnail from its unprocessed copy in
                            // original_thumbnailArrayList, using the item's current settings, raw
                            // size and rotation. The index found by ImageKey is used for both
                            // lists, so they must keep the same order; deleteselectedimages
                            // removes entries from both to keep it.
                            thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)] = GetThumbNail((Bitmap)IPProcessing(item, (Image)this.original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)], true, false), thumbNailSize, thumbNailSize, thumbBorderColor, int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_WIDTH].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.RAW_HEIGHT].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text));

                            naviPicBox.Image = thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)];
                        }
                    }

                    this.exportBtn.Enabled = true;
                    this.ipTabControl.Enabled = true;
                    this.generalTabPage.Enabled = true;
                    this.scannerTabPage.Enabled = true;
                    this.resetBtn.Enabled = true;
                    // The flag is cleared here and on the early return above. An exception leaves
                    // it set, and later control changes will then skip reprocessing.
                    this.itemSelectionChanged = false;
                }
                else			//Multiple(2 or more) items, or no item selected
                {
                    EnabledScalecontrols(false);
                    // Convert.ToBoolean of the count is false for 0 and true for any other count,
                    // so export is disabled with no selection and enabled for two or more items.
                    this.exportBtn.Enabled = Convert.ToBoolean(thumbnailView.SelectedItems.Count);
                    naviPicBox.Image = null;
                    imageViewPicBox.initparam();
                    imageViewPicBox.Refresh();
                    this.ipTabControl.Enabled = true;
                    this.generalTabPage.Enabled = false;
                    this.scannerTabPage.Enabled = true;
                    // On the first tab, reset needs at least one selected item; on any other tab
                    // it stays enabled even with no selection.
                    if (this.ipTabControl.SelectedIndex == 0)
                    {
                        this.resetBtn.Enabled = Convert.ToBoolean(thumbnailView.SelectedItems.Count);
                    }
                    else
                    {
                        this.resetBtn.Enabled = true;
                    }
                }
                // Runs on both branches and shows the selected count and the current export format
                // in the export tooltip.
                this.ttTip.SetToolTip(this.exportBtn, string.Format(MDLocalize.GetString("ToolTip_Export"), thumbnailView.SelectedItems.Count, exportForm.GetCurrentFormat()));
            }
            catch (TwainException ex)
            {
                // A TwainException is logged and shown as a warning, and the cursor is reset.
                Log.Write(string.Format("thumbnailView_ItemSelectionChanged End : {0}", ex.Message));
                Log.Write("thumbnailView_ItemSelectionChanged End");
                Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Cursor = Cursors.Default;
            Log.Write("thumbnailView_ItemSelectionChanged End");
        }

        /// <summary>
        /// Removes one thumbnail by its list position: the raw file on disk, the image list entry,
        /// the unprocessed copy and the list item, followed by a view refresh. The raw path and
        /// image key are read from the item before it is removed. An index outside the list throws,
        /// and that error is shown in a message box, as is any file error.
        /// </summary>
        private void deleteselectedimages(int thumbnailViewindex)
        {
            try
            {
                // Nothing happens when either list is empty.
                if (thumbnailView.Items.Count > 0 && this.thumbnailImageList.Images.Count > 0)
                {
                    string rawfilename = getrawfilename(thumbnailView.Items[thumbnailViewindex]);
                    if (System.IO.File.Exists(rawfilename))
                    {
                        // The file is deleted only when it exists, so a missing raw file does not
                        // stop the rest of the removal.
                        System.IO.File.Delete(rawfilename);
                    }
                    this.thumbnailImageList.Images.RemoveByKey(thumbnailView.Items[thumbnailViewindex].ImageKey);
                    // Removed at the same position as the list item, which keeps
                    // original_thumbnailArrayList aligned with the list view.
                    this.original_thumbnailArrayList.RemoveAt(thumbnailViewindex);
                    ListViewItem item = thumbnailView.Items[thumbnailViewindex];
                    thumbnailView.Items.Remove(item);
                    UpdateThumbnailView();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// For a RAW_FILENAME of scan001, the path is scan001.raw inside MAIN_ThumbnailsPath, and
        /// Path.Combine supplies the separator.
        /// </summary>
        private string getrawfilename(ListViewItem item)
        {
            // The raw file is named after the RAW_FILENAME column and stored in the thumbnails folder.
            return Path.Combine(zeus.Properties.Settings.Default.MAIN_ThumbnailsPath, item.SubItems[(int)IMAGEPROPERTY.RAW_FILENAME].Text + ".raw");
        }

        /// <summary>
        /// Shared change handler for the adjustment controls. It checks which control raised the
        /// event and writes the new value into the matching subitem of each selected item. It then
        /// reprocesses the image unless itemSelectionChanged is set and copies the value to the
        /// paired trackbar or numeric box. Each branch first compares the stored value with the
        /// control, so if the paired control's own change lands here, the values already match and
        /// the chain stops.
        /// </summary>
        private void IPChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in thumbnailView.SelectedItems)
            {
                if (item.Selected)
                {

                    if (sender == brightnessTrackBar)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text) != brightnessTrackBar.Value)
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text = brightnessTrackBar.Value.ToString();
                            if (!itemSelectionChanged)
                            {
                                IPProcessingOnSelectedItemOfMainFrom(item);
                            }
                            brightnessNumberUpDown.Text = brightnessTrackBar.Value.ToString();
                        }
                    }
                    else if (sender == brightnessNumberUpDown)
                    {
                        // NumericUpDown.Value is decimal, and the cast to int drops any fraction.
                        // Out-of-range input resets the box to the trackbar's value and stores
                        // nothing.
                        int inputValue = (int)((System.Windows.Forms.NumericUpDown)sender).Value;
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text) != inputValue)
                        {
                            if (inputValue > brightnessNumberUpDown.Maximum || inputValue < brightnessNumberUpDown.Minimum)
                            {
                                brightnessNumberUpDown.Text = brightnessTrackBar.Value.ToString();
                            }
                            else
                            {
                                item.SubItems[(int)IMAGEPROPERTY.IP_BRIGHTNESS].Text = inputValue.ToString();
                                if (!itemSelectionChanged)
                                {
                                    IPProcessingOnSelectedItemOfMainFrom(item);
                                }
                                brightnessTrackBar.Value = inputValue;
                            }
                        }
                    }
                    else if (sender == contrastTrackBar)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text) != contrastTrackBar.Value)
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text = contrastTrackBar.Value.ToString();
                            if (!itemSelectionChanged)
                            {
                                IPProcessingOnSelectedItemOfMainFrom(item);
                            }
                            contrastNumberUpDown.Text = contrastTrackBar.Value.ToString();
                        }
                    }
                    else if (sender == contrastNumberUpDown)
                    {
                        int inputValue = (int)((System.Windows.Forms.NumericUpDown)sender).Value;
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text) != inputValue)
                        {
                            if (inputValue > contrastNumberUpDown.Maximum || inputValue < contrastNumberUpDown.Minimum)
                            {
                                contrastNumberUpDown.Text = contrastTrackBar.Value.ToString();
                            }
                            else
                            {
                                item.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text = inputValue.ToString();
                                if (!itemSelectionChanged)
                                {
                                    IPProcessingOnSelectedItemOfMainFrom(item);
                                }
                                contrastTrackBar.Value = inputValue;
                            }
                        }
                    }
                    else if (sender == smoothingStrengthTrackBar)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text) != smoothingStrengthTrackBar.Value)
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text = smoothingStrengthTrackBar.Value.ToString();
                            if (!itemSelectionChanged)
                            {
                                IPProcessingOnSelectedItemOfMainFrom(item);
                            }
                            smoothingStrengthnumericUpDown.Text = smoothingStrengthTrackBar.Value.ToString();
                            // The preserve-detail check box is shown only when smoothing strength
                            // is nonzero.
                            smoothingPreserveDetailCheckBox.Visible = smoothingStrengthTrackBar.Value == 0 ? false : true;
                        }
                    }
                    else if (sender == smoothingStrengthnumericUpDown)
                    {
                        int inputValue = (int)((System.Windows.Forms.NumericUpDown)sender).Value;
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text) != inputValue)
                        {
                            if (inputValue > smoothingStrengthnumericUpDown.Maximum || inputValue < smoothingStrengthnumericUpDown.Minimum)
                            {
                                smoothingStrengthnumericUpDown.Text = smoothingStrengthTrackBar.Value.ToString();
                            }
                            else
                            {
                                item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_STRENGTH].Text = inputValue.ToString();
                                if (!itemSelectionChanged)
                                {
                                    IPProcessingOnSelectedItemOfMainFrom(item);
                                }
                                smoothingStrengthTrackBar.Value = inputValue;
                            }
                            smoothingPreserveDetailCheckBox.Visible = smoothingStrengthTrackBar.Value == 0 ? false : true;
                        }
                    }
                    else if (sender == smoothingPreserveDetailCheckBox)
                    {
                        // This branch stores True or False text without comparing it to the old
                        // value, so every change reprocesses the image unless the flag is set.
                        item.SubItems[(int)IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL].Text = smoothingPreserveDetailCheckBox.Checked.ToString();
                        if (!itemSelectionChanged)
                        {
                            IPProcessingOnSelectedItemOfMainFrom(item);
                        }
                    }
                    else if (sender == filterComboBox)
                    {
                        // This branch updates the filter panels first. It then reprocesses from
                        // the viewer's realimage_backup through IPProcessing instead of
                        // IPProcessingOnSelectedItemOfMainFrom.
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text) != Convert.ToInt32(filterComboBox.SelectedValue))
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text = filterComboBox.SelectedValue.ToString();
                            FilterUIUpdate(item);

                            if (!itemSelectionChanged)
                            {
                                UpdateimageViewPicBoxImage(IPProcessing(item, this.imageViewPicBox.realimage_backup, false, false));
                            }
                        }
                    }
                    else if (sender == filterLuminosityIntensityTrackBar)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text) != filterLuminosityIntensityTrackBar.Value)
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text = filterLuminosityIntensityTrackBar.Value.ToString();
                            if (!itemSelectionChanged)
                            {
                                IPProcessingOnSelectedItemOfMainFrom(item);
                            }
                            filterLuminosityNumberUpDown.Text = filterLuminosityIntensityTrackBar.Value.ToString();
                        }
                    }
                    else if (sender == filterLuminosityNumberUpDown)
                    {
                        // Unlike the brightness box, this comparison uses the decimal Value before
                        // it is cast to int.
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text) != filterLuminosityNumberUpDown.Value)
                        {
                            int inputValue = (int)((System.Windows.Forms.NumericUpDown)sender).Value;
                            if (inputValue > filterLuminosityNumberUpDown.Maximum || inputValue < filterLuminosityNumberUpDown.Minimum)
                            {
                                filterLuminosityNumberUpDown.Text = filterLuminosityIntensityTrackBar.Value.ToString();
                            }
                            else
                            {
                                item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text = inputValue.ToString();
                                if (!itemSelectionChanged)
                                {
                                    IPProcessingOnSelectedItemOfMainFrom(item);
                                }
                                filterLuminosityIntensityTrackBar.Value = inputValue;
                            }
                        }
                    }
                    else if (sender == filterDetailEnhIntensityTrackBar)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text) != filterDetailEnhIntensityTrackBar.Value)
                        {
                            item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text = filterDetailEnhIntensityTrackBar.Value.ToString();
                            if (!itemSelectionChanged)
                            {
                                IPProcessingOnSelectedItemOfMainFrom(item);
                            }
                            filterDetailEnhNumberUpDown.Text = filterDetailEnhIntensityTrackBar.Value.ToString();
                        }
                    }
                    else if (sender == filterDetailEnhNumberUpDown)
                    {
                        if (Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text) != filterDetailEnhNumberUpDown.Value)
                        {
                            int inputValue = (int)((System.Windows.Forms.NumericUpDown)sender).Value;
                            if (inputValue > filterDetailEnhNumberUpDown.Maximum || inputValue < filterDetailEnhNumberUpDown.Minimum)
                            {
                                filterDetailEnhNumberUpDown.Text = filterDetailEnhIntensityTrackBar.Value.ToString();
                            }
                            else
                            {
                                item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text = inputValue.ToString();
                                if (!itemSelectionChanged)
                                {
                                    IPProcessingOnSelectedItemOfMainFrom(item);
                                }
                                filterDetailEnhIntensityTrackBar.Value = inputValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides every filter panel and intensity control and sets the table to ControlLight, then
        /// shows what the item's stored filter needs. The custom, Gaussian blur and USM panels are
        /// filled by their forms, which receive the item and the viewer by ref. The plain filters
        /// only restore the Control background. A filter value that matches no branch leaves
        /// everything hidden.
        /// </summary>
        private void FilterUIUpdate(ListViewItem aSelectedItem)
        {
            Log.Write("FilterUIUpdate Start");
            try
            {
                filterpanel_detailenhancement.Visible = false;
                filterpanel_custom.Visible = false;
                filterpanel_gaussian.Visible = false;
                filterpanel_sharpen.Visible = false;
                this.filterLuminosityIntensityTrackBar.Visible = this.filterLuminosityNumberUpDown.Visible = this.filterDetailEnhIntensityTrackBar.Visible = this.filterDetailEnhNumberUpDown.Visible = false;

                filtertableLayoutPanel.BackColor = System.Drawing.SystemColors.ControlLight;

                FILTER selectedFilter = (FILTER)Convert.ToInt32(aSelectedItem.SubItems[(int)IMAGEPROPERTY.IP_FILTER].Text);

                if (selectedFilter == FILTER.CUSTOM)
                {
                    filterpanel_custom.Visible = true;
                    // Custom Matrix 필터 parameter는 image와 연관됨으로 인해 객체 복사 하지 않음
                    ListViewItem lvi = aSelectedItem;
                    filtercustomForm.FilterCustom_Shown(ref lvi, ref imageViewPicBox);
                }
                else if (selectedFilter == FILTER.GUSSIANBLUR)
                {
                    filterpanel_gaussian.Visible = true;
                    // Gussian Blur 필터 parameter는 image와 연관됨으로 인해 객체 복사 하지 않음
                    ListViewItem lvi = aSelectedItem;
                    filtergaussianblurForm.FilterGaussianBlur_Shown(ref lvi, ref imageViewPicBox);
                }
                else if (selectedFilter == FILTER.USM)
                {
                    filterpanel_sharpen.Visible = true;
                    // USM 필터 parameter는 image와 연관됨으로 인해 객체 복사 하지 않음
                    ListViewItem lvi = aSelectedItem;
                    filterusmForm.FilterUSM_Shown(ref lvi, ref imageViewPicBox);
                }
                else if (selectedFilter == FILTER.NONE || selectedFilter == FILTER.BLUR || selectedFilter == FILTER.BLURMORE || selectedFilter == FILTER.EDGEENHANCEMENT)
                {
                    filtertableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
                }
                else if (selectedFilter == FILTER.DETAILENHANCEMENT)
                {
                    try
                    {
                        // A stored intensity that fails to convert, or lies outside the trackbar's
                        // range, throws. The trackbar then shows its minimum, and the numeric box
                        // copies the trackbar.
                        filterDetailEnhIntensityTrackBar.Value = Convert.ToInt32(aSelectedItem.SubItems[(int)IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY].Text);
                    }
                    catch
                    {
                        filterDetailEnhIntensityTrackBar.Value = filterDetailEnhIntensityTrackBar.Minimum;
                    }
                    filterDetailEnhNumberUpDown.Text = filterDetailEnhIntensityTrackBar.Value.ToString();
                    filterpanel_detailenhancement.Visible = true;
                    this.filterDetailEnhIntensityTrackBar.Visible = this.filterDetailEnhNumberUpDown.Visible = true;
                }
                else if (selectedFilter == FILTER.LUMINOSITY)
                {
                    try
                    {
                        filterLuminosityIntensityTrackBar.Value = Convert.ToInt32(aSelectedItem.SubItems[(int)IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY].Text);
                    }
                    catch
                    {
                        filterLuminosityIntensityTrackBar.Value = filterLuminosityIntensityTrackBar.Minimum;
                    }
                    filterLuminosityNumberUpDown.Text = filterLuminosityIntensityTrackBar.Value.ToString();
                    // Luminosity reuses the detail enhancement panel but shows its own trackbar
                    // and box in it instead of the detail ones.
                    filterpanel_detailenhancement.Visible = true;
                    this.filterLuminosityIntensityTrackBar.Visible = this.filterLuminosityNumberUpDown.Visible = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception here is shown in a message box, and the panels are left in
                // whatever state they reached.
                Log.Write("FilterUIUpdate End");
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Log.Write("FilterUIUpdate End");
        }
        #endregion
    }
}
