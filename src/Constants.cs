using NTwain.Data;

namespace zeus
{
    public static class Constants
    {
        public const int SYSCOMMAND = 0x112;
        public const int SEPARATOR = 0x800;
        public const int BYPOSITION = 0x400;
        public const int STRING = 0x0;
        public const int WM_HOTKEY_MSG_ID = 0x312;
        public const int HelpSysMenuID = 1000;
        public const int AboutSysMenuID = 1001;
    }

    /// <summary>
    /// Serializable so it can be persisted; each byte is a per-function flag or setting.
    /// </summary>
    [System.Serializable]
    public struct FunctionNeeded
    {
        public byte brightness;
        public byte contrast;
        public byte texturesmppthing;
        public byte filters;
        public byte rotate;
        public byte lampsettings;
    };

    public enum FunctionTypes
    {
        ScanTo,
        Copy,
        Email,
        OCR,
        IDCardIdentify,
        CardScan,
    };

    public enum BTNSTATUS
    {
        BTNSTATUS_NONE = 0,
        BTNSTATUS_SHOW = 1,
        BTNSTATUS_SCAN = 2,
    };

    public enum CLOUD_TYPE
    {
        DROPBOX = 0,
        GOOGLEDRIVE,
        ONEDRIVE
    };

    public enum FORMAT
    {
        BMP = 0,
        JPEG,
        JPEG2K,
        TIFF
    };

    public enum SCANADVANCED
    {
        NONE = 0,
        AUTOPAPERDETECTION,
        REPEAT
    };

    /// <summary>
    /// Numeric values are fixed explicitly because they are stored or passed as plain shorts.
    /// </summary>
    public enum SCAN_MODE
    {
        NORMAL_SCAN = 0,
        BOOK_SCAN = 1,
        CARD_SCAN = 2,
        SOFT_DUPLEX_SCAN = 3,
	};

    /// <summary>
    /// These values are passed as numbers, so existing members must keep their values; add new ones
    /// at the end.
    /// </summary>
    public enum SCAN_TYPE
    {
        NONE = 0,
        REPEAT = 1,
        AUTO = 2,
        BOOK_MANUAL = 3, //E4 = 3
		BOOK_REPEAT = 4, //E6 = 4
		BOOK_AUTO = 5, //E7 = 5
		NORMAL_MPTO = 6, //E3 = 6
        SWDUPLEX_MPTO = 7,
		CARD_MPTO = 8,
        SWDUPLEX = 9,// == SW_Duplex_Manual
    }

    public enum BOOK_SCAN_SIDE
    {
        NOT = 0,
        LEFT,
        RIGHT
    }

    public enum BOOK_SCAN_MODE
    {
        LEFT_HAND = 0,
        RIGHT_HAND,
        UPWARD
    }

    public enum PREFIX
    {
        NONE = 0,
        DATE,
        TEXT,
	};

    public enum BARCODE_FUNCTION_TYPE
    {
        None = 0,
        SaveAsFileName = 1,
        SaveAsFileNameAndMulitipages = 2,
        SaveAsDirectory = 3
    };

    public enum FILENAMINGMETHOD
    {
        SEQUENTIAL = 0,
        DATESUFFIX = 1,
        TEXTSUFFIX = 2,
        BARCODE = 3
	};

    public enum COMPRESS
    {
        NONE = 0,
        LZW,
        JPEG,
        AUTO,
        CCITT3,
        CCITT4,
        PACKBITS
    };

    public enum COLORMODE
    {
        COLOR = 0,
        GRAY,
        BW
    };

    /// <summary>
    /// Bit flags that can be ORed together: e.g. COLOR_FRONT | BW_BACK = 0x0021 asks for colour
    /// front and black-and-white back.
    /// </summary>
    public enum MULTIDATASTREAM
    {
        COLOR_FRONT = 0x0001,
        GRAY_FRONT = 0x0002,
        BW_FRONT = 0x0004,
        COLOR_BACK = 0x0008,
        GRAY_BACK = 0x0010,
        BW_BACK = 0x0020
    };

