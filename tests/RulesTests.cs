/*
 * Checks the program's rules below the window: reading older or broken settings files, numbering
 * and naming files, export format codes, crop, thumbnail and raw arithmetic, and the message for a
 * page whose raw file is gone. The settings-file tests first start and close a fresh Program to
 * clear earlier data. They then write the file themselves and start with fresh: false, so the
 * window reads it. StoredPage builds the stored pages such a file holds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>The rules the jobs rest on: settings file, naming, format codes, arithmetic, errors.</summary>
    public class RulesTests
    {
        /// <summary>
        /// Builds one stored page as an older settings file would hold it. Every public string
        /// field starts as "0", then the fields the checks read are set. The version, filter id and
        /// index vary by caller, and the index also names the page and its file. The luminosity
        /// intensity and scale are left null, so reading must fill them in.
        /// </summary>
        private static ThumbnailProperties StoredPage(string version, string filter, string index)
        {
            ThumbnailProperties page = new ThumbnailProperties();
            foreach (System.Reflection.FieldInfo field in typeof(ThumbnailProperties).GetFields())
                if (field.FieldType == typeof(string)) field.SetValueDirect(__makeref(page), "0");
            page.imageName = index;
            page.createDate = "2020-01-02";
            page.fileName = "2020-01-02" + index;
            page.raw_width = "100";
            page.raw_height = "140";
            page.ip_smoothing_preserveDetail = "False";
            page.ip_filter = filter;
            page.ip_filter_intensity = "2";
            page.ip_filter_luminosity_intensity = null;
            page.ip_filter_detail_enh_intensity = null;
            page.iccprofilefilename = "";
            page.version = version;
            page.scale_value = null;
            Filter_Custom custom = new Filter_Custom();
            // Every field of the custom filter gets "1" and the other filters get fixed values, so
            // no filter setting is null when the page is read.
            foreach (System.Reflection.FieldInfo field in typeof(Filter_Custom).GetFields()) field.SetValueDirect(__makeref(custom), "1");
            page.ip_filter_custom = custom;
            page.ip_filter_usm = new Filter_USM { mask = "1", strength = "100", dark = "100", threshold = "0", light = "100" };
            page.ip_filter_gb = new Filter_GAUSSIANBLUR { mask = "1", strength = "2", threshold = "0" };
            page.image = new Bitmap(96, 96);
            return page;
        }

        /// <summary>
        /// Pages of older settings files are listed with their filters renamed to today's ids, the
        /// current version and their common intensity.
        /// </summary>
        [Fact]
        public void OlderSettingsFilesAreReadWithTodaysFilterIdsAndVersion()
        {
            // Starting and closing a fresh program clears the backups and settings of earlier
            // tests before the file is written by hand.
            using (new Program()) { }
            ThumbnailSettings settings = new ThumbnailSettings();
            ThumbnailBucket bucket = new ThumbnailBucket { thumbnails = new ArrayList() };
            // Three pages are stored: no version with filter 1, version 1 with filter 3, and
            // version 100001 with filter 5.
            bucket.thumbnails.Add(StoredPage(null, "1", "000001"));
            bucket.thumbnails.Add(StoredPage("1", "3", "000002"));
            bucket.thumbnails.Add(StoredPage("100001", "5", "000003"));
            settings.Add(bucket);
            // The list is written with BinaryFormatter at the path the program reads at start.
            using (Stream file = File.Create(MainForm.APSettingsFile.Replace('\\', '/')))
                new BinaryFormatter().Serialize(file, settings);
            using (Program program = new Program(fresh: false))
            {
                ListViewItem[] items = Ui.Run(() => { ListViewItem[] all = new ListViewItem[3]; program.Thumbnails.Items.CopyTo(all, 0); return all; });
                // The list order is not checked here, so the items are sorted by text to line them
                // up with pages 000001 to 000003.
                Array.Sort(items, (a, b) => a.Text.CompareTo(b.Text));
                // The old filter ids map 1 to EDGE_STRONG, 3 to USM and 5 to EDGEENHANCEMENT. The
                // pages stored without 100001 are given that version.
                Assert.Equal(((int)FILTER.EDGE_STRONG).ToString(), program.Column(items[0], IMAGEPROPERTY.IP_FILTER));
                Assert.Equal(((int)FILTER.USM).ToString(), program.Column(items[1], IMAGEPROPERTY.IP_FILTER));
                Assert.Equal(((int)FILTER.EDGEENHANCEMENT).ToString(), program.Column(items[2], IMAGEPROPERTY.IP_FILTER));
                Assert.Equal("100001", program.Column(items[0], IMAGEPROPERTY.VERSION));
                Assert.Equal("100001", program.Column(items[1], IMAGEPROPERTY.VERSION));
                // The null luminosity intensity takes the page's filter intensity of 2. The image
                // key is the stored file name, and the null scale becomes -1, the Fit value.
                Assert.Equal("2", program.Column(items[0], IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY));
                Assert.Equal("2020-01-02000002", Ui.Run(() => items[1].ImageKey));
                Assert.Equal(58, Ui.Run(() => items[1].SubItems.Count));
                Assert.Equal("-1", program.Column(items[1], IMAGEPROPERTY.SCALE_VALUE));
            }
        }

        [Fact]
        public void AnUnreadableSettingsFileIsSetAsideAndTheListStartsEmpty()
        {
            using (new Program()) { }
            string file = MainForm.APSettingsFile.Replace('\\', '/');
            // Plain text cannot be read as a list. The start must show no pages, remove the file
            // and leave exactly one ThumbnailSettings_*.dat file in its folder.
            File.WriteAllText(file, "not a thumbnail list");
            using (Program program = new Program(fresh: false))
            {
                Assert.Equal(0, Ui.Run(() => program.Thumbnails.Items.Count));
                Assert.False(File.Exists(file));
                Assert.Single(Directory.GetFiles(Path.GetDirectoryName(file), "ThumbnailSettings_*.dat"));
            }
        }

        /// <summary>The running number in a file name: the next free one, and -1 for no number.</summary>
        [Fact]
        public void AutoAddSuffixFindsTheNextFreeNumber()
        {
            string folder = Path.Combine(Ui.DataHome, "suffix");
            Directory.CreateDirectory(folder);
            // Scan0042 and Scan0043 exist, so asking for Scan0042 with 4 digits skips to 44 and
            // rewrites the name. A free Scan0007 comes back as 7 unchanged. The existing ScanABCD,
            // with no number in that place, gives -1.
            File.WriteAllText(Path.Combine(folder, "Scan0042.raw"), "");
            File.WriteAllText(Path.Combine(folder, "Scan0043.raw"), "");
            Ui.Messages.Clear();
            Ui.Run(() =>
            {
                string taken = Path.Combine(folder, "Scan0042.raw");
                Assert.Equal(44, MDUtilities.AutoAddSuffixToFileName(ref taken, 4));
                Assert.Equal(Path.Combine(folder, "Scan0044.raw"), taken);
                string free = Path.Combine(folder, "Scan0007.raw");
                Assert.Equal(7, MDUtilities.AutoAddSuffixToFileName(ref free, 4));
                Assert.Equal(Path.Combine(folder, "Scan0007.raw"), free);
                string unnumbered = Path.Combine(folder, "ScanABCD.raw");
                File.WriteAllText(unnumbered, "");
                Assert.Equal(-1, MDUtilities.AutoAddSuffixToFileName(ref unnumbered, 4));
            });
            // Exactly one message comes out of the three calls.
            Assert.Single(Ui.Messages);
        }

        [Fact]
        public void ExportNamesAndFormatCodesFollowTheSettings()
        {
            string folder = Path.Combine(Ui.DataHome, "names");
            using (Program program = new Program(exportFolder: folder))
            {
                ExportSettingsForm export = program.Control<ExportSettingsForm>("exportForm");
                string date = DateTime.Now.ToString("yyyyMMdd");
                Ui.Run(() =>
                {
                    // With suffix 12 and the date prefix, the name is the date, a dash and the
                    // number padded to six digits. Each format also has its own code from
                    // GetFormattoACQFFvalue, checked below as 102, 2 and 0.
                    Program.Settings["EXPORT_SuffixNumber"] = 12m;
                    Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.JPEG;
                    Assert.Equal(Path.Combine(folder, date + "-000012.jpg"), export.GetCurrentFileName());
                    Assert.Equal(102, export.GetFormattoACQFFvalue());
                    // Without a prefix, the name is the padded number alone.
                    Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.NONE;
                    Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.BMP;
                    Assert.Equal(Path.Combine(folder, "000012.bmp"), export.GetCurrentFileName());
                    Assert.Equal(2, export.GetFormattoACQFFvalue());
                    // A text prefix with the suffix off gives just the text and the extension.
                    // GetNextFileName then leaves the number at 12.
                    Program.Settings["EXPORT_PrefixIndex"] = (int)PREFIX.TEXT;
                    Program.Settings["EXPORT_PrefixText"] = "Doc";
                    Program.Settings["EXPORT_SuffixEnable"] = false;
                    Program.Settings["EXPORT_FileFormatValue"] = (int)FORMAT.TIFF;
                    Assert.Equal(Path.Combine(folder, "Doc.tif"), export.GetCurrentFileName());
                    Assert.Equal(0, export.GetFormattoACQFFvalue());
                    export.GetNextFileName();
                    Assert.Equal(12m, Program.Settings["EXPORT_SuffixNumber"]);
                    Program.Settings["EXPORT_SuffixEnable"] = true;
                    // At 999999, the largest six-digit number, GetNextFileName leaves the number
                    // where it is.
                    Program.Settings["EXPORT_SuffixNumber"] = 999999m;
                    export.GetNextFileName();
                    Assert.Equal(999999m, Program.Settings["EXPORT_SuffixNumber"]);
                });
            }
        }

        [Fact]
        public void CropAndThumbnailArithmetic()
        {
            using (Program program = new Program())
            {
                Ui.Run(() =>
                {
                    // Scaling a 400x200 page to 100 uses the factor 100/400 = 0.25, so the whole
                    // page becomes 100x50. In the second case the crop's top of 20 becomes 5, its
                    // left of -40 is held at 0, and its size is capped at 100.
                    Assert.Equal(new RectangleF(0, 0, 100, 50), program.Form.CalculatesizetoscaleF(400, 200, new RectangleF(0, 0, 400, 200), 100));
                    Assert.Equal(new RectangleF(0, 5, 100, 100), program.Form.CalculatesizetoscaleF(400, 200, new RectangleF(-40, 20, 800, 800), 100));

                    // A 2000x1000 page on a 100x100 thumbnail is drawn 100x50 in the middle.
                    using (Bitmap page = new Bitmap(100, 100))
                    {
                        using (Graphics g = Graphics.FromImage(page)) g.Clear(Color.Red);
                        // The page scaled into 100x100 is 100x50 at rows 25 to 75, so (50,15) lies
                        // above it and stays transparent while (50,50) is red. With rotation 1 the
                        // page stands as 50x100 at columns 25 to 75, so (50,15) is red and (15,50)
                        // is transparent.
                        Bitmap thumbnail = (Bitmap)Ui.Call(program.Form, "GetThumbNail", page, 100, 100, Color.Blue, 2000, 1000, 0);
                        Assert.Equal(new Size(100, 100), thumbnail.Size);
                        Assert.Equal(0, thumbnail.GetPixel(50, 15).A);
                        Assert.Equal(Color.Red.ToArgb(), thumbnail.GetPixel(50, 50).ToArgb());
                        Bitmap turned = (Bitmap)Ui.Call(program.Form, "GetThumbNail", page, 100, 100, Color.Blue, 2000, 1000, 1);
                        Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(50, 15).ToArgb());
                        Assert.Equal(0, turned.GetPixel(15, 50).A);
                    }

                    // Raw rows are read at their stored length, padding included: 2x2 R,G,B pixels in rows of 8 bytes.
                    string raw = Path.Combine(Ui.DataHome, "padded.raw");
                    // Row 0 holds red, green and the padding 9,9. Row 1 starts at byte 8 with blue
                    // 0,0,255 and then white. Reading rows at 6 bytes would start row 1 inside the
                    // padding, and the blue check at (0,1) would fail.
                    File.WriteAllBytes(raw, new byte[] { 255, 0, 0, 0, 255, 0, 9, 9, 0, 0, 255, 255, 255, 255, 9, 9 });
                    SD_MiiRawImgHeader header = new SD_MiiRawImgHeader { wFormat = 1, wDepth = 24, dwWidth = 2, dwHeight = 2, dwRowBytes = 8 };
                    Bitmap read = (Bitmap)program.Form.MiiRawResized(raw, header, 100, 100);
                    Assert.Equal(Color.Blue.ToArgb(), read.GetPixel(0, 1).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), read.GetPixel(1, 1).ToArgb());
                });
            }
        }

        [Fact]
        public void AMissingRawFileIsReportedWhenItsPageIsSelected()
        {
            using (Program program = new Program())
            {
                program.Scan(2);
                ListViewItem second = Ui.Run(() => program.Thumbnails.Items[1]);
                // The second page's raw file is deleted. Selecting that page must then show a
                // message, in either of two wordings.
                File.Delete(Path.Combine((string)Program.Settings["MAIN_ThumbnailsPath"], program.Column(second, IMAGEPROPERTY.RAW_FILENAME) + ".raw").Replace('\\', '/'));
                Ui.Messages.Clear();
                program.Select(1);
                Assert.Contains(Ui.Messages, message => message.Contains("does not exist") || message.Contains("Could not find"));
                // Its settings still change and show on its thumbnail.
                Bitmap thumbnail = Program.Copy(Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images[1]));
                // Brightness must still update the column and thumbnail 1 although the raw file is
                // gone.
                Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = 60);
                Assert.Equal("60", program.Column(second, IMAGEPROPERTY.IP_BRIGHTNESS));
                Assert.True(Program.Difference(thumbnail, Program.Copy(Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images[1]))) > 10);
            }
        }
    }
}
