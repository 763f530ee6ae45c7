/*
 * Static helpers for a desktop scanning application: startup checks, thumbnail sizing, unique file
 * naming, binary-to-struct parsing of button-scan settings, cloud-client detection, disk-space
 * checks, config-file repair and image merge or resize. The static constructor runs before any
 * member is first used. It sets the product paths and names through InitParamByAP and then ends
 * the process if the install path in the registry is missing. Several checks end the process with
 * Environment.Exit after a localized message instead of returning a failure. Other members share
 * mutable static fields such as thumbNailSize, previewSize, fileSizeToCheck and
 * oneDriveRegistryKey.
 */
using System;
using System.Text;
using NTwain;
using NTwain.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Configuration;
using System.Collections;

namespace zeus
{
    /// <summary>
    /// Holds the shared state and helpers; every member is static, so any first access triggers the
    /// install-path check in the static constructor.
    /// </summary>
    public static class MDUtilities
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE for the install location; null until
        /// InitParamByAP assigns it, which must happen before the constructor opens the key.
        /// </summary>
        public static string ZeusKey = null;
        public static string ZeusInstallPath = String.Empty;
        public static string ZeusButtonScanFolder = String.Empty;
        public static string DefaultSaveDirectory = null;
        public static string DefaultBackupDirectory = null;
        /// <summary>
        /// Used as the caption of every message box shown here and as the process-name fragment
        /// that CheckAppRunningStatus searches for.
        /// </summary>
        public static string twainAPName = null;
        public static string twainDSName = null;
        public static string APName = null;
        /// <summary>
        /// Upper bound in pixels for each side of a thumbnail in CalculateThumbNailWidthHeight;
        /// that method can still return a longer side once its 95-pixel minimum applies.
        /// </summary>
        public static int thumbNailSize = 120;
        /// <summary>
        /// Upper bound in pixels for each side of a non-thumbnail size in
        /// CalculateThumbNailWidthHeight.
        /// </summary>
        public static int previewSize = 1000;
        public static string ocrDocumentProfileName = "DocumentConversion_Accuracy";
        public static string ocrBarcodeProfileName = "BarcodeRecognition";
        public static string barcodeFileName = "[BARCODE]";
        public static string barcodeErrorFolderName = "[BARCODEERROR]";
        public static string colorTypePattern = "[COLORTYPE]";
        public static string OCREngineDeveloperSN = "YOUR_OCR_ENGINE_DEVELOPER_SN";
        public static string OCREnginePath = String.Empty;
        /// <summary>
        /// Set to true only by CheckABBYYFineReaderEngine, after the engine folder exists and its
        /// version matches OCREngineVersion.
        /// </summary>
        public static bool bDIOCRInstalled = false;
        public static string OCREngineKey = @"Software\Torviza\ABBYY FineReader Engine V11 for Torviza";
        /// <summary>
        /// Compared as an exact string with the registry "Version" value; any other text ends the
        /// process.
        /// </summary>
        public static string OCREngineVersion = "11.10.00";
        public static string dotNetFramework4Client = @"Software\Microsoft\Net Framework Setup\NDP\v4\Client";
        public static string dotNetFramework4Full = @"Software\Microsoft\Net Framework Setup\NDP\v4\Full";
        public static string dotNetFrameworkDownloadWebsite = "https://www.microsoft.com/zh-tw/download/details.aspx?id=17851";
        public static string defaultPDFReader = @"MIME\Database\Content Type\application/pdf";

        /// <summary>
        /// Holds whichever OneDrive key CheckCloudInstalledStatus opened last, or null if that key
        /// was absent.
        /// </summary>
        public static RegistryKey oneDriveRegistryKey = null;
        public static string oneDriveOtherOSRegistryKey = @"Software\Microsoft\SkyDrive";
        public static string oneDriveWin81RegistryKey = @"Software\Microsoft\Windows\CurrentVersion\SkyDrive";

        public static string APLogFilename = "AP_log.txt";

