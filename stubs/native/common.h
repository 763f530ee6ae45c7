/* Shared by the native stand-ins of stubs/native: the structs the program hands them (the same
   layouts as its C# declarations, Pack = 1) and small helpers. */
#ifndef STUBS_COMMON_H
#define STUBS_COMMON_H
#include <stdint.h>
#include <stddef.h>

#pragma pack(push, 1)
typedef struct {
    uint32_t dwHeaderSize;
    uint8_t cVerMajor, cVerMinor;
    char szCompany[64];
    uint16_t wDepth, wFormat;
    uint32_t dwRowBytes, dwWidth, dwHeight, XResolution, YResolution;
    uint16_t wCheckHeight;
    char szICCProfileFilename[256];
    uint8_t cReserved[256];
} SD_MiiRawImgHeader;

typedef struct { uint32_t dwWidth, dwHeight; uint16_t wDepth, wPixelType; uint32_t dwRowBytes, dwXResolution, dwYResolution; } ACQ_IMAGEINFO;
typedef struct { uint32_t dwMinBufSize, dwMaxBufSize, dwPreferred; } ACQ_SETUPMEMXFER;
typedef struct { uint32_t dwRows, dwYOffset, dwBytesPerRow, dwBytesWritten, dwBufferSize; uint8_t *pBuffer; } ACQ_IMAGEMEMXFER;

typedef struct { uint8_t cEnable; uint16_t nStrength; uint8_t cPreserveDetail; } IPSettings_TextureSmoothing;
typedef struct {
    uint16_t nInput; uint32_t nScale; int16_t nOffset;
    int16_t nWeight[25];
} IPSettings_Filter_Custom;
typedef struct { uint16_t nMask, nStrength, nThreshold; } IPSettings_Filter_GaussianBlur;
typedef struct { uint16_t nMask, nStrength, nThreshold, nDark, nLight; } IPSettings_Filter_USM;
typedef struct {
    uint16_t nFilterID, nIntensity;
    IPSettings_Filter_Custom stCustom;
    IPSettings_Filter_GaussianBlur stGaussianBlur;
    IPSettings_Filter_USM stUSM;
} IPSettings_Filter;
typedef struct {
    int32_t nBrightness, nContrast;
    IPSettings_TextureSmoothing stTextureSmoothing;
    IPSettings_Filter stFilter;
    uint16_t nRotation;
} IPSettings;
#pragma pack(pop)

typedef void (*ProgressCallback)(int value);
typedef int (*ImageXferCallback)(ACQ_IMAGEMEMXFER *xfer);

/* APPIPAPI_Xfer: 1 a block of rows is out and more follow, XFER_DONE the last block is out, 0 failure. */
#define XFER_DONE 6
/* ACQ_IMAGEINFO.wPixelType, as TWAIN counts them */
#define PIXELTYPE_GRAY 1
#define PIXELTYPE_RGB 2

/* A path from the program: backslashes become slashes. The result is malloc'ed. */
char *stub_path(const char *path);
/* A UTF-16 string from the program as a malloc'ed UTF-8 string (NULL for NULL). */
char *stub_utf8(const uint16_t *text);
/* The value of key in section of an INI file, sections and keys without regard to case: a
   malloc'ed string, or NULL when the file, section or key is missing. */
char *stub_ini_get(const char *path, const char *section, const char *key);
/* Reads a raw file's header and pixels (rows unpadded); 0 for a missing, short or unsupported file. */
int stub_read_raw(const char *path, SD_MiiRawImgHeader *header, uint8_t **pixels);
#endif
