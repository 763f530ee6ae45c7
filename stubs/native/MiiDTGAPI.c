/* Replacement for the scanner maker's MiiDTGAPI.dll: reads the scanner's raw files and saves
   images as BMP, JPEG (libjpeg) or TIFF (libtiff). The encoder settings come from
   Plug-Ins/Fio/Ulead32.INI beside the program, as the export settings write them. */
#define _GNU_SOURCE
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dlfcn.h>
#include <libgen.h>
#include <jpeglib.h>
#include <tiffio.h>

#define FORMAT_TIFF 0
#define FORMAT_BMP 2
#define FORMAT_JPEG 102

static char icc_profile[4096];
static int use_default_profile = 1;
static ImageXferCallback xfer_callback;
static ProgressCallback progress_callback;
static ACQ_IMAGEINFO xfer_image_info;
static ACQ_SETUPMEMXFER xfer_mem_info;

int MIIDTGAPI_GatMiiRAWInfo(const char *path, SD_MiiRawImgHeader *header)
{
    return stub_read_raw(path, header, NULL);
}

int MIIDTGAPI_SetICCProfileFilename(int use_default, const char *path)
{
    use_default_profile = use_default;
    snprintf(icc_profile, sizeof icc_profile, "%s", path ? path : "");
    return 1;
}

void MIIDTGAPI_ImageXferCallBack(ImageXferCallback callback) { xfer_callback = callback; }
void MIIDTGAPI_SetXferImgInfo(ACQ_IMAGEINFO info) { xfer_image_info = info; }
void MIIDTGAPI_SetXferMemInfo(ACQ_SETUPMEMXFER info) { xfer_mem_info = info; }
void MIIDTGAPI_SetProgressCallBack(ProgressCallback callback) { progress_callback = callback; }

static void progress(int value)
{
    if (progress_callback) progress_callback(value);
}

/* An integer setting of Plug-Ins/Fio/Ulead32.INI beside the program. */
static int encoder_setting(const char *section, const char *key, int def)
{
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)encoder_setting, &info)) return def;
    char *lib = strdup(info.dli_fname);
    snprintf(path, sizeof path, "%s/Plug-Ins/Fio/Ulead32.INI", dirname(lib));
    free(lib);
    char *value = stub_ini_get(path, section, key);
    int result = value ? atoi(value) : def;
    free(value);
    return result;
}

static void put16(FILE *f, uint16_t v) { fputc(v & 0xFF, f); fputc(v >> 8, f); }
static void put32(FILE *f, uint32_t v) { put16(f, v & 0xFFFF); put16(f, v >> 16); }

static int save_bmp(const char *path, const uint8_t *pixels, int width, int height, int channels, int dpi)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    int row = (width * channels + 3) & ~3, palette = channels == 1 ? 1024 : 0;
    uint32_t offset = 54 + palette, ppm = (uint32_t)(dpi * 39.3701 + 0.5);
    fputc('B', f); fputc('M', f);
    put32(f, offset + row * height); put32(f, 0); put32(f, offset);
    put32(f, 40); put32(f, width); put32(f, height); put16(f, 1); put16(f, channels * 8);
    put32(f, 0); put32(f, row * height); put32(f, ppm); put32(f, ppm); put32(f, channels == 1 ? 256 : 0); put32(f, 0);
    for (int i = 0; palette && i < 256; i++) { fputc(i, f); fputc(i, f); fputc(i, f); fputc(0, f); }
    uint8_t *line = calloc(row, 1);
    for (int y = height - 1; y >= 0; y--) {
        const uint8_t *src = pixels + (size_t)y * width * channels;
        for (int x = 0; x < width * channels; x += channels) {
            if (channels == 3) { line[x] = src[x + 2]; line[x + 1] = src[x + 1]; line[x + 2] = src[x]; }
            else line[x] = src[x];
        }
        fwrite(line, 1, row, f);
        progress(50 + 50 * (height - y) / height);
    }
    free(line);
    return fclose(f) == 0;
}

static int save_jpeg(const char *path, const uint8_t *pixels, int width, int height, int channels, int dpi)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    struct jpeg_compress_struct cinfo;
    struct jpeg_error_mgr jerr;
    cinfo.err = jpeg_std_error(&jerr);
    jpeg_create_compress(&cinfo);
    jpeg_stdio_dest(&cinfo, f);
    cinfo.image_width = width;
    cinfo.image_height = height;
    cinfo.input_components = channels;
    cinfo.in_color_space = channels == 3 ? JCS_RGB : JCS_GRAYSCALE;
    jpeg_set_defaults(&cinfo);
    jpeg_set_quality(&cinfo, encoder_setting("IJPG", "Quality", 75), TRUE);
    cinfo.density_unit = 1;
    cinfo.X_density = cinfo.Y_density = dpi;
    jpeg_start_compress(&cinfo, TRUE);
    while (cinfo.next_scanline < cinfo.image_height) {
        JSAMPROW row = (JSAMPROW)(pixels + (size_t)cinfo.next_scanline * width * channels);
        jpeg_write_scanlines(&cinfo, &row, 1);
        progress(50 + 50 * cinfo.next_scanline / height);
    }
    jpeg_finish_compress(&cinfo);
    jpeg_destroy_compress(&cinfo);
    return fclose(f) == 0;
}