        //Button scan setting
        public static int SettingHeaderSize = 584;
        /// <summary>
        /// Byte counts for the button-scan setting records, one per function type; callers pass a
        /// count to GetButtonScanFunctionStruct.
        /// </summary>
        public static int ScanToSettingSize = 626;
        public static int CopySettingSize = 308;
        public static int EmailSettingSize = 626;
        public static int OCRSettingSize = 630;
        public static int IDCardIdentifySettingSize = 626;
        public static int CardScanSettingSize = 626;
        //Barcode use
        public static BARCODE_FUNCTION_TYPE barcodeFuncType = BARCODE_FUNCTION_TYPE.None;
        /// <summary>
        /// Shared barcode text; it starts empty and nothing shown here assigns it.
        /// </summary>
        public static string barcodeString = String.Empty;
        //Book Scan side
        public static BOOK_SCAN_SIDE bookScanSide = BOOK_SCAN_SIDE.LEFT;
        //set the file size to check when having Try
        public static long fileSizeToCheck = 0;

        /// <summary>
        /// Field initializers run first, so the null ZeusKey is replaced by InitParamByAP before
        /// the registry lookup. A missing key, a missing InstallPath value or a folder that does
        /// not exist all show the same message and end the process.
        /// </summary>
        static MDUtilities()
        {
            // Must come first: OpenSubKey on the still-null ZeusKey would fail.
            InitParamByAP();
            //Get the application installation path 
            RegistryKey reg = Registry.LocalMachine.OpenSubKey(ZeusKey);
            if (reg != null)
            {
                // A missing InstallPath value casts to null, and Directory.Exists(null) returns
                // false, so that case also reaches the exit below.
                ZeusInstallPath = (String)reg.GetValue("InstallPath");

                if (!Directory.Exists(ZeusInstallPath))
                {
                    MessageBox.Show(String.Format(MDLocalize.GetString("Msg_DIInstalled"), APName), twainAPName);
                    Environment.Exit(0);
                }
            }
            else
            {
                MessageBox.Show(String.Format(MDLocalize.GetString("Msg_DIInstalled"), APName), twainAPName);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Resets the install path and button-scan folder to empty and assigns the registry key,
        /// the default save and backup folders, and the three display names. The save folder sits
        /// under My Pictures and the backup folder under the local application-data folder.
        /// </summary>
        private static void InitParamByAP()
        {
            #region Cubi Paras
            ZeusInstallPath = String.Empty;
            ZeusButtonScanFolder = String.Empty;
            ZeusKey = @"Software\Torviza\ScanWizard Cubi";
            DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + @"\Microtek ScanWizard Cubi (AP)";
            DefaultBackupDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Torviza ScanWizard Cubi (AP)";
            twainAPName = "Torviza ScanWizard Cubi (AP)";
            twainDSName = "Torviza ScanWizard Cubi (TWAIN)";
            APName = "Torviza ScanWizard Cubi";
            #endregion
        }

        /// <summary>
        /// Returns true whether the folder already existed or was just created. Any exception, such
        /// as an invalid path or denied access, is written to the console and gives false.
        /// </summary>
        public static bool CheckAndCreateDirectory(string str)
        {
            try
            {
                if (!Directory.Exists(str))
                {
                    Directory.CreateDirectory(str);

                    return true;
                }
                else
                    return true;
            }
            catch
            {
                Console.WriteLine("Failed to create " + str + " directory...");

                return false;
            }
        }

        /// <summary>
        /// Fits an image into a box of thumbNailSize (or previewSize) while keeping its aspect
        /// ratio, then for thumbnails raises a short side to at least 95. Example: 400x200 as a
        /// thumbnail gives a 120x120 box, height 0.5*120=60, raised to 95 with width
        /// 400*95/200=190, so (190,95). Example: 100x400 gives width 30, raised to 95 with height
        /// 380, which exceeds thumbNailSize.
        /// </summary>
        public static Point CalculateThumbNailWidthHeight(int imgWidth, int imgHeight, bool isThumbnail)
        {
            int alignWidth = 0, alignHeight = 0;

            //Resize the thumbnail to fit the thumnail size
            if (isThumbnail)
            {
                // Clamps each side separately; the aspect-ratio step below then shrinks the
                // shorter side.
                alignWidth = imgWidth > thumbNailSize ? thumbNailSize : imgWidth;
                alignHeight = imgHeight > thumbNailSize ? thumbNailSize : imgHeight;
            }
            else
            {
                alignWidth = imgWidth > previewSize ? previewSize : imgWidth;
                alignHeight = imgHeight > previewSize ? previewSize : imgHeight;
            }

            int newWidth = alignWidth;
            int newHeight = alignHeight;

            // A square image keeps both clamped sides unchanged. Example: 3000x2000 as a preview
            // gives 1000 and 2000/3000*1000 = 666 after truncation.
            if (imgWidth > imgHeight)
                newHeight = (int)(((float)imgHeight / imgWidth) * newWidth);
            else if (imgWidth < imgHeight)
                newWidth = (int)(((float)imgWidth / imgHeight) * newHeight);

            if (isThumbnail)
            {
                // The height check comes first, so a width fixed afterwards can overwrite the
                // height computed here. Both steps divide by the source size, so a zero width or
                // height throws.
                if (newHeight < 95)
                {
                    newHeight = 95;
                    newWidth = (imgWidth * 95) / imgHeight;
                }

                if (newWidth < 95)
                {
                    newWidth = 95;
                    newHeight = (imgHeight * 95) / imgWidth;
                }
            }

            return new Point(newWidth, newHeight);
        }

        /// <summary>
        /// Draws bmp centered on a new 64-bit premultiplied-ARGB canvas no larger than the
        /// requested size, scaled to fit while keeping its aspect ratio. The method takes ownership
        /// of bmp and disposes it. Callers must not use the source bitmap after this call.
        /// </summary>
        public static Image GetThumbNail(Bitmap bmp, int imgWidth, int imgHeight)
        {
            if (bmp == null)
            {
                try
                {
                    // With no source, a blank bitmap of the requested size is drawn instead,
                    // giving a transparent result.
                    bmp = new Bitmap(imgWidth, imgHeight);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            //Get the temp resize width and height
            imgWidth = bmp.Width > imgWidth ? imgWidth : bmp.Width;
            // The canvas never exceeds the source, so small images are never enlarged.
            imgHeight = bmp.Height > imgHeight ? imgHeight : bmp.Height;

            Bitmap bitmap = new Bitmap(imgWidth, imgHeight, PixelFormat.Format64bppPArgb);
            try
            {
                try
                {
                    Graphics g = Graphics.FromImage(bitmap);

                    //Resize the thumbnail to fit the thumnail size
                    int newWidth = imgWidth;
                    int newHeight = imgHeight;

                    // Example: a 400x200 source into 120x120 gives a 120x60 drawing.
                    if (bmp.Width > bmp.Height)
                        newHeight = (int)(((float)bmp.Height / bmp.Width) * newWidth);
                    else if (bmp.Width < bmp.Height)
                        newWidth = (int)(((float)bmp.Width / bmp.Height) * newHeight);

                    //Fix the width and the height
                    int fixedPara = 0;

                    // Centers the drawing: for that 120x60 image on a 120x120 canvas the offsets
                    // are 0 and 60-30=30.
                    fixedPara = imgWidth / 2 - newWidth / 2;
                    int fixedParaY = imgHeight / 2 - newHeight / 2;

                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;

                    g.DrawImage(bmp, fixedPara, fixedParaY, newWidth, newHeight);

                    g.Dispose();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            finally
            {
                // Runs even when drawing fails, so the source is released in every case.
                bmp.Dispose();
            }

            // Forces a collection and waits for finalizers so released GDI+ bitmap memory is
            // reclaimed before the next thumbnail.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return bitmap;
        }

        /// <summary>
        /// Matches any running process whose name, which excludes the ".exe" extension, contains
        /// appName as an ordinal, case-sensitive substring; the first match returns true.
        /// </summary>
        public static bool IsProcessOpen(string appName)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.Contains(appName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only if some process name contains twainAPName and more than one process
        /// shares this process's name. That means a second instance of this executable is running.
        /// </summary>
        public static bool CheckAppRunningStatus()
        {
            Process current = Process.GetCurrentProcess();

            //Here check whether there is the APP opened and check the number of the process
            if (IsProcessOpen(twainAPName) == true)
            {
                if (Process.GetProcessesByName(current.ProcessName).Length > 1)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Appends "(n)" to the original base name until no file has that path, counting up from 1.
        /// Example: if scan.jpg and scan(1).jpg exist, the result is scan(2).jpg. Each candidate is
        /// built from the original path, so indexes never stack.
        /// </summary>
        public static string AutoAddIndexToFileName(string exportFilePath)
        {
            string uniqueName = exportFilePath;

            int count = 1;

            while (File.Exists(uniqueName))
            {
                uniqueName = Path.GetDirectoryName(exportFilePath) + "\\" + Path.GetFileNameWithoutExtension(exportFilePath) + "(" + count + ")" + Path.GetExtension(exportFilePath);
                count++;
            }
            return uniqueName;
        }

        /// <summary>
        /// Treats the last suffixcount characters of the base name as a number and increments it
        /// until the path is free. It writes the free path back through exportFilePath and returns
        /// its number. Example: suffixcount 3 and an existing img005.jpg give img006.jpg and return
        /// 6. A path that is already free is kept and returns its own number. Returns -1 after too
        /// many attempts or on any parse or path error.
        /// </summary>
        public static int AutoAddSuffixToFileName(ref string exportFilePath, int suffixcount)
        {
            string uniqueName = exportFilePath;

            string suffix = string.Empty, basefilename = string.Empty;
            int startnumber = 0, convertreturn = 0;

            try
            {
                // All-nines string for the digit count, for example "999" for 3, used both as the
                // wrap value and as the attempt limit.
                suffix = new string('9', suffixcount);

                uniqueName = exportFilePath;
                basefilename = Path.GetFileNameWithoutExtension(exportFilePath);
                // Throws, and so returns -1 through the catch, when the base name is shorter than
                // suffixcount or its tail is not an integer.
                startnumber = Convert.ToInt32(basefilename.Substring(basefilename.Length - suffixcount, suffixcount));

                int count = 1;

                while (File.Exists(uniqueName))
                {
                    // On reaching the all-nines value the number resets to 1, and the
                    // pre-increment below makes the next candidate end in 002.
                    if (startnumber.ToString().CompareTo(suffix) == 0)
                    {
                        startnumber = 1;
                    }

                    // Stops after the counter reaches the all-nines value, for example after 998
                    // attempts with 3 digits, and returns -1 without changing exportFilePath.
                    if (count.ToString().CompareTo(suffix) == 0)
                    {
                        convertreturn = -1;
                        return convertreturn;
                    }

                    // ToString("D" + suffixcount) zero-pads the number so the name keeps its
                    // width, for example 6 with 3 digits gives "006".
                    uniqueName = Path.Combine(Path.GetDirectoryName(exportFilePath), basefilename.Substring(0, basefilename.Length - suffixcount) + (++startnumber).ToString("D" + suffixcount) + Path.GetExtension(exportFilePath));
                    count++;
                }

                exportFilePath = uniqueName;

                convertreturn = startnumber;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                convertreturn = -1;
            }

            return convertreturn;
        }

        /// <summary>
        /// Reads InstallPath and Version from the OCR engine key under HKEY_LOCAL_MACHINE. A
        /// missing key, missing folder or different version shows a message and ends the process;
        /// only a full match sets bDIOCRInstalled.
        /// </summary>
        public static void CheckABBYYFineReaderEngine()
        {
            //Get the ABBYY FineReader Engine 11 for Torviza OCR engine installation path 
            RegistryKey reg = Registry.LocalMachine.OpenSubKey(OCREngineKey);

            if (reg != null)
            {
                OCREnginePath = (String)reg.GetValue("InstallPath");

                if (Directory.Exists(OCREnginePath))
                {
                    // A missing Version value casts to null, and String.CompareTo(null) is
                    // positive, so that case also counts as a mismatch.
                    if (OCREngineVersion.CompareTo((String)reg.GetValue("Version")) != 0)
                    {
                        string message = String.Format(MDLocalize.GetString("Msg_OCREngineVersionNotMatch"), OCREngineVersion, APName);
                        MessageBox.Show(message, twainAPName);
                        Environment.Exit(0);
                    }
                    bDIOCRInstalled = true;
                }
                else
                {
                    MessageBox.Show(String.Format(MDLocalize.GetString("Msg_OCREngineNotFound"), APName), twainAPName);
                    Environment.Exit(0);
                }
            }
            else
            {
                MessageBox.Show(String.Format(MDLocalize.GetString("Msg_OCREngineNotFound"), APName), twainAPName);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// When the full-profile key is absent, builds and shows a modal dialog with a message, a
        /// download link and an OK button, then ends the process. When the key exists, it returns
        /// and startup continues.
        /// </summary>
        public static void CheckDotNetFramework4ClientProfile()
        {
            Registry.LocalMachine.OpenSubKey(dotNetFramework4Client);
            RegistryKey fullReg = Registry.LocalMachine.OpenSubKey(dotNetFramework4Full);

            if (fullReg == null)
            {
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Text = twainAPName;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.AutoSize = true;
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

                //Add the label to the Form
                System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                label.Location = new System.Drawing.Point(12, 12);
                label.AutoSize = true;
                label.Text = MDLocalize.GetString("Msg_DotNetFrameworkNotInstall");
                form.Controls.Add(label);

                //Add the LinkLabel to the Form
                System.Windows.Forms.LinkLabel.Link link = new System.Windows.Forms.LinkLabel.Link();
                link.LinkData = dotNetFrameworkDownloadWebsite;

                System.Windows.Forms.LinkLabel linkLabel = new System.Windows.Forms.LinkLabel();
                linkLabel.AutoSize = true;
                linkLabel.Text = MDLocalize.GetString("Msg_MSDLWebsite");
                linkLabel.Links.Add(link);
                // Each control is placed from the measured size of the one above, so the label
                // must be added before the link and the link before the button.
                linkLabel.Location = new System.Drawing.Point(24, label.Height + 24);
                linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
                form.Controls.Add(linkLabel);

                // The form width follows the label text plus a 24-pixel margin; the button is then
                // centered on that width.
                form.Width = label.Width + 24;

                //Add the Button to the Form
                System.Windows.Forms.Button btn = new System.Windows.Forms.Button();
                btn.Text = MDLocalize.GetString("Utilities_OK");
                btn.Location = new System.Drawing.Point((form.Width) / 2 - btn.Width / 2, linkLabel.Bottom + 24);
                btn.Click += new EventHandler(okButton_Click);
                form.Controls.Add(btn);

                form.Height = btn.Bottom + 24;

                form.ShowDialog();

                // Reached once the dialog closes by any means, including its close box, so the
                // process never continues without the full profile.
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Opens the download page through the shell and exits at once, without returning to the
        /// dialog.
        /// </summary>
        private static void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Link.LinkData as string);
            Environment.Exit(0);
        }

        private static void okButton_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Reads sizeOfBytes bytes from the current reader position, which advances the reader. It
        /// copies them into unmanaged memory and marshals them into the setting structure chosen by
        /// type. Any type without a case returns null. The unmanaged buffer is freed before
        /// returning, so the result is a managed copy.
        /// </summary>
        public static object GetButtonScanFunctionStruct(BinaryReader br, int sizeOfBytes, FunctionTypes type)
        {
            byte[] bufferData = br.ReadBytes(sizeOfBytes);
            IntPtr bufferIntPtr = Marshal.AllocHGlobal(bufferData.Length);
            Marshal.Copy(bufferData, 0, bufferIntPtr, bufferData.Length);
            object returnData = null;

            switch (type)
            {
                case FunctionTypes.ScanTo:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_ScanToSetting));
                    break;
                case FunctionTypes.Copy:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_CopySetting));
                    break;
                case FunctionTypes.Email:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_EmailSetting));
                    break;
                case FunctionTypes.OCR:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_OCRSetting));
                    break;
                case FunctionTypes.IDCardIdentify:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_IDCardIdentifySetting));
                    break;
                case FunctionTypes.CardScan:
                    returnData = Marshal.PtrToStructure(bufferIntPtr, typeof(SD_CardScanSetting));
                    break;
            }

            Marshal.FreeHGlobal(bufferIntPtr);

            return returnData;
        }

        /// <summary>
        /// Tests write access by creating a randomly named file with DeleteOnClose and a 1-byte
        /// buffer. Disposing it removes the file again. A failure returns false, or rethrows the
        /// original exception when throwIfFails is set.
        /// </summary>
        public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                using (FileStream fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                { }

                return true;
            }
            catch
            {
                if (throwIfFails)
                    throw;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns true only if the registry has a MIME content-type key for application/pdf under
        /// HKEY_CLASSES_ROOT.
        /// </summary>
        public static bool CheckPdfReaderAvailable()
        {
            RegistryKey keyPDF = null;

            keyPDF = Registry.ClassesRoot.OpenSubKey(defaultPDFReader);

            if (keyPDF == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Detects a cloud client by its local files or registry. Dropbox needs host.db under
        /// roaming application data. Google Drive needs sync_config.db, first under user_default
        /// and then one level up. Every other type, including any unlisted value, takes the
        /// OneDrive path.
        /// </summary>
        public static bool CheckCloudInstalledStatus(CLOUD_TYPE type)
        {
            string hostDBFilePath = null;
            bool bExist = false;

            switch (type)
            {
                case CLOUD_TYPE.DROPBOX:
                    hostDBFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Dropbox\host.db");
                    bExist = System.IO.File.Exists(hostDBFilePath);
                    break;

                case CLOUD_TYPE.GOOGLEDRIVE:
                    hostDBFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Drive\user_default\sync_config.db");
                    if (!System.IO.File.Exists(hostDBFilePath))
                    {
                        hostDBFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Drive\sync_config.db");
                    }
                    bExist = System.IO.File.Exists(hostDBFilePath);
                    break;

                case CLOUD_TYPE.ONEDRIVE:
                default:
                    // OneDrive counts as present when either key holds a non-null UserFolder
                    // value. The second key is tried whenever the first key is absent or has no
                    // such value.
                    oneDriveRegistryKey = Registry.CurrentUser.OpenSubKey(oneDriveOtherOSRegistryKey);

                    if (oneDriveRegistryKey != null)
                    {
                        if (oneDriveRegistryKey.GetValue("UserFolder") != null)
                        {
                            string oneDriveState = oneDriveRegistryKey.GetValue("UserFolder").ToString();

                            if (oneDriveState != null)
                            {
                                bExist = true;
                            }
                        }
                        else
                        {
                            oneDriveRegistryKey = Registry.CurrentUser.OpenSubKey(oneDriveWin81RegistryKey);

                            if (oneDriveRegistryKey != null)
                            {
                                if (oneDriveRegistryKey.GetValue("UserFolder") != null)
                                {
                                    string oneDriveState = oneDriveRegistryKey.GetValue("UserFolder").ToString();

                                    if (oneDriveState != null)
                                    {
                                        bExist = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        oneDriveRegistryKey = Registry.CurrentUser.OpenSubKey(oneDriveWin81RegistryKey);

                        if (oneDriveRegistryKey != null)
                        {
                            if (oneDriveRegistryKey.GetValue("UserFolder") != null)
                            {
                                string oneDriveState = oneDriveRegistryKey.GetValue("UserFolder").ToString();

                                if (oneDriveState != null)
                                {
                                    bExist = true;
                                }
                            }
                        }
                    }
                    break;
            }

            return bExist;
        }

        /// <summary>
        /// write a log entry to the given writer
        /// </summary>
        public static void Log(string logMessage, TextWriter w)
        {
            w.Write("\r\nLog Entry : ");
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
            w.WriteLine("  :{0}", logMessage);
            w.WriteLine("-------------------------------");

        }

        /// <summary>
        /// write log lines to the console
        /// </summary>
        public static void DumpLog(StreamReader r)
        {
            string line;
            while ((line = r.ReadLine()) != null)
            {
                Console.WriteLine(line);
            }
        }

        /// <summary>
        /// check HDD for available hard drive space to do image resize
        /// </summary>
        public static bool CheckHDDAvailableFreeSpace(string filePath)
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.Name.Equals(Path.GetPathRoot(filePath)))
                {
                    if (d.AvailableFreeSpace > (fileSizeToCheck + 1024 * 1024 * 100))
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Ends the process after a message if either of the two native libraries is missing from
        /// the startup folder.
        /// </summary>
        public static void CheckNecessaryDlls()
        {
            string apipDllPath = System.IO.Path.Combine(Application.StartupPath, "APPIPLIB.dll");
            string dtgapiDllPath = System.IO.Path.Combine(Application.StartupPath, "MiiDTGAPI.dll");

            if (!System.IO.File.Exists(apipDllPath) || !System.IO.File.Exists(dtgapiDllPath))
            {
                MessageBox.Show(MDLocalize.GetString("Msg_DllIncompleted"), twainAPName);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Opens the per-user configuration and touches each section of the userSettings group,
        /// which forces the file to be parsed. If parsing fails, the damaged file is copied to a
        /// timestamped name, deleted, and the settings are upgraded. When the reported file does
        /// not exist, only the exception message is shown.
        /// </summary>
        public static void HandleUserConfigCorrupt()
        {
            try
            {
                Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                // The groups and sections are taken by name: Mono enumerates these collections
                // by their names.
                foreach (string groupName in cfg.SectionGroups.Keys)
                {
                    ConfigurationSectionGroup csg = cfg.SectionGroups[groupName];
                    if (csg.SectionGroupName == "userSettings")
                    {
                        foreach (string sectionName in csg.Sections.Keys)
                        {
                            // The value is unused; reading the section is what makes a corrupt
                            // file raise ConfigurationErrorsException.
                            ConfigurationSection csForeach = csg.Sections[sectionName];
                        }
                    }
                }
            }
            catch (ConfigurationErrorsException confEx)
            {
                string filename = confEx.Filename;

                if (File.Exists(filename))
                {
                    string messageString = String.Format(MDLocalize.GetString("Msg_DeleteUserConfig"), twainAPName, twainAPName);

                    MessageBox.Show(messageString, twainAPName);

                    // The backup name is the base name followed by a
                    // year-month-day-hour-minute-second stamp and the original extension. The
                    // en-US culture fixes the digits, and "hh" is a 12-hour clock.
                    String destFile = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + System.IO.Path.GetExtension(filename));

                    File.Copy(filename, destFile);

                    File.Delete(filename);

                    // Runs after the delete so Upgrade can rebuild user settings without reading
                    // the damaged file.
                    zeus.Properties.Settings.Default.Upgrade();
                }
                else
                {
                    MessageBox.Show(confEx.Message);
                }
            }
        }

        /// <summary>
        /// Places the images left to right, top-aligned, on a canvas as wide as their sum and as
        /// tall as the tallest. Example: 100x50 and 200x80 give 300x80 with the second image at
        /// x=100. The list must hold at least one Image, since the first one supplies the
        /// resolution.
        /// </summary>
        public static Image HorizontalMergeImages(ArrayList alImg)
        {
            int width = 0;
            int height = 0;

            for (int i = 0; i < alImg.Count; i++)
            {
                width += ((Image)alImg[i]).Width;
                height = (height < ((Image)alImg[i]).Height) ? ((Image)alImg[i]).Height : height;
            }

            Bitmap newImg = new Bitmap(width, height);
            // Mono's GDI+ makes new bitmaps with a resolution of 0, which SetResolution refuses.
            if (((Image)alImg[0]).HorizontalResolution > 0)
                newImg.SetResolution(((Image)alImg[0]).HorizontalResolution, ((Image)alImg[0]).VerticalResolution);              //set  resolution

            Graphics g = Graphics.FromImage(newImg);
            width = 0;

            for (int i = 0; i < alImg.Count; i++)
            {
                // DrawImage at a point scales each image by its own resolution against the
                // canvas's, so equal resolutions keep pixel sizes.
                g.DrawImage(((Image)alImg[i]), width, 0);

                width += ((Image)alImg[i]).Width;
            }

            g.Dispose();

            return newImg;
        }

        /// <summary>
        /// Stacks the images top to bottom, left-aligned, on a canvas as tall as their sum and as
        /// wide as the widest. Example: 100x50 and 80x200 give 100x250 with the second image at
        /// y=50. The list must hold at least one Image.
        /// </summary>
        public static Image VerticalMergeImages(ArrayList alImg)
        {
            int width = 0;
            int height = 0;

            for (int i = 0; i < alImg.Count; i++)
            {
                height += ((Image)alImg[i]).Height;
                width = (width < ((Image)alImg[i]).Width) ? ((Image)alImg[i]).Width : width;
            }

            Bitmap newImg = new Bitmap(width, height);
            // Mono's GDI+ makes new bitmaps with a resolution of 0, which SetResolution refuses.
            if (((Image)alImg[0]).HorizontalResolution > 0)
                newImg.SetResolution(((Image)alImg[0]).HorizontalResolution, ((Image)alImg[0]).VerticalResolution);              //set  resolution

            Graphics g = Graphics.FromImage(newImg);
            height = 0;

            for (int i = 0; i < alImg.Count; i++)
            {
                g.DrawImage(((Image)alImg[i]), 0, height);

                height += ((Image)alImg[i]).Height;
            }

            g.Dispose();

            return newImg;
        }    

        /// <summary>
        /// High quality resize for original image with low mem occupied rates
        /// </summary>
        public static System.Drawing.Image imageResize(System.Drawing.Image srcImage, double scaleFactor, 
                                                       System.Drawing.Drawing2D.InterpolationMode interpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default,
                                                       System.Drawing.Drawing2D.SmoothingMode smoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality,
                                                       System.Drawing.Drawing2D.PixelOffsetMode pixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality
                                                      )
        {
            // Both sides are scaled and truncated. Example: 1000x800 at 0.5 gives 500x400, and 0.3
            // on 999 pixels gives 299.
            int dstWidth = (int)(srcImage.Width * scaleFactor);
            int dstHeight = (int)(srcImage.Height * scaleFactor);

            // Bitmap(int, int) creates a 32-bit ARGB image; the source's resolution is not copied.
            Bitmap dstBitmap = new Bitmap(dstWidth, dstHeight);

            using (Graphics g = Graphics.FromImage(dstBitmap))
            {
                g.SmoothingMode = smoothingMode;
                g.InterpolationMode = interpolationMode;
                g.PixelOffsetMode = pixelOffsetMode;
                g.DrawImage(srcImage, new System.Drawing.Rectangle(0, 0, dstWidth, dstHeight));
            }

            return dstBitmap;
        }

        /// <summary>
        /// High quality resize for predefined width and height
        /// </summary>
        public static System.Drawing.Image imageResize(System.Drawing.Image srcImage, int dstWidth, int dstHeight, System.Drawing.Imaging.PixelFormat pixelFormat,
                                                       System.Drawing.Drawing2D.InterpolationMode interpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic,
                                                       System.Drawing.Drawing2D.SmoothingMode smoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality,
                                                       System.Drawing.Drawing2D.PixelOffsetMode pixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality
                                                      )
        {
            // Graphics.FromImage throws for indexed pixel formats, so pixelFormat must be a
            // non-indexed format.
            Bitmap dstBitmap = new Bitmap(dstWidth, dstHeight, pixelFormat);

            using (Graphics g = Graphics.FromImage(dstBitmap))
            {
                g.SmoothingMode = smoothingMode;
                g.InterpolationMode = interpolationMode;
                g.PixelOffsetMode = pixelOffsetMode;
                // Stretches the whole source to the target rectangle, so differing width and
                // height ratios distort the image.
                g.DrawImage(srcImage, new System.Drawing.Rectangle(0, 0, dstWidth, dstHeight));
            }

            return dstBitmap;
        }
    }
}
