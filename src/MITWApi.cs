/*
 * Declares the enums, callback signatures and fixed-layout structs that the scanning code passes
 * to and from native libraries. Field order, Pack values and array lengths decide the byte layout
 * the native side reads. Changing any of them shifts every field after it. Enum values are
 * compared with native integers, so they must keep their numbers.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NTwain;
using NTwain.Data;

namespace zeus
{
    /// <summary>
    /// The values are explicit and not consecutive, so source order does not matter, but no value
    /// may be renumbered.
    /// </summary>
    internal enum FIO_FMT
    {
        FIO_FMT_TIF = 0,
        FIO_FMT_BMP = 2,
        FIO_FMT_JPG = 4,
        FIO_FMT_PDF = 117,
        // new output format
        FIO_FMT_IPP_JPG = 8, // SW RTE 4.3.2 - new output format
        FIO_FMT_IPP_JPEG2000 = 16, // SW RTE 4.3.5 - new output format
        FIO_FMT_IPP_PNG = 32
    };

    /// <summary>
    /// These members take consecutive values from 0, so inserting one renumbers every later member.
    /// </summary>
    internal enum FIO_ATTR
    {
        FIO_ATTR_FILE_FMT = 0,
        FIO_ATTR_JPEG_COMPRESS_QUANT,
        FIO_ATTR_TIFF_COMPRESS_FMT,
        FIO_ATTR_TIFF_FRAMESCOUNT,
        FIO_ATTR_JPEG_MODE,
        FIO_ATTR_JPEG2K_COMPRESS_MODE,
        FIO_ATTR_JPEG2K_COMPRESS_QUANT
    };

    /// <summary>
    /// Also numbered consecutively from 0, so the member order is the value order.
    /// </summary>
    internal enum FIO_COMPRESSION
    {
        FIO_COMPRESSION_NONE = 0,
        FIO_COMPRESSION_PACKBITS,
        FIO_COMPRESSION_GROUP31D,
        FIO_COMPRESSION_GROUP31DEOL,
        FIO_COMPRESSION_GROUP32D,
        FIO_COMPRESSION_GROUP4,
        FIO_COMPRESSION_JPEG,
        FIO_COMPRESSION_LZW,
        FIO_COMPRESSION_JBIG,
        FIO_COMPRESSION_PNG,
        FIO_COMPRESSION_RLE4,
        FIO_COMPRESSION_RLE8,
        FIO_COMPRESSION_BITFIELDS
    };

    /// <summary>
    /// Native code calls this with cdecl. Managed code must keep a reference to the delegate
    /// instance for as long as native code may call it, or it can be collected.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int MiidtgapiImageXferCallback(ref ACQ_IMAGEMEMXFER stXfer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ProgressCallback(int value);

    /// <summary>
    /// Being a struct, copying it copies the pointer and the Bitmap reference, not the image data.
    /// </summary>
    public struct PostScanThreadParam
    {
        public System.IntPtr dibImage;
        public Bitmap image;
        public string saveFilePath;
    };

    /// <summary>
    /// With Pack = 1 and the 256-byte reserved array, Marshal.SizeOf gives 36 + 4 + 256 = 296
    /// bytes. cReserved must be allocated with exactly 256 elements before marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SD_MiiScaleImageInfo
    {
        public System.UInt32 dwScaleImageIndex;
        public System.UInt16 wDepth;
        public System.UInt16 wFormat;
        public System.UInt32 dwRowBytes;
        public System.UInt32 dwWidth;
        public System.UInt32 dwHeight;
        public System.UInt32 XResolution;
        public System.UInt32 YResolution;
        public System.UInt32 dwSliceImageWidth;
        public System.UInt32 dwSliceImageHeight;
        public System.UInt16 wSliceImageRowCounts;
        public System.UInt16 wSliceImageColumnCounts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public System.Byte[] cReserved;
    };

    /// <summary>
    /// Marshal.SizeOf totals 608 bytes: 6 for the size and version fields, 64 company bytes, 24 for
    /// the image fields, 2 for wCheckHeight and two 256-byte arrays. Each array must have its
    /// declared length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SD_MiiRawImgHeader
    {
        public uint dwHeaderSize;
        public byte cVerMajor;
        public byte cVerMinor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szCompany;
        public ushort wDepth;
        public ushort wFormat;
        public uint dwRowBytes;
        public uint dwWidth;
        public uint dwHeight;
        public uint XResolution;
        public uint YResolution;
        public ushort wCheckHeight;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szICCProfileFilename;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] cReserved;
    };

    /// <summary>
    /// Index of an image stored in a raw file: the scan itself (SN3) and its 100, 50, 25 and
    /// 12.5 % copies.
    /// </summary>
    public enum SD_eMiiScaleIndex
    {
        SD_MII_SN3 = 0,
        SD_MII_S1,
        SD_MII_S2,
        SD_MII_S3,
        SD_MII_S4
    };

    /// <summary>
    /// The values are the bit counts themselves, so 24 / 8 = 3 bytes per pixel, and a 100-pixel row
    /// needs at least 300 bytes.
    /// </summary>
    public enum SD_eMiiBitsPerPixel
    {
        SD_MII_8BPP = 8,
        SD_MII_24BPP = 24
    };

    /// <summary>
    /// The wFormat of a raw header: 0 gray, 1 colour with R,G,B bytes.
    /// </summary>
    public enum SD_eMiiPixelFormat
    {
        SD_MII_CONTONE = 0,
        SD_MII_COLOR_ARGB = 1
    };

    /// <summary>
    /// Pack = 1 places nStrength at offset 1, giving 4 bytes. Default packing would align it to
    /// offset 2 and make the struct 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPSettings_TextureSmoothing
    {
        public byte cEnable;
        public System.UInt16 nStrength;
        public byte cPreserveDetail;
    };

    /// <summary>
    /// Three UInt16 values, 6 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPSettings_Filter_GaussianBlur
    {
        public System.UInt16 nMask;
        public System.UInt16 nStrength;
        public System.UInt16 nThreshold;
    };

    /// <summary>
    /// Five UInt16 values, 10 bytes, in the order mask, strength, threshold, dark, light, which
    /// differs from the order of Filter_USM's strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPSettings_Filter_USM
    {
        public System.UInt16 nMask;
        public System.UInt16 nStrength;
        public System.UInt16 nThreshold;
        public System.UInt16 nDark;
        public System.UInt16 nLight;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPSettings_Filter
    {
        public System.UInt16 nFilterID;
        public System.UInt16 nIntensity;
        /// <summary>
        /// IPSettings_Filter_Custom is 2 + 4 + 2 + 25 × 2 = 58 bytes, so the whole filter block is
        /// 4 + 58 + 6 + 10 = 78 bytes.
        /// </summary>
        public IPSettings_Filter_Custom stCustom;
        public IPSettings_Filter_GaussianBlur stGaussianBlur;
        public IPSettings_Filter_USM stUSM;
    };

    /// <summary>
    /// The processing of one page as APPIPLIB takes it; Pack = 1, the same layout on the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPSettings
    {
        /// <summary>
        /// The struct totals 4 + 4 + 4 + 78 + 2 = 92 bytes. Every nested struct is packed to 1 as
        /// well, so no padding appears anywhere.
        /// </summary>
        public System.Int32 nBrightness;
        public System.Int32 nContrast;
        public IPSettings_TextureSmoothing stTextureSmoothing;
        public IPSettings_Filter stFilter;
        public System.UInt16 nRotation;
    };

    /// <summary>
    /// The processed image that APPIPLIB hands to MiiDTGAPI: wPixelType 0 gray, 2 RGB.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACQ_IMAGEINFO
    {
        /// <summary>
        /// 24 bytes with no padding.
        /// </summary>
        public System.UInt32 dwWidth;
        public System.UInt32 dwHeight;
        public System.UInt16 wDepth;
        public System.UInt16 wPixelType;
        public System.UInt32 dwRowBytes;
        public System.UInt32 dwXResolution;
        public System.UInt32 dwYResolution;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACQ_SETUPMEMXFER
    {
        /// <summary>
        /// Three UInt32 values, 12 bytes.
        /// </summary>
        public System.UInt32 dwMinBufSize;
        public System.UInt32 dwMaxBufSize;
        public System.UInt32 dwPreferred;
    };

    /// <summary>
    /// One block of rows: the caller gives pBuffer and dwBufferSize, the transfer fills the rest.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACQ_IMAGEMEMXFER
    {
        /// <summary>
        /// Twenty bytes of counts come before pBuffer, so the struct is 24 bytes in a 32-bit
        /// process and 28 in a 64-bit one. The callback receives it by ref and reads the fields in
        /// place.
        /// </summary>
        public System.UInt32 dwRows;
        public System.UInt32 dwYOffset;
        public System.UInt32 dwBytesPerRow;
        public System.UInt32 dwBytesWritten;
        public System.UInt32 dwBufferSize;
        public System.IntPtr pBuffer;
    };

    /// <summary>
    /// There is no StructLayout here, so C# uses sequential layout with default packing. Every
    /// field is a short or a byte, so no padding appears and the size is 8 + 256 + 6 + 98 = 368
    /// bytes. Both arrays must have their declared lengths.
    /// </summary>
    [System.Serializable]
    public struct MITW_APScanArgument
    {
        public short nScanMode;             // NORMAL_SCAN: normal scan, BOOK_SCAN: book scan, CARD_SCAN: ID card scan
        public short nAutoScanMode;         // AUTO_NONE, AUTO_SCAN, REPEAT_SCAN
        public short nFileFormat;           // BMP, JPEG, JPEG_2K, TIFF
        public short nBtnScanStatus;        // BTNSTATUS_NONE, BTNSTATUS_SHOW, BTNSTATUS_SCAN
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] sBtnScanSetting;
        public short bGetBarCodeFrame;
        public short notavailable;
        public short nSuffix;               // PREFIX_NONE, PREFIX_DATE, PREFIX_TEXT
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public short[] nReserved;           // Reserved for future use
    };

    /// <summary>
    /// With no CharSet given, the char array marshals as ANSI, one byte per char. Each bool
    /// marshals as a 4-byte Win32 BOOL. Pack = 2 lets no field be placed at more than 2-byte
    /// alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SD_CopySetting
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szPrinterPortName;
        public System.UInt16 wCopies;
        public System.UInt16 wScaling;
        public bool bFittoPage;
        public bool bCenterH;
        public bool bCenterV;
        public bool bShowPrinterDlg;
        public bool bCombineImg;
        public System.UInt16 wCombineDirection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public System.Byte[] cReserved;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SD_EmailSetting
    {
        /// <summary>
        /// As in SD_CopySetting, each char array takes one byte per element, and each bool takes 4
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFilePath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePrefix;
        public bool bAutoFileSuffix;
        public System.Int32 nStartNumber;
        public System.UInt16 wFileFormat;
        public bool bSaveasOneFile;
        public bool bSendtoApplication;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szAppFullPath;
        public bool bCombineImg;
        public System.UInt16 wCombineDirection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public System.Byte[] cReserved;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SD_IDCardIdentifySetting
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFilePath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePrefix;
        public bool bAutoFileSuffix;
        public System.Int32 nStartNumber;
        public System.UInt16 wFileFormat;
        public bool bSaveasOneFile;
        public bool bSendtoApplication;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szAppFullPath;
        /// <summary>
        /// Sixteen UInt16 values, 32 reserved bytes, in place of the combine fields that the other
        /// settings structs carry.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public System.UInt16[] wReserved;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SD_CardScanSetting
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFilePath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePrefix;
        public bool bAutoFileSuffix;
        public System.Int32 nStartNumber;
        public System.UInt16 wFileFormat;
        public bool bSaveasOneFile;
        public bool bSendtoApplication;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szAppFullPath;
        public bool bCombineImg;
        public System.UInt16 wCombineDirection;
        public bool bRetainEvenPages;
        /// <summary>
        /// cReserved is 22 bytes here, against 26 in SD_CopySetting and SD_EmailSetting, to make
        /// room for bRetainEvenPages.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] cReserved;
    };

    /// <summary>
    /// The nested settings structs are laid out inline in the order declared, so a size change in
    /// any of them moves every later member, including dwModeCode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SD_ButtonSetting {
        public System.UInt16 wButton;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] szLabel;
        public System.UInt16 wFunction;
        public SD_ScanToSetting stScantoSetting;
        public SD_CopySetting stCopySetting;
        public SD_EmailSetting stEmailSetting;
        public SD_OCRSetting stOCRSetting;
        public SD_IDCardIdentifySetting stIDCardIdentifySetting;
        public SD_CardScanSetting stCardScanSetting;
        public System.UInt32  dwModeCode;
    };
}

/// <summary>
/// Declared outside the zeus namespace. A native integer result is compared by casting it to this
/// enum. 0xFFFF stands apart from the consecutive codes 0 to 6.
/// </summary>
internal enum MIIDTGAPI_RC
{
    UILRC_FAILURE = 0,
    UILRC_SUCCESS = 1,
    UILRC_NOTSUPPORT = 2,
    UILRC_CANCEL = 3,
    // new RC
    UILRC_INVALIDVALUE = 4,
    UILRC_BLANKPAGE = 5,
    UILRC_ODDPAGE = 6,
    UILRC_SCANMGRUSING = 0xFFFF
};
