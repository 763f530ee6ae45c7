/*
 * Export-settings dialog that lets the user choose the output folder, the file-name pattern (date,
 * text or no prefix, plus an optional six-digit counter) and the image format with its TIFF
 * compression or JPEG quality. The constructor fills the combo boxes, and the Shown handler loads
 * the stored values from Properties.Settings.Default into the controls. Change handlers keep the
 * visible controls and the example file name in step, and the OK button writes the control state
 * back to the settings and to a plug-in INI file. Public helpers let callers build the next output
 * path and advance the counter from the saved settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Collections.Specialized;

namespace zeus {
	public class ExportSettingsForm : System.Windows.Forms.Form {
		/// <summary>
		/// Cap on remembered folders; browsing to a new folder when the list is full drops the
		/// oldest (last) entry.
		/// </summary>
		const int maxLocationCount = 10;
		/// <summary>
		/// Highest counter value; it equals suffixNumber.Maximum and fits the six-digit padding
		/// used in file names.
		/// </summary>
		const int maxsuffixnumber = 999999;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton dateRadioBtn;
		private System.Windows.Forms.RadioButton textRadioBtn;
		private System.Windows.Forms.RadioButton noneRadioBtn;
		private System.Windows.Forms.NumericUpDown suffixNumber;
		private System.Windows.Forms.TextBox prefixTextBox;
		private System.Windows.Forms.CheckBox suffixCheckBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label bestLabel;
		private System.Windows.Forms.Label leastLabel;
		private System.Windows.Forms.Label compressionLabel;
		private System.Windows.Forms.ComboBox compressionComboBox;
		private System.Windows.Forms.TrackBar qualityTrackBar;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox formatComboBox;
		private System.Windows.Forms.Label qualityLabel;
		private System.Windows.Forms.ComboBox locationComboBox;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label filenameLabel;
		private System.Windows.Forms.Button locationBrowseBtn;
		/// <summary>
		/// Win32 call that writes key=value into the named section of an INI file. The calls below
		/// ignore its result.
		/// </summary>
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
		/// <summary>
		/// Executable expected in the application folder; CheckABBYYFineReaderFiles requires it
		/// before JPEG-2000 is offered.
		/// </summary>
		public string J2kpath = Path.Combine(Application.StartupPath, "JP2K_EXE.exe");
		/// <summary>
		/// Created outside the designer's components container, so Dispose releases it separately.
		/// </summary>
		private ToolTip ttTip = new ToolTip();

		public ExportSettingsForm() {
			InitializeComponent();

			// The lists bind as Key/Value pairs, so DisplayMember shows the label and
			// SelectedValue returns the enum that the rest of the form casts and compares.
			List<KeyValuePair<string, FORMAT>> formatList = new List<KeyValuePair<string, FORMAT>>();
			formatList.Add(new KeyValuePair<string, FORMAT>("BMP", FORMAT.BMP));
			formatList.Add(new KeyValuePair<string, FORMAT>("JPEG", FORMAT.JPEG));
			// JPEG-2000 is offered only when the registry and file checks pass; otherwise that
			// entry is never in the list.
			if (CheckABBYYFineReaderFiles()) {
				formatList.Add(new KeyValuePair<string, FORMAT>("JPEG-2000", FORMAT.JPEG2K));
			}
			formatList.Add(new KeyValuePair<string, FORMAT>("TIFF", FORMAT.TIFF));
			this.formatComboBox.DisplayMember = "Key";
			this.formatComboBox.ValueMember = "Value";
			this.formatComboBox.DataSource = formatList;

			List<KeyValuePair<string, COMPRESS>> compressList = new List<KeyValuePair<string, COMPRESS>>();
			compressList.Add(new KeyValuePair<string, COMPRESS>("None", COMPRESS.NONE));
			compressList.Add(new KeyValuePair<string, COMPRESS>("JPEG", COMPRESS.JPEG));
			this.compressionComboBox.DisplayMember = "Key";
			this.compressionComboBox.ValueMember = "Value";
			this.compressionComboBox.DataSource = compressList;
			// Fills the location list before the tooltip is set, so the tooltip shows the selected
			// folder's full path.
			resetLocationComboboxItems(Properties.Settings.Default.EXPORT_Locations);
			ttTip.SetToolTip(locationComboBox, locationComboBox.Text);
		}

		private void ExportSettingsForm_Shown(object sender, System.EventArgs e) {
			// A stored index outside the list makes SelectedIndex throw; the fallback selects the
			// first folder and stores 0 back into the settings.
			try {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex;
			} catch {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex = 0;
			}

			switch ((PREFIX)Properties.Settings.Default.EXPORT_PrefixIndex) {
				case PREFIX.TEXT:
					this.textRadioBtn.Checked = true;
					break;
				case PREFIX.NONE:
					this.noneRadioBtn.Checked = true;
					break;
				case PREFIX.DATE:
				// Any unknown stored prefix value falls back to the date prefix.
				default:
					this.dateRadioBtn.Checked = true;
					break;
			}

			this.prefixTextBox.Text = Properties.Settings.Default.EXPORT_PrefixText;
			this.suffixCheckBox.Checked = Properties.Settings.Default.EXPORT_SuffixEnable;
			this.suffixNumber.Value = Properties.Settings.Default.EXPORT_SuffixNumber;
			// Runs after the radio buttons and suffix box are restored, because the None prefix
			// forces the suffix box on.
			UpdateFileNamingControls();
			this.formatComboBox.SelectedValue = (FORMAT)Properties.Settings.Default.EXPORT_FileFormatValue;
			this.compressionComboBox.SelectedValue = (COMPRESS)Properties.Settings.Default.EXPORT_TIFF_CompressionValue;
			// A stored quality outside the track bar's 1..100 range keeps the track bar's current
			// value (75 from the designer) instead of throwing.
			int val = Properties.Settings.Default.EXPORT_JPEG_Quality;
			if ((val < this.qualityTrackBar.Minimum) || (val > this.qualityTrackBar.Maximum)) {
				val = this.qualityTrackBar.Value;
			}
			this.qualityTrackBar.Value = val;
			// Called explicitly because setting SelectedValue only raises the change handler when
			// the value actually changes, and the compression choice also affects what is shown.
			UpdateFileFormatControls();
		}

		private void prefixChanged(object sender, EventArgs e) {
			UpdateFileNamingControls();
			UpdateExampleLabel(sender);
		}

		/// <summary>
		/// Enables the naming controls for the chosen prefix. Text enables all three. Date disables
		/// only the text box. None forces the suffix on and locks its check box, because a name
		/// without prefix and counter would be empty.
		/// </summary>
		private void UpdateFileNamingControls() {
			if (textRadioBtn.Checked) {
				prefixTextBox.Enabled = true;
				suffixCheckBox.Enabled = true;
				suffixNumber.Enabled = true;
				return;
			}
			if (dateRadioBtn.Checked) {
				prefixTextBox.Enabled = false;
				suffixCheckBox.Enabled = true;
				suffixNumber.Enabled = true;
				return;
			}
			if (noneRadioBtn.Checked) {
				noneRadioBtn.Checked = true;
				prefixTextBox.Enabled = false;
				suffixCheckBox.Checked = true;
				suffixCheckBox.Enabled = false;
				suffixNumber.Enabled = true;
			}
		}

		private void formatComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateFileFormatControls();
			UpdateExampleLabel(sender);
		}

		/// <summary>
		/// Hides every format option first, then shows the ones for the selected format; BMP leaves
		/// them all hidden. The quality row moves so it never leaves a gap.
		/// </summary>
		private void UpdateFileFormatControls() {
			compressionLabel.Visible = compressionComboBox.Visible =
				qualityLabel.Visible = qualityTrackBar.Visible =
				leastLabel.Visible = bestLabel.Visible = false;

			FORMAT fileFormat = (FORMAT)Convert.ToInt16(formatComboBox.SelectedValue);
			if (fileFormat == FORMAT.JPEG || fileFormat == FORMAT.JPEG2K) {
				compressionLabel.Visible = compressionComboBox.Visible = false;
				qualityLabel.Visible = qualityTrackBar.Visible =
					leastLabel.Visible = bestLabel.Visible = true;
				// For JPEG the compression row is hidden, so the quality controls move up by the
				// gap between the track bar and the compression combo to take its place. A gap of
				// 0 means they have already moved.
				int moveLabelHeight = qualityTrackBar.Location.Y - compressionComboBox.Location.Y;
				if (moveLabelHeight != 0) {
					qualityLabel.Location = new Point(qualityLabel.Location.X, qualityLabel.Location.Y - moveLabelHeight);
					qualityTrackBar.Location = new Point(qualityTrackBar.Location.X, qualityTrackBar.Location.Y - moveLabelHeight);
					leastLabel.Location = new Point(leastLabel.Location.X, leastLabel.Location.Y - moveLabelHeight);
					bestLabel.Location = new Point(bestLabel.Location.X, bestLabel.Location.Y - moveLabelHeight);
				}
			} else if (fileFormat == FORMAT.TIFF) {
				compressionLabel.Visible = compressionComboBox.Visible = true;
				if (Convert.ToInt16(compressionComboBox.SelectedValue) == (short)COMPRESS.JPEG) {
					qualityLabel.Visible = qualityTrackBar.Visible = leastLabel.Visible = bestLabel.Visible = true;
				} else {
					qualityLabel.Visible = qualityTrackBar.Visible = leastLabel.Visible = bestLabel.Visible = false;
				}
				// A gap of 0 means the quality controls were moved up for JPEG; they move back
				// down by the spacing between the format and compression combos so they sit below
				// the compression row.
				int moveLabelHeightDown = qualityTrackBar.Location.Y - compressionComboBox.Location.Y;
				if (moveLabelHeightDown == 0) {
					moveLabelHeightDown = compressionComboBox.Location.Y - formatComboBox.Location.Y;
					qualityLabel.Location = new Point(qualityLabel.Location.X, qualityLabel.Location.Y + moveLabelHeightDown);
					qualityTrackBar.Location = new Point(qualityTrackBar.Location.X, qualityTrackBar.Location.Y + moveLabelHeightDown);
					leastLabel.Location = new Point(leastLabel.Location.X, leastLabel.Location.Y + moveLabelHeightDown);
					bestLabel.Location = new Point(bestLabel.Location.X, bestLabel.Location.Y + moveLabelHeightDown);
				}
			}
		}

		/// <summary>
		/// Shows the quality controls only when TIFF compression is JPEG.
		/// </summary>
		private void compressionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			compressionLabel.Visible = compressionComboBox.Visible = true;
			if (Convert.ToInt16(compressionComboBox.SelectedValue) == (short)COMPRESS.JPEG) {
				qualityLabel.Visible = qualityTrackBar.Visible = leastLabel.Visible = bestLabel.Visible = true;
			} else {
				qualityLabel.Visible = qualityTrackBar.Visible = leastLabel.Visible = bestLabel.Visible = false;
			}
		}

		/// <summary>
		/// Runs before the dialog closes with DialogResult.OK. It copies the control state into the
		/// in-memory settings; no Save is called here.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e) {
			if (noneRadioBtn.Checked) {
				Properties.Settings.Default.EXPORT_PrefixIndex = (int)PREFIX.NONE;
			} else if (dateRadioBtn.Checked) {
				Properties.Settings.Default.EXPORT_PrefixIndex = (int)PREFIX.DATE;
			} else if (textRadioBtn.Checked) {
				Properties.Settings.Default.EXPORT_PrefixIndex = (int)PREFIX.TEXT;
			}
			Properties.Settings.Default.EXPORT_PrefixText = this.prefixTextBox.Text;
			Properties.Settings.Default.EXPORT_SuffixEnable = this.suffixCheckBox.Checked;
			Properties.Settings.Default.EXPORT_SuffixNumber = this.suffixNumber.Value;
			Properties.Settings.Default.EXPORT_FileFormatValue = Convert.ToInt16(this.formatComboBox.SelectedValue);
			Properties.Settings.Default.EXPORT_TIFF_CompressionValue = Convert.ToInt16(this.compressionComboBox.SelectedValue);
			Properties.Settings.Default.EXPORT_JPEG_Quality = this.qualityTrackBar.Value;
			this.writeMIIFIOCompressionOptiontoINI();
		}

		/// <summary>
		/// Mirrors the chosen format options into the plug-in INI file under Plug-Ins\Fio. PcFormat
		/// is written for every format. TIFF also gets strip, tile, preview and compression keys.
		/// JPEG and JPEG-2000 get the track-bar quality. BMP gets nothing more.
		/// </summary>
		private void writeMIIFIOCompressionOptiontoINI() {
			string fileformatsetingFilepath = Path.Combine(Application.StartupPath, @"Plug-Ins\Fio") + @"\Ulead32.INI";
			WritePrivateProfileString("UF_TIF", "PcFormat", 1.ToString("D"), fileformatsetingFilepath);

			FORMAT fileFormat = (FORMAT)Convert.ToInt16(formatComboBox.SelectedValue);
			if (fileFormat == FORMAT.TIFF) {
				WritePrivateProfileString("UF_TIF", "StripBase", 1.ToString(), fileformatsetingFilepath);
				WritePrivateProfileString("UF_TIF", "StripSize", 8.ToString(), fileformatsetingFilepath);
				WritePrivateProfileString("UF_TIF", "TileSize", 0.ToString(), fileformatsetingFilepath);
				WritePrivateProfileString("UF_TIF", "Preview", 1.ToString(), fileformatsetingFilepath);
				// The Compress code depends on the compression choice, and the quality key is
				// written only when JPEG compression is picked.
				if (Convert.ToInt16(compressionComboBox.SelectedValue) == (short)COMPRESS.JPEG) {
					WritePrivateProfileString("UF_TIF", "Jpeg quality", qualityTrackBar.Value.ToString(), fileformatsetingFilepath);
					WritePrivateProfileString("UF_TIF", "Compress", 5.ToString(), fileformatsetingFilepath);
				} else {
					WritePrivateProfileString("UF_TIF", "Compress", 0.ToString(), fileformatsetingFilepath);
				}
			} else if (fileFormat == FORMAT.JPEG) {
				WritePrivateProfileString("IJPG", "Progressive", 0.ToString(), fileformatsetingFilepath);
				WritePrivateProfileString("IJPG", "Quality", qualityTrackBar.Value.ToString(), fileformatsetingFilepath);
			} else if (fileFormat == FORMAT.JPEG2K) {
				WritePrivateProfileString("JP2K", "Quality", qualityTrackBar.Value.ToString(), fileformatsetingFilepath);
			}
		}

		private void prefixTextBox_TextChanged(object sender, System.EventArgs e) {
			UpdateExampleLabel(sender);
		}

		private void suffixNumber_ValueChanged(object sender, System.EventArgs e) {
			UpdateExampleLabel(sender);
		}

		private void suffixCheckBox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateExampleLabel(sender);
		}

		/// <summary>
		/// Rebuilds the example file name shown in filenameLabel. The sender picks the branch, so
		/// each control only refreshes the cases it can affect. For example, with the counter at
		/// 42, a "Scan" prefix and TIFF, the text branch shows Scan-000042.tif.
		/// </summary>
		private void UpdateExampleLabel(object sender) {
			// A new en-US culture whose short date pattern is overridden, so the "d" format yields
			// yyyyMMdd whatever the user's locale is.
			CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
			DateTimeFormatInfo dateFormat = culture.DateTimeFormat;
			dateFormat.ShortDatePattern = "yyyyMMdd";
			string dateString = DateTime.Now.ToString("d", culture);
			// The counter is padded to six digits, so 42 becomes "-000042". It is empty when the
			// suffix box is unchecked.
			string suffixString = ((this.suffixCheckBox.CheckState == CheckState.Checked) ? ("-" + ((long)this.suffixNumber.Value).ToString("D6")) : "");
			string extensionString = ".tif";	//default
			FORMAT fileFormat = (FORMAT)Convert.ToInt16(this.formatComboBox.SelectedValue);
			if (fileFormat == FORMAT.BMP) {
				extensionString = ".bmp";
			} else if (fileFormat == FORMAT.JPEG) {
				extensionString = ".jpg";
			} else if (fileFormat == FORMAT.JPEG2K) {
				extensionString = ".jp2";
			} else {
				extensionString = ".tif";
			}

			if (sender == this.dateRadioBtn) {
				filenameLabel.Text = dateString + suffixString + extensionString;
			} else if (sender == this.textRadioBtn || sender == this.prefixTextBox) {
				filenameLabel.Text = this.prefixTextBox.Text + suffixString + extensionString;
			} else if (sender == this.noneRadioBtn) {
				// Drops the leading dash, so 42 with JPEG shows 000042.jpg. This relies on the
				// suffix being present, which the None prefix forces.
				suffixString = suffixString.Remove(0, 1);
				filenameLabel.Text = suffixString + extensionString;
			} else if (sender == this.suffixCheckBox) {
				if (this.dateRadioBtn.Checked) {
					filenameLabel.Text = dateString + suffixString + extensionString;
				} else if (this.textRadioBtn.Checked) {
					filenameLabel.Text = this.prefixTextBox.Text + suffixString + extensionString;
				}
			} else if (sender == this.suffixNumber) {
				if (this.dateRadioBtn.Checked) {
					filenameLabel.Text = dateString + suffixString + extensionString;
				} else if (this.textRadioBtn.Checked) {
					filenameLabel.Text = this.prefixTextBox.Text + suffixString + extensionString;
				} else {
					suffixString = suffixString.Remove(0, 1);
					filenameLabel.Text = suffixString + extensionString;
				}
			} else if (sender == this.formatComboBox) {
				if (this.dateRadioBtn.Checked) {
					filenameLabel.Text = dateString + suffixString + extensionString;
				} else if (this.textRadioBtn.Checked) {
					filenameLabel.Text = this.prefixTextBox.Text + suffixString + extensionString;
				} else {
					suffixString = suffixString.Remove(0, 1);
					filenameLabel.Text = suffixString + extensionString;
				}
			}
		}

		/// <summary>
		/// Adds the picked folder as the most recent location, or selects it if it is already
		/// listed. Cancel restores the previous selection. Any exception is reported in a message
		/// box.
		/// </summary>
		private void locationBrowseBtn_Click(object sender, EventArgs e) {
			try {
				int oldIndex = locationComboBox.SelectedIndex;
				FolderBrowserDialog fbd = new FolderBrowserDialog();
				fbd.SelectedPath = locationComboBox.Text;
				fbd.Description = MDLocalize.GetString("LocationBrowser_SetPath");
				using (CenterDialog cd = new CenterDialog(this)) {
					if (fbd.ShowDialog() == DialogResult.OK) {
						int index = locationComboBox.Items.IndexOf(fbd.SelectedPath);
						if (index == -1) {
							// An unwritable new folder is not added; the user is warned and the
							// first folder is selected.
							if (!MDUtilities.IsDirectoryWritable(fbd.SelectedPath, false)) {
								MessageBox.Show(string.Format(MDLocalize.GetString("Msg_ChangeSaveLocation"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								Properties.Settings.Default.EXPORT_LocationIndex = 0;
							} else {
								// Keeps the list at no more than maxLocationCount entries before
								// inserting the new folder at the top.
								if (locationComboBox.Items.Count >= maxLocationCount) {
									locationComboBox.Items.RemoveAt(locationComboBox.Items.Count - 1);
								}
								locationComboBox.Items.Insert(0, fbd.SelectedPath);
								Properties.Settings.Default.EXPORT_LocationIndex = 0;
								this.calculateLocationTextLength();
								// Rebuilds the saved collection from the combo items, so the
								// stored order matches the list, newest first.
								Properties.Settings.Default.EXPORT_Locations = new System.Collections.Specialized.StringCollection();
								for (int i = 0; i < locationComboBox.Items.Count; i++) {
									Properties.Settings.Default.EXPORT_Locations.Add(locationComboBox.Items[i].ToString());
								}
							}
						} else {
							Properties.Settings.Default.EXPORT_LocationIndex = index;
						}
					} else {
						Properties.Settings.Default.EXPORT_LocationIndex = oldIndex;
					}
				}
				fbd.Dispose();
				// The stored index may be out of range for the list, so the same fallback to 0 as
				// in the Shown handler applies.
				try {
					locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex;
				} catch {
					locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex = 0;
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Widens the drop-down to about 6 pixels per character of the longest path; a 40-character
		/// path gives 240. An empty list makes col[0] throw, and that is reported in a message box.
		/// </summary>
		private void calculateLocationTextLength() {
			try {
				int i = 0;
				int max = 0;
				ComboBox.ObjectCollection col = locationComboBox.Items;
				max = col[i].ToString().Length;
				i++;
				for (; i < locationComboBox.Items.Count; i++) {
					max = Math.Max(max, col[i].ToString().Length);
				}
				locationComboBox.DropDownWidth = max * 6;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// The items are read from the saved EXPORT_Locations collection; the argument only decides
		/// whether that collection is used or the default save directory is added alone.
		/// </summary>
		private void resetLocationComboboxItems(StringCollection locations = null) {
			locationComboBox.Items.Clear();
			if (locations != null && locations.Count > 0) {
				foreach (string item in Properties.Settings.Default.EXPORT_Locations) {
					locationComboBox.Items.Add(item);
					this.calculateLocationTextLength();
				}
			} else {
				locationComboBox.Items.Add(MDUtilities.DefaultSaveDirectory);
			}
			try {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex;
			} catch {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex = 0;
			}
		}

		private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Stores the new selection right away, so GetCurrentFileName and later dialogs see it
			// even if OK is not pressed.
			Properties.Settings.Default.EXPORT_LocationIndex = locationComboBox.SelectedIndex;
			try {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex;
			} catch {
				locationComboBox.SelectedIndex = Properties.Settings.Default.EXPORT_LocationIndex = 0;
			}
			// The tooltip shows the full selected path, which the combo box may cut off.
			ttTip.SetToolTip(locationComboBox, locationComboBox.Text);
		}

		/// <summary>
		/// Maps the saved format, not the combo box, to an extension; any unknown value gives .tif.
		/// </summary>
		public string GetCurrentFormat() {
			string extension = ".tif";	//default
			FORMAT fileFormat = (FORMAT)Properties.Settings.Default.EXPORT_FileFormatValue;
			if (fileFormat == FORMAT.BMP) {
				extension = ".bmp";
			} else if (fileFormat == FORMAT.JPEG) {
				extension = ".jpg";
			} else if (fileFormat == FORMAT.JPEG2K) {
				extension = ".jp2";
			} else {
				extension = ".tif";
			}
			return extension;
		}

		/// <summary>
		/// Builds the full output path from the saved naming settings and the selected folder. On
		/// any exception it shows the message and returns null.
		/// </summary>
		public string GetCurrentFileName() {
			try {
				CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
				DateTimeFormatInfo dateFormat = culture.DateTimeFormat;
				dateFormat.ShortDatePattern = "yyyyMMdd";
				string dateString = DateTime.Now.ToString("d", culture);
				decimal suffixNumberValue = Properties.Settings.Default.EXPORT_SuffixNumber;
				// The "000000" format pads the same way as D6 in the preview, so 7 becomes
				// "-000007".
				string suffixString = Properties.Settings.Default.EXPORT_SuffixEnable ? ("-" + suffixNumberValue.ToString("000000")) : "";
				string extension = this.GetCurrentFormat();
				string filename;
				switch ((PREFIX)Properties.Settings.Default.EXPORT_PrefixIndex) {
					case PREFIX.TEXT:
						filename = Path.Combine(locationComboBox.Text, Properties.Settings.Default.EXPORT_PrefixText + suffixString + extension);
						break;
					case PREFIX.NONE:
						// Removing the dash assumes the suffix is enabled, which the None prefix
						// forces in the dialog.
						suffixString = suffixString.Remove(0, 1);
						filename = Path.Combine(locationComboBox.Text, suffixString + extension);
						break;
					case PREFIX.DATE:
					default:
						filename = Path.Combine(locationComboBox.Text, dateString + suffixString + extension);
						break;
				}
				return filename;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
		}

		/// <summary>
		/// Advances the saved counter by one when the suffix is enabled. At 999999 it stays there,
		/// so names can repeat.
		/// </summary>
		public void GetNextFileName() {
			if (Properties.Settings.Default.EXPORT_SuffixEnable
				&& (Properties.Settings.Default.EXPORT_SuffixNumber < maxsuffixnumber)) {
				Properties.Settings.Default.EXPORT_SuffixNumber++;
			}
		}

		/// <summary>
		/// Converts the saved format to a numeric code; every format other than BMP and JPEG gives
		/// 0.
		/// </summary>
		public ushort GetFormattoACQFFvalue() {
			ushort fileFormat = 0;
			if (Properties.Settings.Default.EXPORT_FileFormatValue == (short)FORMAT.BMP) {
				fileFormat = 2; // BMP
			} else if (Properties.Settings.Default.EXPORT_FileFormatValue == (short)FORMAT.JPEG) {
				fileFormat = 102; // JPEG-JFIF
			} else {
				fileFormat = 0;  // default
			}
			return fileFormat;
		}

		/// <summary>
		/// Returns true only when the registry key exists, its InstallPath folder exists, its
		/// Version value equals one exact string, and the executable at J2kpath is present.
		/// </summary>
		public bool CheckABBYYFineReaderFiles() {
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(MDUtilities.OCREngineKey);
			if (regKey != null) {
				string installpath = (string)regKey.GetValue("InstallPath");
				string version = (string)regKey.GetValue("Version");
				regKey.Close();
				if (System.IO.Directory.Exists(installpath)  && version == "11.10.00" && System.IO.File.Exists(J2kpath)) {
					return true;
				}
			}
			return false;
		}

		private void prefixTextBox_KeyPress(object sender, KeyPressEventArgs e) {
			// Characters that Windows does not allow in file names; typing one is swallowed by
			// setting Handled.
			string oPattern = @"[\\/:*?<>|""]";
			if (Regex.IsMatch(e.KeyChar.ToString(), oPattern)) {
				e.Handled = true;
			}
			// KeyPress fires before the character is inserted, so the TextChanged handler
			// refreshes the label again with the final text.
			UpdateExampleLabel(sender);
		}

		private void prefixTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			var txt = sender as TextBox;
			// An empty prefix is replaced by "Image" when focus leaves, so the Text prefix never
			// yields a name with no prefix.
			if (txt.Text == string.Empty) {
				txt.Text = "Image";
				UpdateExampleLabel(sender);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				// The tooltip is not in components, so it needs its own Dispose call.
				ttTip.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSettingsForm));
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dateRadioBtn = new System.Windows.Forms.RadioButton();
			this.textRadioBtn = new System.Windows.Forms.RadioButton();
			this.noneRadioBtn = new System.Windows.Forms.RadioButton();
			this.suffixNumber = new System.Windows.Forms.NumericUpDown();
			this.prefixTextBox = new System.Windows.Forms.TextBox();
			this.suffixCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.bestLabel = new System.Windows.Forms.Label();
			this.leastLabel = new System.Windows.Forms.Label();
			this.compressionLabel = new System.Windows.Forms.Label();
			this.compressionComboBox = new System.Windows.Forms.ComboBox();
			this.qualityTrackBar = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.formatComboBox = new System.Windows.Forms.ComboBox();
			this.qualityLabel = new System.Windows.Forms.Label();
			this.locationComboBox = new System.Windows.Forms.ComboBox();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.filenameLabel = new System.Windows.Forms.Label();
			this.locationBrowseBtn = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.suffixNumber)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.qualityTrackBar)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.dateRadioBtn);
			this.groupBox1.Controls.Add(this.textRadioBtn);
			this.groupBox1.Controls.Add(this.noneRadioBtn);
			this.groupBox1.Controls.Add(this.suffixNumber);
			this.groupBox1.Controls.Add(this.prefixTextBox);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.suffixCheckBox);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// dateRadioBtn
			// 
			resources.ApplyResources(this.dateRadioBtn, "dateRadioBtn");
			this.dateRadioBtn.Checked = true;
			this.dateRadioBtn.Name = "dateRadioBtn";
			this.dateRadioBtn.TabStop = true;
			this.dateRadioBtn.UseVisualStyleBackColor = true;
			this.dateRadioBtn.Click += new System.EventHandler(this.prefixChanged);
			// 
			// textRadioBtn
			// 
			resources.ApplyResources(this.textRadioBtn, "textRadioBtn");
			this.textRadioBtn.Name = "textRadioBtn";
			this.textRadioBtn.UseVisualStyleBackColor = true;
			this.textRadioBtn.Click += new System.EventHandler(this.prefixChanged);
			// 
			// noneRadioBtn
			// 
			resources.ApplyResources(this.noneRadioBtn, "noneRadioBtn");
			this.noneRadioBtn.Name = "noneRadioBtn";
			this.noneRadioBtn.UseVisualStyleBackColor = true;
			this.noneRadioBtn.Click += new System.EventHandler(this.prefixChanged);
			// 
			// suffixNumber
			// 
			this.suffixNumber.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", global::zeus.Properties.Settings.Default, "EXPORT_SuffixEnable", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.suffixNumber.Enabled = global::zeus.Properties.Settings.Default.EXPORT_SuffixEnable;
			resources.ApplyResources(this.suffixNumber, "suffixNumber");
			this.suffixNumber.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
			this.suffixNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.suffixNumber.Name = "suffixNumber";
			this.suffixNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.suffixNumber.ValueChanged += new System.EventHandler(this.suffixNumber_ValueChanged);
			// 
			// prefixTextBox
			// 
			resources.ApplyResources(this.prefixTextBox, "prefixTextBox");
			this.prefixTextBox.Name = "prefixTextBox";
			this.prefixTextBox.TextChanged += new System.EventHandler(this.prefixTextBox_TextChanged);
			this.prefixTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.prefixTextBox_KeyPress);
			this.prefixTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.prefixTextBox_Validating);
			// 
			// suffixCheckBox
			// 
			resources.ApplyResources(this.suffixCheckBox, "suffixCheckBox");
			this.suffixCheckBox.Checked = true;
			this.suffixCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.suffixCheckBox.Name = "suffixCheckBox";
			this.suffixCheckBox.UseVisualStyleBackColor = true;
			this.suffixCheckBox.CheckedChanged += new System.EventHandler(this.suffixCheckBox_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.bestLabel);
			this.groupBox2.Controls.Add(this.leastLabel);
			this.groupBox2.Controls.Add(this.compressionLabel);
			this.groupBox2.Controls.Add(this.compressionComboBox);
			this.groupBox2.Controls.Add(this.qualityTrackBar);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.formatComboBox);
			this.groupBox2.Controls.Add(this.qualityLabel);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// bestLabel
			// 
			resources.ApplyResources(this.bestLabel, "bestLabel");
			this.bestLabel.Name = "bestLabel";
			// 
			// leastLabel
			// 
			resources.ApplyResources(this.leastLabel, "leastLabel");
			this.leastLabel.Name = "leastLabel";
			// 
			// compressionLabel
			// 
			resources.ApplyResources(this.compressionLabel, "compressionLabel");
			this.compressionLabel.Name = "compressionLabel";
			// 
			// compressionComboBox
			// 
			this.compressionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.compressionComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.compressionComboBox, "compressionComboBox");
			this.compressionComboBox.Name = "compressionComboBox";
			this.compressionComboBox.SelectedIndexChanged += new System.EventHandler(this.compressionComboBox_SelectedIndexChanged);
			// 
			// qualityTrackBar
			// 
			this.qualityTrackBar.LargeChange = 2;
			resources.ApplyResources(this.qualityTrackBar, "qualityTrackBar");
			this.qualityTrackBar.Maximum = 100;
			this.qualityTrackBar.Minimum = 1;
			this.qualityTrackBar.Name = "qualityTrackBar";
			this.qualityTrackBar.TickFrequency = 10;
			this.qualityTrackBar.Value = 75;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// formatComboBox
			// 
			this.formatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.formatComboBox, "formatComboBox");
			this.formatComboBox.Name = "formatComboBox";
			this.formatComboBox.SelectedIndexChanged += new System.EventHandler(this.formatComboBox_SelectedIndexChanged);
			// 
			// qualityLabel
			// 
			resources.ApplyResources(this.qualityLabel, "qualityLabel");
			this.qualityLabel.Name = "qualityLabel";
			// 
			// locationComboBox
			// 
			this.locationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.locationComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.locationComboBox, "locationComboBox");
			this.locationComboBox.Name = "locationComboBox";
			this.locationComboBox.SelectedIndexChanged += new System.EventHandler(this.locationComboBox_SelectedIndexChanged);
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okBtn, "okBtn");
			this.okBtn.Name = "okBtn";
			this.okBtn.UseVisualStyleBackColor = true;
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelBtn, "cancelBtn");
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.filenameLabel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// filenameLabel
			// 
			this.filenameLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.filenameLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.filenameLabel, "filenameLabel");
			this.filenameLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.filenameLabel.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.filenameLabel.Name = "filenameLabel";
			// 
			// locationBrowseBtn
			// 
			resources.ApplyResources(this.locationBrowseBtn, "locationBrowseBtn");
			this.locationBrowseBtn.Name = "locationBrowseBtn";
			this.locationBrowseBtn.UseVisualStyleBackColor = true;
			this.locationBrowseBtn.Click += new System.EventHandler(this.locationBrowseBtn_Click);
			// 
			// ExportSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.locationBrowseBtn);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.locationComboBox);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportSettingsForm";
			this.Shown += new System.EventHandler(this.ExportSettingsForm_Shown);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.suffixNumber)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.qualityTrackBar)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
