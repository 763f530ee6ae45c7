/*
 * The partial main window of a scanning and image-editing application. It declares the form's
 * WinForms controls, an NTwain session for TWAIN acquisition, thumbnail-list state and references
 * to helper forms. It also declares P/Invoke entry points into native libraries: MiiDTGAPI.dll for
 * raw-image info and saving, APPIPLIB.dll for resizing, preview, export and memory transfer with
 * progress callbacks, MiiKeyAPI.dll for a hardware key, and user32/kernel32 for the window menu,
 * focus, INI reads and tick counts. The only method body here is Dispose, which releases the
 * designer's component container before handing off to the base form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NTwain;
using NTwain.Data;

namespace zeus
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Container for designer-created components that need disposal. It can stay null when no
        /// such component exists, which is why Dispose checks it before use.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button scanSetupBtn;
        private System.Windows.Forms.Button scanBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Button exportBtn;
        private System.Windows.Forms.Button exportSettingsBtn;
        private System.Windows.Forms.ListView thumbnailView;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button resetBtn;
        /// <summary>
        /// Public, unlike most controls here, so code outside this class can reach this picture box
        /// directly.
        /// </summary>
        public System.Windows.Forms.PictureBox naviPicBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl ipTabControl;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage scannerTabPage;
        private System.Windows.Forms.RadioButton rightLampRadioBtn;
        private System.Windows.Forms.RadioButton allLampRadioBtn;
        private System.Windows.Forms.RadioButton leftLampRadioBtn;
        private System.Windows.Forms.Label lampsettingLabel;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Protected rather than private, so a derived form can reach this panel. The same holds
        /// for contrastpanel, brightnesspanel and rotatepanel.
        /// </summary>
        protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_forgeneraltabpage;
        protected System.Windows.Forms.Panel contrastpanel;
        private System.Windows.Forms.Panel texturesmoothingpanel;
        private System.Windows.Forms.TableLayoutPanel navipicLayoutPanel2;
        private DDPanBox.DDPanBox imageViewPicBox;
        private System.Windows.Forms.Panel filterpanel_custom;
        private System.Windows.Forms.Panel filterpanel_sharpen;
        private System.Windows.Forms.Panel filterpanel_gaussian;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_custom;
        protected System.Windows.Forms.Panel brightnesspanel;
        private System.Windows.Forms.TableLayoutPanel brightnesstableLayoutPanel1;
        private System.Windows.Forms.Label brightnesstitlelabel;
        private System.Windows.Forms.TableLayoutPanel brightnesstableLayoutPanel2;
        private System.Windows.Forms.TrackBar brightnessTrackBar;
        private System.Windows.Forms.NumericUpDown brightnessNumberUpDown;
        private System.Windows.Forms.TableLayoutPanel contrasttableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel contrasttableLayoutPanel2;
        private System.Windows.Forms.NumericUpDown contrastNumberUpDown;
        private System.Windows.Forms.TrackBar contrastTrackBar;
        private System.Windows.Forms.Label contrasttitlelabel;
        private System.Windows.Forms.TableLayoutPanel texturesmoothingtableLayoutPanel1;
        private System.Windows.Forms.CheckBox smoothingPreserveDetailCheckBox;
        private System.Windows.Forms.Label smoothingStrengthtitlelabel;
        private System.Windows.Forms.TableLayoutPanel texturesmoothingtableLayoutPanel2;
        private System.Windows.Forms.NumericUpDown smoothingStrengthnumericUpDown;
        private System.Windows.Forms.TrackBar smoothingStrengthTrackBar;
        private System.Windows.Forms.Panel filterpanel;
        private System.Windows.Forms.TableLayoutPanel filtertableLayoutPanel;
        private System.Windows.Forms.Label filtertitlelabel;
        private System.Windows.Forms.ComboBox filterComboBox;
        private System.Windows.Forms.Panel filterpanel_detailenhancement;
        private System.Windows.Forms.TableLayoutPanel filtertableLayoutPanel2;
        private System.Windows.Forms.Panel filtertableLayoutPanel3;
        private System.Windows.Forms.TrackBar filterDetailEnhIntensityTrackBar;
        private System.Windows.Forms.TrackBar filterLuminosityIntensityTrackBar;
        private System.Windows.Forms.Panel filtertableLayoutPane4;
        private System.Windows.Forms.NumericUpDown filterDetailEnhNumberUpDown;
        private System.Windows.Forms.NumericUpDown filterLuminosityNumberUpDown;
        protected System.Windows.Forms.Panel rotatepanel;
        private System.Windows.Forms.TableLayoutPanel rotatetableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel rotatetableLayoutPanel2;
        private System.Windows.Forms.Button rightRotateBtn;
        private System.Windows.Forms.Button leftRotateBtn;
        private System.Windows.Forms.Label rotatetitlelabel;
        private System.Windows.Forms.Label scalelabel;
        private System.Windows.Forms.Button zoomoutBtn;
        private System.Windows.Forms.Button zoominBtn;
        private System.Windows.Forms.Button fitimageBtn;
        private System.Windows.Forms.Button actualimageBtn;
        private System.Windows.Forms.TrackBar scaletrackBar;

        /// <summary>
        /// NTwain session object. TWAIN data sources are opened and images are acquired through it.
        /// </summary>
        private TwainSession _twain;
        private bool _stopScan;
        
        private System.Windows.Forms.ImageList thumbnailImageList;
        /// <summary>
        /// Created empty at construction, so it is never null before first use. Being a non-generic
        /// ArrayList, its elements come back as object and need a cast when read.
        /// </summary>
        private System.Collections.ArrayList original_thumbnailArrayList = new System.Collections.ArrayList();
        /// <summary>
        /// Null until an array is assigned. Any indexing before then throws.
        /// </summary>
        private Hashtable[] groupTables;
        /// <summary>
        /// Starts at zero, the first column index.
        /// </summary>
        private int groupColumn = 0;

        // Form and class reference objects
        private ExportSettingsForm exportForm;
        /// <summary>
        /// Helper-form references start null. Each needs a null check or creation before use.
        /// </summary>
        private ProgressBarForm progressform;
        private FilterCustom filtercustomForm;
        private FilterUSM filterusmForm;
        private FilterGaussianBlur filtergaussianblurForm;

        // to format thumbnail list items
        private int thumbBorderRectBand = 100;

        private int lampStatusNumber = 3;

        /// <summary>
        /// Starts as an empty string rather than null, so string members can be called on it before
        /// it is set.
        /// </summary>
        private string todayDate = "";

        /// <summary>
        /// Ansi marshalling with the Cdecl convention. The header struct is passed by ref, so the
        /// native call writes its fields back into the caller's variable.
        /// </summary>
        [DllImport("MiiDTGAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int MIIDTGAPI_GatMiiRAWInfo(string lpFileName, ref SD_MiiRawImgHeader stHeader);
        /// <summary>
        /// ExactSpelling stops the runtime from searching for A/W-suffixed export names. A C# bool
        /// parameter is marshalled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int MIIDTGAPI_SetICCProfileFilename(bool bUsedefaultprofile, string srcfilename);
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int MIIDTGAPI_SaveImage(string srcfilename, string dstfilename, ushort fileformat, bool useImageXferCallBack = false);

        /// <summary>
        /// The delegate is handed to native code as a raw function pointer. It must stay referenced
        /// from managed code for as long as native code may call it, or the garbage collector can
        /// reclaim it.
        /// </summary>
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void MIIDTGAPI_ImageXferCallBack([MarshalAs(UnmanagedType.FunctionPtr)]MiidtgapiImageXferCallback imgxfercallbackfunc);
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void MIIDTGAPI_SetXferImgInfo(ACQ_IMAGEINFO pXferImgInfo);
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void MIIDTGAPI_SetXferMemInfo(ACQ_SETUPMEMXFER pXferMemInfo);
        [DllImport("MiiDTGAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void MIIDTGAPI_SetProgressCallBack([MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallback CallBackFun);

        /// <summary>
        /// APPIPLIB.dll entry points marshal strings as UTF-16 (CharSet.Unicode), unlike the Ansi
        /// strings sent to MiiDTGAPI.dll.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPIRESIZE_Init();
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void APPIPAPIRESIZE_Exit();
        /// <summary>
        /// Public, so other classes can call it. Its uint result is returned unchanged to the
        /// caller.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint APPIPAPIRESIZE_MIINegotiate(ushort wMethod, string pRawPath, uint dwDstWidth, uint dwDstHeight);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern short APPIPAPIRESIZE_MIIStart(IntPtr hRef);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern short APPIPAPIRESIZE_MIIRun(IntPtr hRef, Byte[] pDstBuf);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern short APPIPAPIRESIZE_MIIFinish(IntPtr hRef);

        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPI_Init(int nProduct);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void APPIPAPI_Exit();
        /// <summary>
        /// pData points to unmanaged pixel memory. dwRowBytes is the row stride, which can exceed
        /// width times bytes per pixel when rows are padded.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPI_PREVIEW(IntPtr pData, uint dwWidth, uint dwHeight, uint dwRowBytes, uint dwPixelFormat,
                                                   ushort wFormat, ushort wType, uint dwResolution, IPSettings stSettings);
        /// <summary>
        /// Same delegate lifetime rule as the MiiDTGAPI progress callback.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void APPIPAPI_SetProgressCallBack([MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallback CallBackFun);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPI_GetErrorCode();
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPI_EXPORT(string pRawPath, IPSettings stSettings);

        /// <summary>
        /// The bool return is read as a 4-byte BOOL, and the struct is filled through ref.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool APPIPAPI_GetXferImgInfo(ref ACQ_IMAGEINFO pXferImgInfo);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool APPIPAPI_GetXferMemInfo(ref ACQ_SETUPMEMXFER pXferMemInfo);
        /// <summary>
        /// The struct is passed by ref so native code can update it. The callback is marshalled as
        /// a function pointer for the duration of the transfer.
        /// </summary>
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int APPIPAPI_Xfer(ref ACQ_IMAGEMEMXFER pImageMemXfer, [MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallback CallBackFun);
        [DllImport("APPIPLIB.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void APPIPAPI_AbortXfer();

        /// <summary>
        /// Static and public, so the values are shared by every instance and by other classes. They
        /// are null until assigned.
        /// </summary>
        public static string APIniFilename;
        public static string APSettingsFile;

        /// <summary>
        /// Returns a handle to the window menu. Passing bRevert as false gives a modifiable copy;
        /// passing true resets the menu to its default.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Inserts an item into a menu handle, for example one from GetSystemMenu. Whether
        /// wPosition is read as a position or as a command ID depends on wFlags.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu, Int32 wPosition, Int32 wFlags, Int32 wIDNewItem, string lpNewItem);

        /// <summary>
        /// Windows may refuse to change the foreground window, in which case the call returns
        /// false.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Reads an integer from an INI section and key, returning def when the key is missing.
        /// With no CharSet and ExactSpelling off, the Ansi default resolves to
        /// GetPrivateProfileIntA.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Milliseconds since system start as a uint, which wraps after about 49.7 days. An
        /// unsigned difference between two readings stays correct across a single wrap.
        /// </summary>
        [DllImport("kernel32")]
        static extern uint GetTickCount();

        /// <summary>
        /// Queries a hardware key for the given product number and returns an unsigned result.
        /// </summary>
        [DllImport("MiiKeyAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint MIIDongle_CheckHardwareKey(int nProductName, uint dwKey);
        [DllImport("MiiKeyAPI.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint MIIDongle_XDWORDEncrypt(uint dwVals, byte cKey);

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool itemSelectionChanged = false;
        /// <summary>
        /// Created empty.
        /// </summary>
        private ArrayList scaleoptionsAL = new ArrayList();

        private bool naviPic_dragging = false;
        /// <summary>
        /// RectangleF fields default to all zeros until assigned.
        /// </summary>
        private RectangleF naviPic_DrawRect;
        private RectangleF naviPic_ImgRect;

        /// <summary>
        /// Null until a start form is assigned.
        /// </summary>
        private StartForm startform;

        /// <summary>
        /// disposing is true when called through Dispose() and false from a finalizer, where other
        /// managed objects must not be touched. Releasing the container only when disposing keeps
        /// to that rule, and base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
