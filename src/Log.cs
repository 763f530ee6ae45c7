/*
 * Appends lines to SWCubi.txt in a temp folder at the root of the drive that holds the desktop.
 * This happens only when the [log] write key in SWCubi.ini beside the executable is nonzero. The
 * static constructor makes that decision once, on first use of Log. Afterwards both writers do
 * nothing unless islog was set.
 */
using System;

namespace zeus
{
    public class Log
    {
        private static System.IO.StreamWriter file;
        private static bool islog = false;

        public static bool Islog
        {
            get { return islog; }
        }

        static Log()
        {
            string strfile = "";
            string strIniPath = "";
            string fileName = "c:\\";

            // For example, a desktop on drive C: gives GetPathRoot "C:\" and so the folder
            // C:\temp.
            fileName = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
            fileName += "temp";

            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(fileName);
            try
            {
                // CreateDirectory does nothing when the folder already exists. If it throws, d
                // keeps the DirectoryInfo made above, and the check below sees that the folder is
                // missing.
                d = System.IO.Directory.CreateDirectory(fileName);
            }
            catch (Exception)
            {
                // No rights, or a file in the way: d does not exist, and that is reported below.
            }

            if (!d.Exists)
            {
                System.Windows.Forms.MessageBox.Show(null, string.Format("can not create {0}.", fileName), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                // Returning here leaves islog false and file null, so later calls to either writer
                // return before touching file.
                return;
            }

            strfile = fileName + "\\" + "SWCubi.txt";
            strIniPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "SWCubi.ini");

            // This reads the ini beside the executable on its own, separately from whatever file
            // Ini.LoadIni was given.
            if (MainForm.GetPrivateProfileInt("log", "write", 0, strIniPath) == 0)
                return;

            islog = true;
            file = System.IO.File.AppendText(strfile);

        }

        public static void EscapeChar(string logMessage)
        {
            if (!islog)
                return;

            // Writes the text as given, without the timestamp that Write adds. Flushing after each
            // line keeps the file current if the process ends abruptly.
            file.WriteLine(logMessage);
            file.Flush();
        }

        public static void Write(string logMessage)
        {
            if (!islog)
                return;

            // One reading of the clock for all the fields.
            DateTime now = DateTime.Now;
            // The 00 and 000 formats pad each part, so 9 h 5 min 3 s and 7 ms print as
            // 09:05:03.007 after the short date.
            file.WriteLine("{0} , {1:00}:{2:00}:{3:00}.{4:000} : {5}",
                now.ToShortDateString(),
                now.Hour, now.Minute,
                now.Second, now.Millisecond,
                logMessage);
            file.Flush();
        }
    }
}