static int save_tiff(const char *path, const uint8_t *pixels, int width, int height, int channels, int dpi)
{
    TIFF *tif = TIFFOpen(path, "w");
    if (!tif) return 0;
    int jpeg = encoder_setting("UF_TIF", "Compress", 0) == 5;
    TIFFSetField(tif, TIFFTAG_IMAGEWIDTH, width);
    TIFFSetField(tif, TIFFTAG_IMAGELENGTH, height);
    TIFFSetField(tif, TIFFTAG_SAMPLESPERPIXEL, channels);
    TIFFSetField(tif, TIFFTAG_BITSPERSAMPLE, 8);
    TIFFSetField(tif, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
    TIFFSetField(tif, TIFFTAG_PHOTOMETRIC, channels == 3 ? PHOTOMETRIC_RGB : PHOTOMETRIC_MINISBLACK);
    TIFFSetField(tif, TIFFTAG_COMPRESSION, jpeg ? COMPRESSION_JPEG : COMPRESSION_NONE);
    if (jpeg) TIFFSetField(tif, TIFFTAG_JPEGQUALITY, encoder_setting("UF_TIF", "Jpeg quality", 75));
    TIFFSetField(tif, TIFFTAG_ROWSPERSTRIP, jpeg ? 16 : 8);
    TIFFSetField(tif, TIFFTAG_XRESOLUTION, (float)dpi);
    TIFFSetField(tif, TIFFTAG_YRESOLUTION, (float)dpi);
    TIFFSetField(tif, TIFFTAG_RESOLUTIONUNIT, RESUNIT_INCH);
    int ok = 1;
    for (int y = 0; ok && y < height; y++) {
        ok = TIFFWriteScanline(tif, (void *)(pixels + (size_t)y * width * channels), y, 0) >= 0;
        progress(50 + 50 * (y + 1) / height);
    }
    TIFFClose(tif);
    return ok;
}

/* The processed image, block by block, from the registered transfer callback. */
static uint8_t *pixels_from_callback(void)
{
    ACQ_IMAGEINFO info = xfer_image_info;
    size_t row = info.dwRowBytes, size = row * info.dwHeight;
    uint32_t buffer_size = xfer_mem_info.dwPreferred ? xfer_mem_info.dwPreferred : xfer_mem_info.dwMaxBufSize;
    if (!xfer_callback || !row || !info.dwHeight || buffer_size < row) return NULL;
    uint8_t *pixels = malloc(size), *buffer = malloc(buffer_size);
    uint32_t done = 0;
    int rc = 1;
    while (rc == 1 && done < info.dwHeight) {
        ACQ_IMAGEMEMXFER block = { 0, 0, 0, 0, buffer_size, buffer };
        rc = xfer_callback(&block);
        if (rc == 0 || block.dwYOffset + block.dwRows > info.dwHeight || block.dwBytesPerRow != row) { rc = 0; break; }
        memcpy(pixels + block.dwYOffset * row, buffer, (size_t)block.dwRows * row);
        done = block.dwYOffset + block.dwRows;
        progress(50 * done / info.dwHeight);
    }
    free(buffer);
    if (rc == 0 || done < info.dwHeight) { free(pixels); return NULL; }
    return pixels;
}

int MIIDTGAPI_SaveImage(const char *src, const char *dst, uint16_t format, int useImageXferCallBack)
{
    uint8_t *pixels = NULL;
    int width, height, channels, dpi;
    progress(0);
    if (useImageXferCallBack) {
        pixels = pixels_from_callback();
        width = xfer_image_info.dwWidth;
        height = xfer_image_info.dwHeight;
        channels = xfer_image_info.wDepth / 8;
        dpi = xfer_image_info.dwXResolution;
    } else {
        SD_MiiRawImgHeader header;
        uint8_t *raw = NULL;
        if (stub_read_raw(src, &header, &raw)) {
            width = header.dwWidth;
            height = header.dwHeight;
            channels = header.wDepth / 8;
            dpi = header.XResolution;
            pixels = malloc((size_t)width * height * channels);
            for (int y = 0; y < height; y++)
                memcpy(pixels + (size_t)y * width * channels, raw + (size_t)y * header.dwRowBytes, (size_t)width * channels);
            free(raw);
        }
    }
    if (!pixels) return 0;
    char *path = stub_path(dst);
    int ok = format == FORMAT_BMP ? save_bmp(path, pixels, width, height, channels, dpi)
        : format == FORMAT_JPEG ? save_jpeg(path, pixels, width, height, channels, dpi)
        : save_tiff(path, pixels, width, height, channels, dpi);
    free(path);
    free(pixels);
    progress(100);
    return ok ? 1 : 0;
}