    public enum OCR_PROFILE_TYPE
    {
        DOCUMENT = 0,
        BARCODE
    };

    /// <summary>
    /// Order sets the numeric value of each format; inserting a member shifts every later one.
    /// </summary>
    public enum FILE_FORMAT
    {
        BMP = 0,
        JPEG, // IJG library
        JPEG2K, // Pegasus IPP library
        PDF,
        PDFMP,
        TIFF, // MiTIFFLIB
        TIFFMP
    };

    /// <summary>
    /// Stores a 5x5 custom kernel as text, keyed by row then column digit, plus input, scale and
    /// offset.
    /// </summary>
    [System.Serializable]
    public struct Filter_Custom
    {
        public System.String weight_00;
        public System.String weight_01;
        public System.String weight_02;
        public System.String weight_03;
        public System.String weight_04;
        public System.String weight_10;
        public System.String weight_11;
        public System.String weight_12;
        public System.String weight_13;
        public System.String weight_14;
        public System.String weight_20;
        public System.String weight_21;
        public System.String weight_22;
        public System.String weight_23;
        public System.String weight_24;
        public System.String weight_30;
        public System.String weight_31;
        public System.String weight_32;
        public System.String weight_33;
        public System.String weight_34;
        public System.String weight_40;
        public System.String weight_41;
        public System.String weight_42;
        public System.String weight_43;
        public System.String weight_44;
        public System.String intput;
        public System.String scale;
        public System.String offset;
    };

    [System.Serializable]
    public struct Filter_USM
    {
        public System.String mask;
        public System.String strength;
        public System.String dark;
        public System.String threshold;
        public System.String light;
    };

    [System.Serializable]
    public struct Filter_GAUSSIANBLUR
    {
        public System.String mask;
        public System.String strength;
        public System.String threshold;
    };

    /// <summary>
    /// Pack = 1 removes padding so the layout matches the native struct byte for byte: 2 + 4 + 2 +
    /// 25*2 = 58 bytes. Field order must not change.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 1)]
    public struct IPSettings_Filter_Custom
    {
        /// <summary>
        /// Inputs and weights come from the string fields of Filter_Custom and must fit these
        /// integer widths.
        /// </summary>
        public System.UInt16 nInput;
        public System.UInt32 nScale;
        public System.Int16 nOffset;
        public System.Int16 nWeight00;
        public System.Int16 nWeight01;
        public System.Int16 nWeight02;
        public System.Int16 nWeight03;
        public System.Int16 nWeight04;
        public System.Int16 nWeight10;
        public System.Int16 nWeight11;
        public System.Int16 nWeight12;
        public System.Int16 nWeight13;
        public System.Int16 nWeight14;
        public System.Int16 nWeight20;
        public System.Int16 nWeight21;
        public System.Int16 nWeight22;
        public System.Int16 nWeight23;
        public System.Int16 nWeight24;
        public System.Int16 nWeight30;
        public System.Int16 nWeight31;
        public System.Int16 nWeight32;
        public System.Int16 nWeight33;
        public System.Int16 nWeight34;
        public System.Int16 nWeight40;
        public System.Int16 nWeight41;
        public System.Int16 nWeight42;
        public System.Int16 nWeight43;
        public System.Int16 nWeight44;
    };
}

public enum LAMP
{
    ALL = 0,
    LEFT,
    RIGHT
};

