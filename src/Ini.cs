/*
 * Reads the program's on/off switches and a raw-reading size limit from an INI file into static
 * fields through the Windows profile API. LoadIni must run before the fields reflect the file.
 * Until then they hold the same values a missing key would give.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace zeus
{
    public static class Ini
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Holds the path from the last LoadIni call; it stays empty until then.
        /// </summary>
        private static string inifilename = "";
        public static bool isneedscanner = true;
        public static bool islog = false;
        public static bool isshowexportprogress = true;
        public static bool isread100tif = false;
        public static bool isread50tif = false;
        public static bool isread25tif = false;
        public static bool isread12_5tif = true;
        public static uint maxsizeofreadingraw = 65;

        /// <summary>
        /// Each key falls back to the default passed in when the key or its section is absent. Any
        /// nonzero integer becomes true, so write=2 also turns a switch on.
        /// </summary>
        public static void LoadIni(string file)
        {
            inifilename = file;
            //[Main]
            isneedscanner = System.Convert.ToBoolean(GetPrivateProfileInt("Main", "needscanner", 1, inifilename));
            //[Log]
            islog = System.Convert.ToBoolean(GetPrivateProfileInt("log", "write", 0, inifilename));
            //[Export]
            isshowexportprogress = System.Convert.ToBoolean(GetPrivateProfileInt("Export", "progress", 1, inifilename));
            //[ReadRaw]
            isread100tif = System.Convert.ToBoolean(GetPrivateProfileInt("ReadRaw", "read100tif", 0, inifilename));
            // The four read*tif keys are read independently, so any mix of them can be on at once.
            isread50tif = System.Convert.ToBoolean(GetPrivateProfileInt("ReadRaw", "read50tif", 0, inifilename));
            isread25tif = System.Convert.ToBoolean(GetPrivateProfileInt("ReadRaw", "read25tif", 0, inifilename));
            isread12_5tif = System.Convert.ToBoolean(GetPrivateProfileInt("ReadRaw", "read12_5tif", 1, inifilename));
            // The value is cast without a check, so a negative entry wraps under the default
            // unchecked arithmetic, e.g. -1 becomes 4294967295.
            maxsizeofreadingraw = (uint)GetPrivateProfileInt("ReadRaw", "maxsizeofreadingraw", 65, inifilename);
        }
    }
}
