using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>
    /// The running program as a user has it: the main window with the scanner stand-in, a test
    /// page on its glass, and the user's data of this test run.
    /// </summary>
    public class Program : IDisposable
    {
        public readonly MainForm Form;
        public static readonly string PageFile = Path.Combine(Ui.DataHome, "page.png");

        static Program()
        {
            Directory.CreateDirectory(Ui.DataHome);
            // A page with coloured areas, edges and fine texture, so that each processing shows.
            using (Bitmap page = new Bitmap(160, 220))
            {
                for (int y = 0; y < page.Height; y++)
                    for (int x = 0; x < page.Width; x++)
                        page.SetPixel(x, y, x < 80 ? Color.FromArgb(40 + (x * y) % 7 * 20, 90, 200 - y / 2) : Color.FromArgb(230, ((x / 4 + y / 4) % 2) * 180, 60));
                page.SetResolution(50, 50);
                page.Save(PageFile, System.Drawing.Imaging.ImageFormat.Png);
            }
            Environment.SetEnvironmentVariable("SCANNER_STUB_PAGE", PageFile);
        }

        /// <summary>Starts the program; fresh, without the pages and settings of earlier tests.</summary>
        public Program(bool fresh = true, string exportFolder = null)
        {
            if (fresh)
            {
                Ui.Run(() =>
                {
                    if (Directory.Exists(MDUtilities.DefaultBackupDirectory)) Directory.Delete(MDUtilities.DefaultBackupDirectory, true);
                    Settings.Reset();
                    Settings["MAIN_ThumbnailsPath"] = "";
                    File.Delete(Path.Combine(Application.StartupPath, "Plug-Ins/Fio/Ulead32.INI"));
                });
            }
            if (exportFolder != null)
            {
                Directory.CreateDirectory(exportFolder);
                System.Collections.Specialized.StringCollection locations = new System.Collections.Specialized.StringCollection();
                locations.Add(exportFolder);
                Settings["EXPORT_Locations"] = locations;
                Settings["EXPORT_LocationIndex"] = 0;
            }
            Ui.Messages.Clear();
            Form = Ui.Run(() => { MainForm form = new MainForm(); form.Show(); return form; });
            Ui.Run(() => Ui.WaitFor(() => Ui.Get<Form>(Form, "startform") == null));
        }

        public static ApplicationSettingsBase Settings
        {
            get { return (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("zeus.Properties.Settings").GetProperty("Default").GetValue(null, null); }
        }

        public T Control<T>(string name) { return Ui.Get<T>(Form, name); }
        public ListView Thumbnails { get { return Control<ListView>("thumbnailView"); } }
        public DDPanBox.DDPanBox Preview { get { return Control<DDPanBox.DDPanBox>("imageViewPicBox"); } }
        public NTwain.TwainSession Twain { get { return Control<NTwain.TwainSession>("_twain"); } }

        /// <summary>Presses a button and waits until the window takes input again.</summary>
        public void Click(string button)
        {
            Ui.Run(() =>
            {
                Control<Button>(button).PerformClick();
                Ui.WaitFor(() => Form.Enabled);
            });
        }

        /// <summary>Scans count pages with the Scan button.</summary>
        public void Scan(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                int before = Ui.Run(() => Thumbnails.Items.Count);
                Ui.Run(() =>
                {
                    Control<Button>("scanBtn").PerformClick();
                    Assert.True(Ui.WaitFor(() => Thumbnails.Items.Count == before + 1 && Form.Enabled));
                });
            }
        }

        /// <summary>Selects the pages at these indexes, as a click or Ctrl+click does.</summary>
        public ListViewItem Select(params int[] indexes)
        {
            return Ui.Run(() =>
            {
                foreach (ListViewItem item in Thumbnails.Items) item.Selected = Array.IndexOf(indexes, item.Index) >= 0;
                Ui.WaitFor(() => false, 100);
                return Thumbnails.Items[indexes[0]];
            });
        }

        public string Column(ListViewItem item, IMAGEPROPERTY column) { return Ui.Run(() => item.SubItems[(int)column].Text); }

        public static Bitmap Copy(Image image) { return Ui.Run(() => new Bitmap(image)); }

        /// <summary>How far two images are apart: the mean difference of their pixels' channels.</summary>
        public static double Difference(Image a, Image b)
        {
            using (Bitmap x = new Bitmap(a, b.Size)) using (Bitmap y = new Bitmap(b))
            {
                double sum = 0;
                for (int j = 0; j < y.Height; j += 2)
                    for (int i = 0; i < y.Width; i += 2)
                    {
                        Color p = x.GetPixel(i, j), q = y.GetPixel(i, j);
                        sum += Math.Abs(p.R - q.R) + Math.Abs(p.G - q.G) + Math.Abs(p.B - q.B);
                    }
                return sum / ((y.Width / 2 + 1) * (y.Height / 2 + 1) * 3);
            }
        }

        public void Dispose()
        {
            Ui.Run(() => { if (!Form.IsDisposed) Form.Close(); });
        }
    }
}
