// Replacement for the JPEG 2000 converter JP2K_EXE.exe that the program starts for a JPEG-2000
// export: -fOri:<bmp> -fTar:<jp2> [-AutoDel:on], paths as on Windows (a backslash separates
// folders). Reads the BMP, writes the JPEG 2000 file through
// OpenJPEG's opj_compress (Debian's libopenjp2-tools) with the quality of [JP2K] in
// Plug-Ins/Fio/Ulead32.INI beside it, and deletes the BMP when -AutoDel:on.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

static class JP2K_EXE
{
    static int Main(string[] args)
    {
        string source = null, target = null;
        bool autoDelete = false;
        foreach (string arg in args)
        {
            if (arg.StartsWith("-fOri:", StringComparison.OrdinalIgnoreCase)) source = arg.Substring(6).Trim('"').Replace('\\', '/');
            else if (arg.StartsWith("-fTar:", StringComparison.OrdinalIgnoreCase)) target = arg.Substring(6).Trim('"').Replace('\\', '/');
            else if (arg.Equals("-AutoDel:on", StringComparison.OrdinalIgnoreCase)) autoDelete = true;
        }
        if (source == null || target == null || !File.Exists(source))
        {
            Console.Error.WriteLine("usage: JP2K_EXE -fOri:<bmp> -fTar:<jp2> [-AutoDel:on]");
            return 1;
        }
        int quality = Quality();
        ProcessStartInfo start = new ProcessStartInfo("opj_compress", string.Format("-i \"{0}\" -o \"{1}\"{2}", source, target,
            quality >= 100 ? "" : " -r " + (1 + (100 - quality) / 5)));
        start.UseShellExecute = false;
        using (Process convert = Process.Start(start))
        {
            convert.WaitForExit();
            if (convert.ExitCode != 0 || !File.Exists(target)) return 2;
        }
        if (autoDelete) File.Delete(source);
        return 0;
    }

    static int Quality()
    {
        string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plug-Ins/Fio/Ulead32.INI");
        if (!File.Exists(ini)) return 75;
        Match quality = Regex.Match(File.ReadAllText(ini), @"\[JP2K\][^\[]*?^\s*Quality\s*=\s*(\d+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        return quality.Success ? int.Parse(quality.Groups[1].Value) : 75;
    }
}
