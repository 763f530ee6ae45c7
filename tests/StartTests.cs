/*
 * Starts the program as a user would. First it checks that the scanner is found and that a later
 * start lists the pages of the closed session. Then it runs a separate mono process in a folder
 * set up without a scanner, which must end after its message box.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithTheScannerFoundAndListsTheLastSessionsPages()
        {
            using (Program program = new Program())
            {
                // In TWAIN's state numbering, 4 means the source is open.
                Assert.Equal(4, program.Twain.State);
                Assert.True(Ui.Run(() => program.Form.Visible && program.Control<Button>("scanBtn").Enabled));
                program.Scan(2);
            }
            // The second start does not clear anything, so it must list the first start's two
            // pages and their two thumbnails.
            using (Program program = new Program(fresh: false))
            {
                Assert.Equal(2, Ui.Run(() => program.Thumbnails.Items.Count));
                Assert.Equal(2, Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images.Count));
            }
        }

        [Fact]
        public void ClosingSavesTheListAndTheSettingsForTheNextStart()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                Ui.Run(() => program.Control<TrackBar>("brightnessTrackBar").Value = 35);
                Program.Settings["EXPORT_JPEG_Quality"] = 42;
            }
            // Reload rereads the stored settings, so the 42 checked below must have been saved
            // when the window closed.
            Ui.Run(() => Program.Settings.Reload());
            using (Program program = new Program(fresh: false))
            {
                Assert.Equal("35", program.Column(Ui.Run(() => program.Thumbnails.Items[0]), IMAGEPROPERTY.IP_BRIGHTNESS));
                Assert.Equal(42, Program.Settings["EXPORT_JPEG_Quality"]);
            }
        }

        /// <summary>
        /// Without the scanner (needscanner=0, the source failing to open) the program runs only on
        /// the hardware key, which is not there: it says so and ends before its window opens.
        /// </summary>
        [Fact]
        public void WithoutTheScannerTheHardwareKeyCheckStopsTheProgram()
        {
            string program = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string folder = Path.Combine(Ui.DataHome, "noscanner");
            Directory.CreateDirectory(folder);
            // Every build output except SWCubi.ini is linked into the new folder. The folder's own
            // SWCubi.ini asks for no scanner and turns the log on.
            foreach (string entry in Directory.GetFileSystemEntries(program))
            {
                if (Path.GetFileName(entry) != "SWCubi.ini")
                    System.Diagnostics.Process.Start("ln", string.Format("-sfn \"{0}\" \"{1}/\"", entry, folder)).WaitForExit();
            }
            File.WriteAllText(Path.Combine(folder, "SWCubi.ini"), "[Main]\nneedscanner=0\n[log]\nwrite=1\n");
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(folder, "zeus.exe") + "\"");
            start.UseShellExecute = false;
            // The scanner is marked unplugged, and the program's data and configuration go under
            // the folder, apart from the test run's own.
            start.EnvironmentVariables["SCANNER_STUB_UNPLUGGED"] = "1";
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder, "data");
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(folder, "config");
            using (System.Diagnostics.Process run = System.Diagnostics.Process.Start(start))
            {
                // The message box is the program's only window; Return answers it.
                string window = "";
                // Polls up to 300 times at 100 ms, about 30 seconds, for a visible window of the
                // process, and stops early if the process exits.
                for (int i = 0; i < 300 && window == "" && !run.HasExited; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    window = Xdotool("search --pid " + run.Id + " --onlyvisible --name .");
                }
                Assert.NotEqual("", window);
                // Return goes to the first window found. The program must then end within 20
                // seconds with exit code 0 and leave the no-hardware-key line in its log.
                Xdotool("key --window " + window.Split('\n')[0] + " Return");
                Assert.True(run.WaitForExit(20000));
                Assert.Equal(0, run.ExitCode);
            }
            Assert.Contains("CheckSupportedScannerAndDongle End : no hardware key", File.ReadAllText("/temp/SWCubi.txt"));
        }

        /// <summary>
        /// Runs xdotool and returns its trimmed output. The output is read to the end before
        /// waiting, so a full output pipe cannot stall the child process.
        /// </summary>
        private static string Xdotool(string arguments)
        {
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("xdotool", arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (System.Diagnostics.Process run = System.Diagnostics.Process.Start(start))
            {
                string output = run.StandardOutput.ReadToEnd().Trim();
                run.WaitForExit();
                return output;
            }
        }
    }
}
