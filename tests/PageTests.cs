/*
 * Drives the main window through one fresh Program per test: most tests scan pages with the scan
 * button, select them in the thumbnail list, then set controls or call the form's handlers by
 * name. Each test checks the page's list columns, the controls and the preview image. Every touch
 * of a control goes through Ui.Run. Program.Difference measures the mean per-channel gap between
 * two images, so thresholds such as < 2 or > 10 are on a 0 to 255 scale.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>Scanning, selecting, viewing and adjusting pages in the main window.</summary>
    public class PageTests
    {
        /// <summary>
        /// Scans one page with the scan button and one with the scan-setup button. Program.Click
        /// waits only for the window to take input again, so the wait that follows also requires
        /// the second list item before anything is checked.
        /// </summary>
        [Fact]
        public void ScanAndScanSetupEachAddAPage()
        {
            using (Program program = new Program())
            {
                program.Scan();
                program.Click("scanSetupBtn");
                Assert.True(Ui.Run(() => Ui.WaitFor(() => program.Thumbnails.Items.Count == 2 && program.Form.Enabled)));
                // Each listed page must have its raw file under the thumbnails folder, named by
                // its RAW_FILENAME column plus .raw. Its raw width must be 160, the width of the
                // test page Program draws.
                foreach (ListViewItem item in Ui.Run(() => program.Thumbnails.Items))
                {
                    string raw = Path.Combine((string)Program.Settings["MAIN_ThumbnailsPath"], program.Column(item, IMAGEPROPERTY.RAW_FILENAME) + ".raw");
                    // The path is checked with '/' separators, so the stored path's backslashes
                    // cannot make an existing file look absent.
                    Assert.True(File.Exists(raw.Replace('\\', '/')), raw);
                    Assert.Equal("160", program.Column(item, IMAGEPROPERTY.RAW_WIDTH));
                }
                // Scanning also writes the settings file that a later start reads the page list
                // from.
                Assert.True(File.Exists(MainForm.APSettingsFile.Replace('\\', '/')));
            }
        }

        [Fact]
        public void SelectingAPageShowsItsValuesAndTwoPagesDisableThePerPageControls()
        {
            using (Program program = new Program())
            {
                program.Scan(2);
                ListViewItem second = program.Select(1);
                // The second page's contrast column is written directly, bypassing the controls,
                // so the later check proves the trackbar is loaded from the column.
                Ui.Run(() => second.SubItems[(int)IMAGEPROPERTY.IP_CONTRAST].Text = "-30");
                // Selecting the first page and then the second again makes the window reload the
                // second page's values. The check that follows expects -30 on the contrast
                // trackbar, a navigator image, a preview and an enabled general tab.
                program.Select(0);
                program.Select(1);
                Ui.Run(() =>
                {
                    Assert.Equal(-30, program.Control<TrackBar>("contrastTrackBar").Value);
                    Assert.NotNull(program.Control<PictureBox>("naviPicBox").Image);
                    Assert.NotNull(program.Preview.realimage);
                    Assert.True(program.Control<TabPage>("generalTabPage").Enabled);
                });
                // With two pages selected, the per-page controls turn off and the navigator shows
                // no image.
                program.Select(0, 1);
                Ui.Run(() =>
                {
                    Assert.False(program.Control<TabPage>("generalTabPage").Enabled);
                    Assert.False(program.Control<TrackBar>("scaletrackBar").Enabled);
                    Assert.Null(program.Control<PictureBox>("naviPicBox").Image);
                });
            }
        }

        [Fact]
        public void ZoomControlsAndKeysChangeTheScaleAndTheNavigatorMovesThePreview()
        {
            // A colour page larger than the preview, so that at 100 % the part in view fills it.
            string large = Path.Combine(Ui.DataHome, "large.png");
            // The 160x220 test page is stretched to 850x1100 at 100 dpi.
            using (Bitmap small = new Bitmap(Program.PageFile))
            using (Bitmap page = new Bitmap(small, 850, 1100))
            {
                page.SetResolution(100, 100);
                page.Save(large, System.Drawing.Imaging.ImageFormat.Png);
            }
            using (Program program = new Program())
            {
                // SCANNER_STUB_PAGE points at the large page for this one scan and is set back in
                // finally, so later scans get the small page even if Scan throws.
                Environment.SetEnvironmentVariable("SCANNER_STUB_PAGE", large);
                try { program.Scan(); }
                finally { Environment.SetEnvironmentVariable("SCANNER_STUB_PAGE", Program.PageFile); }
                ListViewItem page = program.Select(0);
                Ui.Run(() =>
                {
                    Label label = program.Control<Label>("scalelabel");
                    // A freshly scanned page opens fitted. The actual-size button then switches
                    // the view to 100%.
                    Assert.Equal("Fit", label.Text);
                    program.Control<Button>("actualimageBtn").PerformClick();
                    Assert.Equal("100%", label.Text);
                    // The screen shows the page's part in view.
                    program.Preview.Refresh();
                    // The condition never holds, so the wait runs its whole timeout and gives the
                    // repaint time to reach the screen before the capture.
                    Ui.WaitFor(() => false, 300);
                    Rectangle client = program.Preview.RectangleToScreen(program.Preview.ClientRectangle);
                    // At 100% the image in view is exactly the client size, which lets it be
                    // compared with a screen capture of the client area; the mean gap must stay
                    // under 2.
                    Assert.Equal(client.Size, program.Preview.realimage.Size);
                    using (Bitmap screen = new Bitmap(client.Width, client.Height))
                    {
                        using (Graphics g = Graphics.FromImage(screen)) g.CopyFromScreen(client.Location, Point.Empty, client.Size);
                        Assert.True(Program.Difference(program.Preview.realimage, screen) < 2);
                    }
                    // Over the raw read limit the part in view is read in tiles: the same picture.
                    Bitmap read = new Bitmap(program.Preview.realimage);
                    // A raw read limit of 0 puts every page over it. Toggling fit and actual size
                    // then rereads the view by the tiled path, and the result must match the first
                    // read to a mean gap under 1.
                    Ini.maxsizeofreadingraw = 0;
                    program.Control<Button>("fitimageBtn").PerformClick();
                    program.Control<Button>("actualimageBtn").PerformClick();
                    Assert.True(Program.Difference(read, program.Preview.realimage) < 1);
                    // SCALE_VALUE holds the scale as a factor: 1 at 100%, and -1 for Fit as
                    // checked at the end.
                    Assert.Equal("1", page.SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text);
                    // The zoom steps trace as 100% then zoom in to 150%, Ctrl+Add to 200%,
                    // Ctrl+Subtract back to 150%, and zoom out to 100%. The key handler is called
                    // by name with a built KeyEventArgs.
                    program.Control<Button>("zoominBtn").PerformClick();
                    Assert.Equal("150%", label.Text);
                    Ui.Call(program.Form, "MainForm_KeyDown", program.Form, new KeyEventArgs(Keys.Control | Keys.Add));
                    Assert.Equal("200%", label.Text);
                    Ui.Call(program.Form, "MainForm_KeyDown", program.Form, new KeyEventArgs(Keys.Control | Keys.Subtract));
                    program.Control<Button>("zoomoutBtn").PerformClick();
                    Assert.Equal("100%", label.Text);
                    // The scale trackbar at its maximum gives 400%, where the view covers a small
                    // part of the page and has room to move.
                    program.Control<TrackBar>("scaletrackBar").Value = program.Control<TrackBar>("scaletrackBar").Maximum;
                    Assert.Equal("400%", label.Text);

                    // Dragging the red rectangle of the navigator moves the part the preview shows.
                    RectangleF before = program.Preview.move_drawrect;
                    // The navigator's rectangle is read by name from the form. The drag starts at
                    // its centre, rounded to whole pixels, and ends 20 right and 30 down, so the
                    // part shown must move right and down too.
                    RectangleF rect = Ui.Get<RectangleF>(program.Form, "naviPic_DrawRect");
                    Point start = Point.Round(new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                    Ui.Call(program.Form, "naviPicBox_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, start.X, start.Y, 0));
                    Ui.Call(program.Form, "naviPicBox_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, start.X + 20, start.Y + 30, 0));
                    Ui.Call(program.Form, "naviPicBox_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 0, start.X + 20, start.Y + 30, 0));
                    Assert.True(program.Preview.move_drawrect.X > before.X && program.Preview.move_drawrect.Y > before.Y);

                    program.Control<Button>("fitimageBtn").PerformClick();
                    Assert.Equal("Fit", label.Text);
                    Assert.Equal("-1", page.SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text);
                });
            }
        }

        /// <summary>
        /// Brightness set on the trackbar must reach the page column and the numeric box. Contrast
        /// set on the numeric box must reach the column and the trackbar, so each pair stays in
        /// step both ways.
        /// </summary>
        [Fact]
        public void BrightnessAndContrastChangeThePreviewAndTheThumbnail()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                // The copies keep the before images fixed while the controls change the live ones.
                Bitmap preview = Program.Copy(program.Preview.realimage);
                Bitmap thumbnail = Program.Copy(Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images[0]));
                Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = 60);
                Assert.Equal("60", program.Column(page, IMAGEPROPERTY.IP_BRIGHTNESS));
                Assert.Equal("60", Ui.Run(() => program.Control<NumericUpDown>("brightnessNumberUpDown").Text));
                Ui.Run(() => program.Control<NumericUpDown>("contrastNumberUpDown").Value = -50);
                Assert.Equal("-50", program.Column(page, IMAGEPROPERTY.IP_CONTRAST));
                Assert.Equal(-50, Ui.Run(() => program.Control<TrackBar>("contrastTrackBar").Value));
                // Brightness 60 and contrast -50 together must move both the preview and the first
                // thumbnail by a mean of more than 10 per channel.
                Assert.True(Program.Difference(preview, Program.Copy(program.Preview.realimage)) > 10);
                Assert.True(Program.Difference(thumbnail, Program.Copy(Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images[0]))) > 10);
            }
        }

        [Fact]
        public void TextureSmoothingStrengthAndPreserveDetailChangeThePreview()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                Bitmap preview = Program.Copy(program.Preview.realimage);
                // Smoothing strength 3 must change the preview by a mean of more than 2. Checking
                // preserve detail must then change the smoothed result again, by the smaller
                // margin of 0.2.
                Ui.Run(() => program.Control<TrackBar>("smoothingStrengthTrackBar").Value = 3);
                Assert.Equal("3", program.Column(page, IMAGEPROPERTY.IP_SMOOTHING_STRENGTH));
                Bitmap smoothed = Program.Copy(program.Preview.realimage);
                Assert.True(Program.Difference(preview, smoothed) > 2);
                Ui.Run(() => program.Control<CheckBox>("smoothingPreserveDetailCheckBox").CheckState = CheckState.Checked);
                Assert.Equal("True", program.Column(page, IMAGEPROPERTY.IP_SMOOTHING_PRESERVEDETAIL));
                Assert.True(Program.Difference(smoothed, Program.Copy(program.Preview.realimage)) > 0.2);
            }
        }

        [Fact]
        public void RotatingTurnsThePageItsThumbnailAndThePreview()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                Size before = Ui.Run(() => program.Preview.moveimage.Size);
                // A right turn sets ROTATION to 1 and swaps the preview's width and height.
                program.Click("rightRotateBtn");
                Assert.Equal("1", program.Column(page, IMAGEPROPERTY.IP_ROTATION));
                Assert.Equal(new Size(before.Height, before.Width), Ui.Run(() => program.Preview.moveimage.Size));
                // Rotation counts quarter turns modulo 4: from 1, the two left turns give 0 and
                // then 3.
                program.Click("leftRotateBtn");
                program.Click("leftRotateBtn");
                Assert.Equal("3", program.Column(page, IMAGEPROPERTY.IP_ROTATION));
            }
        }

        [Fact]
        public void ResetPutsTheSelectedPagesBackToTheDefaults()
        {
            using (Program program = new Program())
            {
                program.Scan(2);
                program.Select(0);
                // The two pages get different changes: the first gets brightness 20 and a right
                // turn, the second the blur filter. Reset with both selected must put all three
                // columns of both pages back to 0.
                Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = 20);
                program.Click("rightRotateBtn");
                ListViewItem second = program.Select(1);
                Ui.Run(() => program.Control<ComboBox>("filterComboBox").SelectedValue = (int)FILTER.BLUR);
                program.Select(0, 1);
                program.Click("resetBtn");
                foreach (ListViewItem item in Ui.Run(() => program.Thumbnails.Items))
                {
                    Assert.Equal("0", program.Column(item, IMAGEPROPERTY.IP_BRIGHTNESS));
                    Assert.Equal("0", program.Column(item, IMAGEPROPERTY.IP_ROTATION));
                    Assert.Equal("0", program.Column(item, IMAGEPROPERTY.IP_FILTER));
                }
            }
        }

        [Fact]
        public void TheLampChoiceReachesTheScanner()
        {
            using (Program program = new Program())
            {
                // The lamp choice is a TWAIN capability; its id is the program's own enum value
                // cast to NTwain's CapabilityId.
                NTwain.Data.CapabilityId lamp = (NTwain.Data.CapabilityId)CAP_AUTOLAMPCONTROL_STR.ICAP_LAMPUP_CONTROL;
                // A fresh start has the right lamp set. Checking each radio button must set the
                // matching value on the current source at once.
                Assert.Equal((uint)LAMP.RIGHT, program.Twain.CurrentSource.CapabilityValues[lamp]);
                Ui.Run(() => program.Control<RadioButton>("leftLampRadioBtn").Checked = true);
                Assert.Equal((uint)LAMP.LEFT, program.Twain.CurrentSource.CapabilityValues[lamp]);
                Ui.Run(() => program.Control<RadioButton>("allLampRadioBtn").Checked = true);
                Assert.Equal((uint)LAMP.ALL, program.Twain.CurrentSource.CapabilityValues[lamp]);
            }
        }
    }
}
