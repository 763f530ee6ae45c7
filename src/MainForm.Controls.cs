/*
 * Sets up and drives MainForm's editing controls: start-up settings, the scanner-or-hardware-key
 * check, the function panels and the embedded filter forms. It also handles the lamp choice sent
 * to the scanner, quarter-turn rotation, the zoom trackbar and the navigator's draggable red
 * rectangle. Each page's settings are kept as text in its thumbnail list item's subitems, indexed
 * by IMAGEPROPERTY; rotation and zoom write there and then refresh the thumbnail, the preview box
 * and the navigator. The navigator keeps naviPic_ImgRect, where the page is drawn, and
 * naviPic_DrawRect, the visible part, which is clamped inside the first while it is dragged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NTwain;
using NTwain.Data;

namespace zeus
{
    public partial class MainForm : Form
    {
        // The zoom steps of the scale trackbar; "fit" (-1) is put in among them by its own scale.
        private static readonly float[] zoomsteps = { 0.125f, 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2f, 3f, 4f };

        #region start-up
        private void InitParamByAP()
        {
            Log.Write("InitParamByAP Start");
            // The ini file is looked for beside the executable.
            APIniFilename = Path.Combine(Application.StartupPath, "SWCubi.ini");
            // Thumbnail settings are kept in the backup directory.
            APSettingsFile = MDUtilities.DefaultBackupDirectory + "\\ThumbnailSettings.dat";
            if (String.IsNullOrEmpty(Properties.Settings.Default.MAIN_ThumbnailsPath))
            {
                // An empty setting falls back to a Thumbnails folder under the backup directory.
                // The path ends in a backslash, so file names can be appended straight to it.
                Properties.Settings.Default.MAIN_ThumbnailsPath = MDUtilities.DefaultBackupDirectory + "\\Thumbnails\\";
            }
            // Each function flag is set to 1, so Initiptabcontrol shows every panel; any other
            // value would hide that panel.
            functionneed.brightness = 1;
            functionneed.contrast = 1;
            functionneed.texturesmppthing = 1;
            functionneed.filters = 1;
            functionneed.rotate = 1;
            functionneed.lampsettings = 1;
            Log.Write("InitParamByAP End");
        }

        /// <summary>
        /// Passes with the supported scanner open. Without it the program runs only on the
        /// hardware key, which must answer the challenge as the key library encrypts it.
        /// </summary>
        private void CheckSupportedScannerAndDongle()
        {
            Log.Write("CheckSupportedScannerAndDongle Start");
            // Only an open source (state 4) whose name equals MDUtilities.twainDSName passes here;
            // any other TWAIN source still needs the hardware key.
            if (_twain.State == 4 && _twain.CurrentSource != null && _twain.CurrentSource.Name.Equals(MDUtilities.twainDSName))
            {
                Log.Write("CheckSupportedScannerAndDongle End");
                return;
            }
            // The tick count makes the challenge vary from call to call. The key's answer must
            // equal the encryption of that challenge, and an answer of 0 fails even if the
            // encryption also gives 0.
            uint challenge = GetTickCount();
            uint answer = MIIDongle_CheckHardwareKey(0, challenge);
            if (answer == 0 || answer != MIIDongle_XDWORDEncrypt(challenge, 0))
            {
                Log.Write("CheckSupportedScannerAndDongle End : no hardware key");
                MessageBox.Show(String.Format(MDLocalize.GetString("Msg_DIInstalled"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Exit(0) ends the process here, so nothing after this check runs without the
                // scanner or the key.
                System.Environment.Exit(0);
            }
            Log.Write("CheckSupportedScannerAndDongle End");
        }

        /// <summary>
        /// Shows the panels of the functions this product has, and puts the filter forms into
        /// their panels.
        /// </summary>
        private void Initiptabcontrol()
        {
            Log.Write("Initiptabcontrol Start");
            brightnesspanel.Visible = functionneed.brightness == 1;
            contrastpanel.Visible = functionneed.contrast == 1;
            texturesmoothingpanel.Visible = functionneed.texturesmppthing == 1;
            filterpanel.Visible = functionneed.filters == 1;
            rotatepanel.Visible = functionneed.rotate == 1;
            // Every control on the scanner tab is shown or hidden by the one lamp-settings flag.
            foreach (Control control in scannerTabPage.Controls)
            {
                control.Visible = functionneed.lampsettings == 1;
            }

            // The two arrays pair by index: the Custom, sharpen and Gaussian forms with their
            // panels.
            Form[] filterforms = { filtercustomForm, filterusmForm, filtergaussianblurForm };
            Panel[] filterpanels = { filterpanel_custom, filterpanel_sharpen, filterpanel_gaussian };
            for (int i = 0; i < filterforms.Length; i++)
            {
                // A form must stop being top-level before Controls.Add accepts it as a child;
                // WinForms throws otherwise.
                filterforms[i].TopLevel = false;
                filterforms[i].FormBorderStyle = FormBorderStyle.None;
                filterforms[i].Dock = DockStyle.Fill;
                filterpanels[i].Controls.Add(filterforms[i]);
                filterforms[i].BringToFront();
                // A child form stays hidden until Show is called.
                filterforms[i].Show();
            }
            Log.Write("Initiptabcontrol End");
        }

        private void InitScannerControlView()
        {
            Log.Write("InitScannerControlView Start");
            // Any stored number other than ALL or LEFT selects the right lamp.
            RadioButton lampRadioBtn = lampStatusNumber == (int)LAMP.ALL ? allLampRadioBtn : lampStatusNumber == (int)LAMP.LEFT ? leftLampRadioBtn : rightLampRadioBtn;
            lampRadioBtn.Checked = true;
            // Called directly because setting Checked on a button that is already checked raises
            // no CheckedChanged. The call also updates the pictures and sends the lamp to an open
            // scanner.
            LampRadioBtn_CheckedChanged(lampRadioBtn, EventArgs.Empty);
            Log.Write("InitScannerControlView End");
        }
        #endregion

        #region lamp, rotation, reset
        private void LampRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // A change fires for both the button turned off and the one turned on; only the one
            // turned on goes on.
            if (!((RadioButton)sender).Checked)
            {
                return;
            }
            Log.Write("LampRadioBtn_CheckedChanged Start");
            lampStatusNumber = sender == allLampRadioBtn ? (int)LAMP.ALL : sender == leftLampRadioBtn ? (int)LAMP.LEFT : (int)LAMP.RIGHT;
            // Each picture shows its highlighted image only when its own lamp is the chosen one.
            pictureBox1.Image = lampStatusNumber == (int)LAMP.LEFT ? Properties.Resources.left_light_chang : Properties.Resources.left_light;
            pictureBox2.Image = lampStatusNumber == (int)LAMP.ALL ? Properties.Resources.All_light_chang : Properties.Resources.All_light;
            pictureBox3.Image = lampStatusNumber == (int)LAMP.RIGHT ? Properties.Resources.Right_light_chang : Properties.Resources.Right_light;

            // The lamp is sent only while a source is open (state 4 or higher); otherwise the
            // choice is only kept in lampStatusNumber.
            if (_twain != null && _twain.State >= 4)
            {
                TWOneValue v = new TWOneValue();
                v.Item = Convert.ToUInt32(lampStatusNumber);
                // The number goes as a UInt16 one-value container under the program's own lamp
                // capability id, cast to CapabilityId.
                v.ItemType = ItemType.UInt16;
                // The using block disposes the capability once it has been sent.
                using (TWCapability capLampUp = new TWCapability((CapabilityId)CAP_AUTOLAMPCONTROL_STR.ICAP_LAMPUP_CONTROL, v))
                    _twain.CurrentSource.DGControl.Capability.MiiSetCurrent(capLampUp);
            }
            Log.Write("LampRadioBtn_CheckedChanged End");
        }

        /// <summary>
        /// Turns each selected page a quarter turn, left or right, and its thumbnail, preview
        /// and navigator with it.
        /// </summary>
        private void rotate_Clicked(object sender, EventArgs e)
        {
            Log.Write("rotate_Clicked Start");
            int rotation = 0;
            foreach (ListViewItem item in thumbnailView.SelectedItems)
            {
                // The rotation text must be an integer, or Convert.ToInt32 throws.
                rotation = Convert.ToInt32(item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text);
                // Left adds 3, which is one step back modulo 4: 0 turned left gives 3, and 3
                // turned right gives 0.
                rotation = (rotation + (sender == leftRotateBtn ? 3 : 1)) % 4;
                item.SubItems[(int)IMAGEPROPERTY.IP_ROTATION].Text = rotation.ToString();
                Updateselectedthumbnail(item);
            }
            // With several pages selected, only their thumbnails change. With one page, the
            // preview and navigator also take the rotation computed last, which is that page's.
            if (thumbnailView.SelectedItems.Count == 1)
            {
                imageViewPicBox.rotatechanged(rotation);
                naviPic_ImgRect = GetImageRectangleofNaviImg(thumbnailView.SelectedItems[0]);
                UpdateNaviCropRect();
            }
            Log.Write("rotate_Clicked End");
        }

        private void ipTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            Log.Write("ipTabControl_SelectedIndexChanged Start");
            // Reset is disabled only on the first tab while no page is selected.
            resetBtn.Enabled = ipTabControl.SelectedIndex != 0 || thumbnailView.SelectedItems.Count > 0;
            Log.Write("ipTabControl_SelectedIndexChanged End");
        }
        #endregion

        #region zoom and navigator
        /// <summary>
        /// Fills scaleoptionsAL with the zoom steps and -1 for "fit", ordered by scale, and puts
        /// the trackbar on "fit".
        /// </summary>
        private void InitScalecontrol(float fitscale)
        {
            Log.Write("InitScalecontrol Start");
            // Example: with fitscale 0.6, the steps 0.125, 0.25 and 0.5 go in first, then -1
            // before 0.75, giving 10 entries with "fit" at index 3. A fitscale equal to a step
            // puts -1 after that step. A fitscale of 4 or more puts -1 at the end.
            scaleoptionsAL.Clear();
            foreach (float step in zoomsteps)
            {
                if (fitscale < step && !scaleoptionsAL.Contains(-1f))
                {
                    scaleoptionsAL.Add(-1f);
                }
                scaleoptionsAL.Add(step);
            }
            if (!scaleoptionsAL.Contains(-1f))
            {
                scaleoptionsAL.Add(-1f);
            }
            // Setting the range here must not store "fit" into the selected page.
            scaletrackBar.ValueChanged -= new EventHandler(scaletrackBar_ValueChanged);
            // Setting Maximum below the current Value moves Value, which is why the handler is
            // detached above.
            scaletrackBar.Minimum = 0;
            scaletrackBar.Maximum = scaleoptionsAL.Count - 1;
            scaletrackBar.Value = scaleoptionsAL.IndexOf(-1f);
            scaletrackBar.ValueChanged += new EventHandler(scaletrackBar_ValueChanged);
            // The label is set here because the detached handler did not run.
            scalelabel.Text = MDLocalize.GetString("Scale_Fit");
            Log.Write("InitScalecontrol End");
        }

        private void EnabledScalecontrols(bool enabled)
        {
            // The chained assignment gives all five controls the same state.
            zoominBtn.Enabled = zoomoutBtn.Enabled = fitimageBtn.Enabled = actualimageBtn.Enabled = scaletrackBar.Enabled = enabled;
        }

        private void scaletrackBar_ValueChanged(object sender, EventArgs e)
        {
            Log.Write("scaletrackBar_ValueChanged Start");
            // -1 stands for fit; any other value shows as a percentage in the current culture's
            // number format, for example 0.125 as 12.5%.
            float showscalevalue = Convert.ToSingle(scaleoptionsAL[scaletrackBar.Value]);
            scalelabel.Text = (showscalevalue == -1f ? MDLocalize.GetString("Scale_Fit") : Convert.ToString(showscalevalue * 100) + "%");
            if (thumbnailView.SelectedItems.Count == 1)
            {
                // The chosen entry, -1 for fit, is stored in the page's SCALE_VALUE subitem, so
                // the zoom stays with that page.
                thumbnailView.SelectedItems[0].SubItems[(int)IMAGEPROPERTY.SCALE_VALUE].Text = scaleoptionsAL[scaletrackBar.Value].ToString();
                imageViewPicBox.scalechanged(showscalevalue);
            }
            Log.Write("scaletrackBar_ValueChanged End");
        }

        public void zoominBtn_Click(object sender, EventArgs e)
        {
            // The bounds check keeps Value inside the trackbar's range; ValueChanged then does the
            // actual zoom.
            if (scaletrackBar.Enabled && scaletrackBar.Value < scaletrackBar.Maximum)
            {
                scaletrackBar.Value++;
            }
        }

        public void zoomoutBtn_Click(object sender, EventArgs e)
        {
            if (scaletrackBar.Enabled && scaletrackBar.Value > scaletrackBar.Minimum)
            {
                scaletrackBar.Value--;
            }
        }

        public void fitimageBtn_Click(object sender, EventArgs e)
        {
            if (scaletrackBar.Enabled)
            {
                // InitScalecontrol always adds -1, so it is found once that method has run.
                scaletrackBar.Value = scaleoptionsAL.IndexOf(-1f);
            }
        }

        private void actualimageBtn_Click(object sender, EventArgs e)
        {
            if (scaletrackBar.Enabled)
            {
                // 1 is one of zoomsteps, so once InitScalecontrol has run it is found.
                scaletrackBar.Value = scaleoptionsAL.IndexOf(1f);
            }
        }

        private void naviPicBox_Paint(object sender, PaintEventArgs e)
        {
            if (naviPicBox.Image != null && thumbnailView.SelectedItems.Count == 1)
            {
                // The red rectangle is drawn only when exactly one page is selected.
                e.Graphics.DrawRectangle(penRed, naviPic_DrawRect.X, naviPic_DrawRect.Y, naviPic_DrawRect.Width, naviPic_DrawRect.Height);
            }
        }

        private void naviPicBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only with the left button pressed inside the red rectangle.
            if (e.Button == MouseButtons.Left && naviPicBox.Image != null && naviPic_DrawRect.Contains(e.Location))
            {
                naviPic_dragging = true;
                naviPic_start = e.Location;
            }
        }

        /// <summary>
        /// Moves the red rectangle with the mouse, kept inside the page, and the preview with it.
        /// </summary>
        private void naviPicBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (!naviPic_dragging)
            {
                return;
            }
            RectangleF rect = naviPic_DrawRect;
            // Moves by the mouse's change since the last event, then clamps. Example: with the
            // page drawn from X 10 to 110 and a rectangle 30 wide, X stays between 10 and 80.
            rect.Offset(e.X - naviPic_start.X, e.Y - naviPic_start.Y);
            rect.X = Math.Max(naviPic_ImgRect.Left, Math.Min(rect.X, naviPic_ImgRect.Right - rect.Width));
            rect.Y = Math.Max(naviPic_ImgRect.Top, Math.Min(rect.Y, naviPic_ImgRect.Bottom - rect.Height));
            // The start point follows the mouse even when the rectangle was clamped. The rectangle
            // therefore moves back as soon as the mouse reverses, not once the pointer returns to
            // it.
            naviPic_start = e.Location;
            // The navigator is redrawn and the preview moved only when the rectangle actually
            // moved.
            if (!rect.Equals(naviPic_DrawRect))
            {
                naviPic_DrawRect = rect;
                naviPicBox.Refresh();
                imageViewPicBox.move_drawrectchangedbynavipicbox(naviPic_DrawRect, naviPic_ImgRect);
            }
        }

        private void naviPicBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (naviPic_dragging)
            {
                naviPic_dragging = false;
                // During the drag the preview only moves its view; its full update is done once,
                // here on release.
                imageViewPicBox.updaterealimage();
            }
        }

        private void naviPicBox_Resize(object sender, EventArgs e)
        {
            if (thumbnailView.SelectedItems.Count == 1)
            {
                // A resize changes where the navigator's picture is drawn, so both rectangles are
                // worked out again.
                naviPic_ImgRect = GetImageRectangleofNaviImg(thumbnailView.SelectedItems[0]);
                UpdateNaviCropRect();
            }
        }

        /// <summary>
        /// The rectangle the navigator draws its picture in. ImageRectangle is not public on
        /// PictureBox, so it is read by reflection; Mono's PictureBox has none, and there it is
        /// worked out as the Zoom size mode draws.
        /// </summary>
        private Rectangle GetNaviImageBounds()
        {
            // NonPublic and Public are both given, so the property is found whichever way the
            // platform declares it.
            PropertyInfo property = naviPicBox.GetType().GetProperty("ImageRectangle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (property != null)
            {
                return (Rectangle)property.GetValue(naviPicBox, null);
            }
            // This path needs Image set. Example: client 200x150 and image 400x200 give ratio
            // min(0.5, 0.75) = 0.5 and a drawn size of 200x100, so the rectangle is (0, 25, 200,
            // 100).
            Size client = naviPicBox.ClientSize;
            Size image = naviPicBox.Image.Size;
            float ratio = Math.Min((float)client.Width / image.Width, (float)client.Height / image.Height);
            Size drawn = new Size((int)(image.Width * ratio), (int)(image.Height * ratio));
            return new Rectangle((client.Width - drawn.Width) / 2, (client.Height - drawn.Height) / 2, drawn.Width, drawn.Height);
        }

        private void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
            AdjustGeneralTabPanelsWidth();
        }

        private void flowLayoutPanel_forgeneraltabpage_SizeChanged(object sender, EventArgs e)
        {
            AdjustGeneralTabPanelsWidth();
        }

        // Keeps the panels of the general tab as wide as their flow panel.
        private void AdjustGeneralTabPanelsWidth()
        {
            foreach (Control control in flowLayoutPanel_forgeneraltabpage.Controls)
            {
                if (control is Panel)
                {
                    // Each panel gets the flow panel's client width less the flow panel's own left
                    // and right margins.
                    control.Width = flowLayoutPanel_forgeneraltabpage.ClientSize.Width - flowLayoutPanel_forgeneraltabpage.Margin.Size.Width;
                }
            }
        }
        #endregion

        #region list items
        /// <summary>
        /// The list item of one page: columns as IMAGEPROPERTY, given in order but for
        /// IP_FILTER_INTENSITY, which is "1" as SaveSettings writes it, and VERSION, which is
        /// taken from version.
        /// </summary>
        private ListViewItem NewListViewItem(string key, string version, params string[] columns)
        {
            // columns[0] becomes the item text, which is subitem 0, so Count is 1 before the loop.
            ListViewItem item = new ListViewItem(columns[0]);
            item.ImageKey = key;
            for (int i = 1; i < columns.Length; i++)
            {
                // Checked before each add. When the next index is IP_FILTER_INTENSITY, "1" goes
                // there and the remaining columns shift one place. If VERSION is the index after
                // it, both are put in during the same pass. If the columns run out first, neither
                // is added.
                if (item.SubItems.Count == (int)IMAGEPROPERTY.IP_FILTER_INTENSITY)
                {
                    item.SubItems.Add("1");
                }
                if (item.SubItems.Count == (int)IMAGEPROPERTY.VERSION)
                {
                    item.SubItems.Add(convertAPsettingversionfromolderversion(version));
                }
                item.SubItems.Add(columns[i]);
            }
            return item;
        }

        /// <summary>
        /// The key of a stored page: its date and the six-digit index of its raw file's name.
        /// </summary>
        private string convertImageKey(string fileName, string createDate)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            // Takes the last six characters of the name without its extension: "page000042.raw"
            // with date "X" gives "X000042". A name shorter than six characters throws.
            return createDate + name.Substring(name.Length - 6);
        }
        #endregion
    }
}