/// <summary>
/// The order mirrors the image property indices used when reading and writing properties; appending
/// is the only safe change.
/// </summary>
public enum IMAGEPROPERTY
{
    IMAGE_NAME = 0,
    CREATE_DATE,
    RAW_FILENAME,
    RAW_DEPTH,
    RAW_PIXELTYPE,
    RAW_ROWBYTES,
    RAW_WIDTH,
    RAW_HEIGHT,
    RAW_XRES,
    RAW_YRES,
    IP_BRIGHTNESS,
    IP_CONTRAST,
    IP_SMOOTHING_STRENGTH,
    IP_SMOOTHING_PRESERVEDETAIL,
    IP_FILTER,
    IP_FILTER_INTENSITY,
    IP_FILTER_LUMINOSITY_INTENSITY,
    IP_FILTER_DETAIL_ENH_INTENSITY,
    IP_ROTATION,
    ICCPROFILEFILENAME,
    VERSION,
    /// <summary>
    /// Weight indices run row then column, matching nWeightRC in IPSettings_Filter_Custom.
    /// </summary>
    IP_FILTER_CUSTOM_WEIGHT_00,
    IP_FILTER_CUSTOM_WEIGHT_01,
    IP_FILTER_CUSTOM_WEIGHT_02,
    IP_FILTER_CUSTOM_WEIGHT_03,
    IP_FILTER_CUSTOM_WEIGHT_04,
    IP_FILTER_CUSTOM_WEIGHT_10,
    IP_FILTER_CUSTOM_WEIGHT_11,
    IP_FILTER_CUSTOM_WEIGHT_12,
    IP_FILTER_CUSTOM_WEIGHT_13,
    IP_FILTER_CUSTOM_WEIGHT_14,
    IP_FILTER_CUSTOM_WEIGHT_20,
    IP_FILTER_CUSTOM_WEIGHT_21,
    IP_FILTER_CUSTOM_WEIGHT_22,
    IP_FILTER_CUSTOM_WEIGHT_23,
    IP_FILTER_CUSTOM_WEIGHT_24,
    IP_FILTER_CUSTOM_WEIGHT_30,
    IP_FILTER_CUSTOM_WEIGHT_31,
    IP_FILTER_CUSTOM_WEIGHT_32,
    IP_FILTER_CUSTOM_WEIGHT_33,
    IP_FILTER_CUSTOM_WEIGHT_34,
    IP_FILTER_CUSTOM_WEIGHT_40,
    IP_FILTER_CUSTOM_WEIGHT_41,
    IP_FILTER_CUSTOM_WEIGHT_42,
    IP_FILTER_CUSTOM_WEIGHT_43,
    IP_FILTER_CUSTOM_WEIGHT_44,
    IP_FILTER_CUSTOM_INPUT,
    IP_FILTER_CUSTOM_SCALE,
    IP_FILTER_CUSTOM_OFFSET,
    IP_FILTER_USM_MASK,
    IP_FILTER_USM_STRENGTH,
    IP_FILTER_USM_DARK,
    IP_FILTER_USM_THRESHOLD,
    IP_FILTER_USM_LIGHT,
    IP_FILTER_GB_MASK,
    IP_FILTER_GB_STRENGTH,
    IP_FILTER_GB_THRESHOLD,
    SCALE_VALUE
}

/// <summary>
/// The scanner's own capabilities, above TWAIN's custom base 0x8000.
/// </summary>
public enum CAP_AUTOLAMPCONTROL_STR : ushort
{
    ICAP_LAMPUP_CONTROL = 0x8021
}

public enum FILTER
{
    NONE = 0,
    BLUR,
    BLURMORE,
    CUSTOM,
    DETAILENHANCEMENT,
    EDGEENHANCEMENT,
    GUSSIANBLUR,
    LUMINOSITY,
    USM,
    EDGE_STRONG,
    NOISE,
    UNSHARP_MASK,
    UNSHARP_MASK2,
    SOFT_BLUR,
    LAPLACIAN,
    SHARPENING_SMALL,
};

/// <summary>
/// Mask edge is 3 + 2 * value, so SIZE_7x7 = 2 gives 7.
/// </summary>
public enum FILTER_MASKSIZE
{
    SIZE_3x3 = 0,
    SIZE_5x5,
    SIZE_7x7,
    SIZE_9x9,
    SIZE_11x11,
    SIZE_13x13,
};

