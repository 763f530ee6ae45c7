/*
 * Declares managed structures whose marshalled byte layout is fixed, for exchange with native
 * code. TW_INT16 and TW_STR32 each wrap one value. The SD_ structures use sequential layout packed
 * to two bytes and have inline fixed-length arrays. Under the default ANSI character set each char
 * marshals as one byte and each Boolean as a four-byte value.
 */
using NTwain;
using System;
using System.Windows.Forms;

namespace zeus
{
    public struct TW_INT16
    {
        public short value;
    }

    public struct TW_STR32
    {
        public string value;
    }

    /// <summary>
    /// This structure marshals to 626 bytes, with every field at an even offset; for example
    /// nStartNumber sits at 324, after the 320 bytes of path and prefix and the four-byte
    /// bAutoFileSuffix.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
    public struct SD_ScanToSetting
    {
        /// <summary>
        /// Each inline array must hold exactly SizeConst elements when the structure is marshalled,
        /// or marshalling throws ArgumentException.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFilePath;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePrefix;

        /// <summary>
        /// This marshals as four bytes rather than one, and the offsets of every later field depend
        /// on that size.
        /// </summary>
        public Boolean bAutoFileSuffix;
        public int nStartNumber;
        public ushort wFileFormat;
        public Boolean bSaveasOneFile;
        public Boolean bSendtoApplication;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szAppFullPath;

        public Boolean bCombineImg;
        public ushort wCombineDirection;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] nReserved;
    }

    /// <summary>
    /// This structure marshals to 630 bytes; nLanguage sits at offset 330 after wFileFormat, and
    /// cOCRImgExt sits at 614.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
    public struct SD_OCRSetting
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFilePath;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePrefix;

        public Boolean bAutoFileSuffix;
        public int nStartNumber;
        public ushort wFileFormat;
        public int nLanguage;
        public Boolean bSaveasOneFile;
        public Boolean bSendtoApplication;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szAppFullPath;

        public Boolean bUnicode;
        public Boolean bPDFSingle;
        public Boolean bAutoOrientation;
        public Boolean bSaveOCRImage;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] cOCRImgExt;
        public ushort wPDFExportMode;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 5)]
        public ushort[] wReserved;
    }

    /// <summary>
    /// This structure marshals to 584 bytes: 64 for szCompany, 2 for wVersion, 512 for
    /// szDescription and 6 for wReserved.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
    public struct SD_SettingHeader
    {

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szCompany;
        public ushort wVersion;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 512)]
        public char[] szDescription;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] wReserved;
    }
}
