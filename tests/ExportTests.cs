/*
 * Exercises the export settings dialog and the export of selected pages by driving the running
 * program through the Ui and Program helpers. Each test starts a Program with its own empty export
 * folder, changes Program.Settings or answers dialogs through Ui.OnDialog, clicks a button, and
 * then checks the saved settings, the files written and the messages shown. Dialogs are answered
 * by a handler that is set before the click that opens them. The running number
 * EXPORT_SuffixNumber is the state the tests follow most closely: it advances with each file
 * written and stays put when an export stops.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>The export settings dialog and the export of the selected pages.</summary>
    public class ExportTests
    {
        /// <summary>
        /// Builds a folder path under Ui.DataHome named with a GUID in "N" form (32 hex digits, no
        /// hyphens), so every test exports into a folder of its own and its existing-file checks
        /// never meet another test's files.
        /// </summary>
        private static string NewFolder() { return Path.Combine(Ui.DataHome, "export-" + Guid.NewGuid().ToString("N")); }

        /// <summary>Opens the export settings dialog, lets change act on it, and closes it with button.</summary>
        private static void ExportSettings(Program program, Action<ExportSettingsForm> change, string button)
        {
            // The handler answers false for any form that is not the export settings dialog and
            // lets it pass; it handles only that dialog.
            Ui.OnDialog = form =>
            {
                ExportSettingsForm dialog = form as ExportSettingsForm;
                if (dialog == null) return false;
                change(dialog);
                // Closing with the named button decides the outcome: "okBtn" keeps the changes,
                // while "cancelBtn" drops them.
                Ui.Get<Button>(dialog, button).PerformClick();
                return true;
            };
            program.Click("exportSettingsBtn");
            // A null handler after the click is this helper's check that the dialog did open and
            // was handled.
            Assert.Null(Ui.OnDialog);
        }

        [Fact]
        public void ExportSettingsAreKeptAfterOkAndNotAfterCancel()
        {
            using (Program program = new Program(exportFolder: NewFolder()))
            {
                string label = null;
                ExportSettings(program, dialog =>
                {
                    Ui.Get<RadioButton>(dialog, "textRadioBtn").PerformClick();
                    Ui.Get<TextBox>(dialog, "prefixTextBox").Text = "Scan";
                    Ui.Get<NumericUpDown>(dialog, "suffixNumber").Value = 7;
                    Ui.Get<ComboBox>(dialog, "formatComboBox").SelectedValue = FORMAT.TIFF;
                    Ui.Get<ComboBox>(dialog, "compressionComboBox").SelectedValue = COMPRESS.JPEG;
                    Ui.Get<TrackBar>(dialog, "qualityTrackBar").Value = 30;
                    // The file name preview is read while the dialog is still open, before the
                    // button closes it.
                    label = Ui.Get<Label>(dialog, "filenameLabel").Text;
                }, "okBtn");
                // Worked example: prefix text "Scan", a hyphen, suffix 7 padded to six digits, and
                // the TIFF extension give "Scan-000007.tif".
                Assert.Equal("Scan-000007.tif", label);
                Assert.Equal((int)PREFIX.TEXT, Program.Settings["EXPORT_PrefixIndex"]);
                Assert.Equal("Scan", Program.Settings["EXPORT_PrefixText"]);
                // NumericUpDown values are decimal, so the expected value is written 7m; an int 7
                // would not equal the boxed setting.
                Assert.Equal(7m, Program.Settings["EXPORT_SuffixNumber"]);
                Assert.Equal((int)FORMAT.TIFF, Program.Settings["EXPORT_FileFormatValue"]);
                Assert.Equal((int)COMPRESS.JPEG, Program.Settings["EXPORT_TIFF_CompressionValue"]);
                Assert.Equal(30, Program.Settings["EXPORT_JPEG_Quality"]);
                // Besides Program.Settings, OK also writes the compression and quality into an INI
                // file of the export plug-in beside the program.
                string ini = File.ReadAllText(Path.Combine(Application.StartupPath, "Plug-Ins/Fio/Ulead32.INI"));
                Assert.Contains("Compress=5", ini);
                Assert.Contains("Jpeg quality=30", ini);

                // Second pass: the changes are shown in the preview name but cancelled, so the
                // settings saved by the first pass must survive.
                ExportSettings(program, dialog =>
                {
                    Ui.Get<RadioButton>(dialog, "noneRadioBtn").PerformClick();
                    Ui.Get<ComboBox>(dialog, "formatComboBox").SelectedValue = FORMAT.BMP;
                    label = Ui.Get<Label>(dialog, "filenameLabel").Text;
                }, "cancelBtn");
                // No prefix and BMP give "000007.bmp" from the same suffix 7.
                Assert.Equal("000007.bmp", label);
                Assert.Equal((int)PREFIX.TEXT, Program.Settings["EXPORT_PrefixIndex"]);
                Assert.Equal((int)FORMAT.TIFF, Program.Settings["EXPORT_FileFormatValue"]);
            }
            // A saved folder index past the list falls back to the first folder.
            string folder = ((System.Collections.Specialized.StringCollection)Program.Settings["EXPORT_Locations"])[0];
            // Index 3 points past the saved folder list before the program is opened again.
            Program.Settings["EXPORT_LocationIndex"] = 3;
            // fresh: false starts the program on the settings left by the previous instance.
            using (Program program = new Program(fresh: false))
            {
                // The out-of-range index is handled without showing any message.
                Assert.Empty(Ui.Messages);
                ExportSettings(program, dialog => Assert.Equal(folder, Ui.Get<ComboBox>(dialog, "locationComboBox").Text), "okBtn");
                // Pressing OK writes the fallback back, so the stored index becomes 0.
                Assert.Equal(0, Program.Settings["EXPORT_LocationIndex"]);
            }
        }

        [Fact]
        public void ExportWritesTheSelectedPagesWithTheirProcessingAndAnExistingFileStopsIt()
        {
            string folder = NewFolder();
            using (Program program = new Program(exportFolder: folder))
            {
                // Settings are set directly, before scanning, so the names come out as
                // Page-000001.bmp and so on.
                Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.TEXT;
                Program.Settings["EXPORT_PrefixText"] = "Page";
                Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.BMP;
                program.Scan(2);
                // Brightness and right rotation are applied while only page 0 is selected; page 1
                // stays unprocessed.
                program.Select(0);
                Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = 80);
                program.Click("rightRotateBtn");
                program.Select(0, 1);
                // The native libraries call the program back while collections run.
                System.Threading.Thread collector = new System.Threading.Thread(() => { for (int i = 0; i < 300; i++) { GC.Collect(); System.Threading.Thread.Sleep(1); } });
                // The collector runs about 300 rounds of GC.Collect with at least 1 ms sleep each,
                // for the whole export, and is joined before any file is checked.
                collector.Start();
                program.Click("exportBtn");
                collector.Join();

                // Two files were written from number 1, so the next free number is 3.
                Assert.Equal(3m, Program.Settings["EXPORT_SuffixNumber"]);
                using (Bitmap first = new Bitmap(Path.Combine(folder, "Page-000001.bmp")))
                using (Bitmap second = new Bitmap(Path.Combine(folder, "Page-000002.bmp")))
                using (Bitmap page = new Bitmap(Program.PageFile))
                {
                    // The first page was turned, so its size is checked against fixed numbers,
                    // while the second, untouched page must keep the page file's size and pixels.
                    Assert.Equal(new Size(220, 160), first.Size);
                    Assert.Equal(page.Size, second.Size);
                    Assert.True(Program.Difference(page, second) < 1);
                    // Turned right: the page's top left corner is now the top right one, and brighter.
                    Color original = page.GetPixel(2, 2), exported = first.GetPixel(first.Width - 3, 2);
                    Assert.True(exported.B > original.B + 40, exported + " " + original);
                }
                // The export reports the last file written by name.
                Assert.Contains(Ui.Messages, message => message.Contains("Page-000002.bmp"));

                // Resetting the number to 1 points the next export at Page-000001.bmp, which
                // already exists.
                Program.Settings["EXPORT_SuffixNumber"] = 1m;
                Ui.Messages.Clear();
                program.Click("exportBtn");
                Assert.Contains("The file already exists. Please change the export settings.", Ui.Messages);
                // The stopped export leaves the running number where it was.
                Assert.Equal(1m, Program.Settings["EXPORT_SuffixNumber"]);
            }
        }

        [Fact]
        public void ExportWritesJpegAndTiffFiles()
        {
            string folder = NewFolder();
            using (Program program = new Program(exportFolder: folder))
            {
                // One page, exported twice: JPEG takes number 1 and TIFF number 2, giving
                // 000001.jpg and 000002.tif.
                program.Scan();
                program.Select(0);
                Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.NONE;
                foreach (FORMAT format in new[] { FORMAT.JPEG, FORMAT.TIFF })
                {
                    Program.Settings["EXPORT_FileFormatValue"] = (int)format;
                    program.Click("exportBtn");
                }
                using (Bitmap page = new Bitmap(Program.PageFile))
                using (Bitmap jpeg = new Bitmap(Path.Combine(folder, "000001.jpg")))
                using (Bitmap tiff = new Bitmap(Path.Combine(folder, "000002.tif")))
                {
                    // JPEG is lossy, so it gets a tolerance of 15 while TIFF must stay under 1.
                    Assert.True(Program.Difference(page, jpeg) < 15);
                    Assert.True(Program.Difference(page, tiff) < 1);
                }
            }
        }

        /// <summary>A save that fails leaves no file, keeps the running number and stops the export.</summary>
        [Fact]
        public void AFailingSaveStopsTheExport()
        {
            string folder = NewFolder();
            using (Program program = new Program(exportFolder: folder))
            {
                Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.NONE;
                Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.BMP;
                // A folder, not a file, sits at the first target path, so saving 000001.bmp fails;
                // unlike the existing-file case, no message is expected.
                Directory.CreateDirectory(Path.Combine(folder, "000001.bmp"));
                program.Scan(2);
                program.Select(0, 1);
                program.Click("exportBtn");
                // After the failed save the number stays at 1, and page 2 is never written.
                Assert.Equal(1m, Program.Settings["EXPORT_SuffixNumber"]);
                Assert.False(File.Exists(Path.Combine(folder, "000002.bmp")));
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void JpegTwoThousandExportLeavesTheConvertedPagesAndNoTemporaryBmp()
        {
            string folder = NewFolder();
            // Held with a backslash between folders, as the default export folder is.
            using (Program program = new Program(exportFolder: Path.GetDirectoryName(folder) + "\\" + Path.GetFileName(folder)))
            {
                // The formats list is read from the export form's combo box inside Ui.Run, and
                // JPEG 2000 must be one of its entries.
                ComboBox formats = Ui.Get<ComboBox>(program.Control<ExportSettingsForm>("exportForm"), "formatComboBox");
                Assert.Contains(Ui.Run(() => (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, FORMAT>>)formats.DataSource), format => format.Value == FORMAT.JPEG2K);
                Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.NONE;
                Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.JPEG2K;
                program.Scan(2);
                program.Select(0, 1);
                program.Click("exportBtn");
                string[] converted = { Path.Combine(folder, "000001.jp2"), Path.Combine(folder, "000002.jp2") };
                // The .jp2 files appear after the export call returns, so the loop polls up to 300
                // times at 100 ms (about 30 s) until both exist and no .bmp is left.
                for (int i = 0; i < 300 && (Directory.GetFiles(folder, "*.bmp").Length > 0 || !File.Exists(converted[0]) || !File.Exists(converted[1])); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Empty(Directory.GetFiles(folder, "*.bmp"));
                using (Bitmap page = new Bitmap(Program.PageFile))
                {
                    foreach (string jp2 in converted)
                    {
                        // An external command-line decoder turns each .jp2 into a PNG next to it,
                        // named with ".png" added, so Bitmap can open it.
                        System.Diagnostics.Process.Start("opj_decompress", string.Format("-i \"{0}\" -o \"{0}.png\"", jp2)).WaitForExit();
                        using (Bitmap opened = new Bitmap(jp2 + ".png"))
                            Assert.True(Program.Difference(page, opened) < 10);
                    }
                }
            }
        }

        /// <summary>A page scanned in gray goes through the gray paths: thumbnail, preview, processing, export.</summary>
        [Fact]
        public void AGrayPageIsPreviewedProcessedAndExportedInGray()
        {
            string folder = NewFolder();
            // The variable is set before the Program starts, because the scan reads it then;
            // finally clears it so it does not reach later tests in the same process.
            Environment.SetEnvironmentVariable("SCANNER_STUB_GRAY", "1");
            try
            {
                using (Program program = new Program(exportFolder: folder))
                {
                    Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.NONE;
                    Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.BMP;
                    program.Scan();
                    program.Select(0);
                    // The raw depth column reports 8 bits for the gray page.
                    Assert.Equal("8", program.Column(Ui.Run(() => program.Thumbnails.Items[0]), IMAGEPROPERTY.RAW_DEPTH));
                    // The preview is copied before the brightness change, so the comparison after
                    // it has a fixed image to compare against.
                    Bitmap preview = Program.Copy(program.Preview.realimage);
                    Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = -60);
                    Assert.True(Program.Difference(preview, Program.Copy(program.Preview.realimage)) > 10);
                    program.Click("exportBtn");
                    using (Bitmap exported = new Bitmap(Path.Combine(folder, "000001.bmp")))
                    using (Bitmap page = new Bitmap(Program.PageFile))
                    {
                        Assert.Equal(System.Drawing.Imaging.PixelFormat.Format8bppIndexed, exported.PixelFormat);
                        Color original = page.GetPixel(120, 10);
                        // The original's gray value uses weights 299, 587 and 114 per thousand;
                        // for (200,100,50) that gives 124, so the exported value must be under 84
                        // after brightness -60.
                        Assert.True(exported.GetPixel(120, 10).R < (original.R * 299 + original.G * 587 + original.B * 114) / 1000 - 40);
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCANNER_STUB_GRAY", null);
            }
        }
    }
}