enum APPIPRESIZEMETHOD
{
    APPIPRESIZE_SPEED = 0,  //!< fastest within reasonable quality
    APPIPRESIZE_BILINEAR = 1,  //!< medium
    APPIPRESIZE_BICUBIC = 2,  //!< best but slowest
};
enum APPIP_RC
{
    /// <summary>
    /// Success is 1, not 0; test against APPIP_RC_SUCCESS rather than for zero.
    /// </summary>
    APPIP_RC_FAIL = 0x0,  //!< return code indicates failure
    APPIP_RC_SUCCESS = 0x1,  //!< suceess to perform the requested action
    APPIP_RC_MEMORY_NOT_ENOUGH = 0x2,  //!< out of memory exception, probably out of heap space
    APPIP_RC_ABORT = 0xFFFF,  //!< operation is cancelled by client
}

enum APPIP_IMAGETYPE
{
    APPIP_IT_Color,           //!< 24-bit RGB image with each color using 8 bits
    APPIP_IT_HiColor,         //!< 48-bit RGB image with each color using 16 bits
    APPIP_IT_Gray,            //!< 8-bit 1 channel (of gray) image
    APPIP_IT_HiGray,          //!< 16-bit 1 channel (of gray) image
    APPIP_IT_CMYK,            //!< 32-bit cyan, magenta, yellow, and black (CMYK) image with each color using 8 bits
    APPIP_IT_LAB,             //!< 8-bit Lab color image with 3 channels of CIE Lab values plus an alpha channel
    APPIP_IT_WebColor,        //!< 216 color image that contains no actual colors but instead uses up to 216 color indeces in a 216 lookup table
    APPIP_IT_IndexColor,      //!< image containing no actual colors but instead uses up to 256 color indeces in 256 lookup table
    APPIP_IT_CustomIndex,     //!< image containing no actual colors but instead using color indeces in a custom color lookup table
    APPIP_IT_LineArt,         //!< 2 color (black and white) binary image and pixel value only can be 0x80 or 0x00
    APPIP_IT_Halftone,        //!< halftone image using line, square, or specialized pattern to represent colors using 8 bits
    APPIP_IT_JPEGColor,       //!< JPEG image using 8 bits per channel
    APPIP_IT_Gray12,          //!< 1 channel (of gray) image using 12 bits (must pack data)
}

/// <summary>
/// Values are implicit from 0 in declaration order; reordering changes what the native side
/// receives.
/// </summary>
enum APPIP_IMAGEFORMAT
{
    //for 1 channel (gray), value is 0x00 black, and 0xFF white
    APPIP_IF_PLANAR,        //!< for parallel format

    //for 3 channels and value contains R(ed)G(reen)B(lue)
    APPIP_IF_RGB,           //!< R G B
    APPIP_IF_0RGB,          //!< 0 R G B
    APPIP_IF_RGB0,          //!< R G B 0

    //for 3 channels and value contains R(ed)G(reen)B(lue)
    APPIP_IF_BGR,           //!< B G R
    APPIP_IF_BGR0,          //!< B G R 0
    APPIP_IF_0BGR,          //!< 0 B G R

    //for 4 channels and value contains C(yan)M(agenta)Y(ellow)K(black)(K=0xmax-K)
    //- all channels value from 0x00(min) to 0xFF(max)
    //- when print, device press more if pixel value of channel is more
    APPIP_IF_CMYK,          //!< C M Y K

    //for 4 channels and using CIE-L*ab color space
    APPIP_IF_LAB,           //!< L(0x00-0xff) a(0x00-0xff) b(0x00-0xff) unused

    //for 4 channels and using CIE-LCH color space
    APPIP_IF_LCH,           //!< L(0x00-0xff) C(0x00-0xff) H(0-359*2)  unused
}
