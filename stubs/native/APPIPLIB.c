/* Replacement for the scanner maker's APPIPLIB.dll: resizing of raw files, and the image
   processing behind every adjustment and filter, for the preview (in place) and for the export
   (a whole raw page, turned by its rotation, handed out block by block). The same settings give
   the same processing in both. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

enum { FILTER_NONE, FILTER_BLUR, FILTER_BLURMORE, FILTER_CUSTOM, FILTER_DETAILENHANCEMENT, FILTER_EDGEENHANCEMENT,
       FILTER_GAUSSIANBLUR, FILTER_LUMINOSITY, FILTER_USM, FILTER_EDGE_STRONG, FILTER_NOISE, FILTER_UNSHARP_MASK,
       FILTER_UNSHARP_MASK2, FILTER_SOFT_BLUR, FILTER_LAPLACIAN, FILTER_SHARPENING_SMALL };
/* APP_IMAGEFORMAT values the program passes */
enum { IF_PLANAR = 0, IF_BGR = 4, IF_BGR0 = 5 };
enum { ERR_NONE, ERR_FILE, ERR_PARAM, ERR_MEMORY, ERR_STATE };

static int error_code;

int APPIPAPI_Init(int product) { error_code = ERR_NONE; return 1; }
int APPIPAPI_GetErrorCode(void) { return error_code; }
int APPIPAPIRESIZE_Init(void) { return 1; }
void APPIPAPIRESIZE_Exit(void) { }

/* ---- image processing on 8-bit pixels: bpp bytes a pixel, of which nc colour channels ---- */
typedef struct { uint8_t *p; int w, h, stride, bpp, nc; } Image;

static uint8_t clamp(double v) { return v < 0 ? 0 : v > 255 ? 255 : (uint8_t)(v + 0.5); }
static uint8_t *px(const Image *im, int x, int y)
{
    x = x < 0 ? 0 : x >= im->w ? im->w - 1 : x;
    y = y < 0 ? 0 : y >= im->h ? im->h - 1 : y;
    return im->p + (size_t)y * im->stride + (size_t)x * im->bpp;
}

static Image copy_of(const Image *im)
{
    Image c = *im;
    c.p = malloc((size_t)im->stride * im->h);
    memcpy(c.p, im->p, (size_t)im->stride * im->h);
    return c;
}

/* Separable convolution of src into dst with a symmetric 1-D kernel of radius r. */
static void separable(const Image *src, Image *dst, const double *k, int r)
{
    double *tmp = malloc(sizeof(double) * src->w * src->h * src->nc);
    for (int y = 0; y < src->h; y++)
        for (int x = 0; x < src->w; x++)
            for (int c = 0; c < src->nc; c++) {
                double s = 0;
                for (int i = -r; i <= r; i++) s += k[i + r] * px(src, x + i, y)[c];
                tmp[((size_t)y * src->w + x) * src->nc + c] = s;
            }
    for (int y = 0; y < src->h; y++)
        for (int x = 0; x < src->w; x++)
            for (int c = 0; c < src->nc; c++) {
                double s = 0;
                for (int i = -r; i <= r; i++) {
                    int yy = y + i < 0 ? 0 : y + i >= src->h ? src->h - 1 : y + i;
                    s += k[i + r] * tmp[((size_t)yy * src->w + x) * src->nc + c];
                }
                px(dst, x, y)[c] = clamp(s);
            }
    free(tmp);
}

static Image box_blur(const Image *im, int r)
{
    Image out = copy_of(im);
    double k[64];
    for (int i = 0; i <= 2 * r; i++) k[i] = 1.0 / (2 * r + 1);
    separable(im, &out, k, r);
    return out;
}

static Image gaussian_blur(const Image *im, int r, double sigma)
{
    Image out = copy_of(im);
    double k[64], sum = 0;
    for (int i = -r; i <= r; i++) sum += k[i + r] = exp(-(double)i * i / (2 * sigma * sigma));
    for (int i = 0; i <= 2 * r; i++) k[i] /= sum;
    separable(im, &out, k, r);
    return out;
}

/* out = src convolved with the size x size kernel, divided by scale, plus offset. */
static void convolve(const Image *src, Image *dst, const int *kernel, int size, double scale, double offset)
{
    int r = size / 2;
    for (int y = 0; y < src->h; y++)
        for (int x = 0; x < src->w; x++)
            for (int c = 0; c < src->nc; c++) {
                double s = 0;
                for (int j = -r; j <= r; j++)
                    for (int i = -r; i <= r; i++) s += kernel[(j + r) * size + i + r] * px(src, x + i, y + j)[c];
                px(dst, x, y)[c] = clamp(s / scale + offset);
            }
}

/* im += (im - blurred) * amount, the change limited by threshold and scaled by dark / light. */
static void sharpen(Image *im, const Image *blurred, double amount, int threshold, double dark, double light)
{
    for (int y = 0; y < im->h; y++)
        for (int x = 0; x < im->w; x++)
            for (int c = 0; c < im->nc; c++) {
                uint8_t *v = px(im, x, y) + c;
                double d = *v - px(blurred, x, y)[c];
                if (fabs(d) < threshold) continue;
                d *= amount;
                *v = clamp(*v + d * (d < 0 ? dark : light));
            }
}

/* im = blurred where it differs from im by no more than threshold (0: everywhere). */
static void take_smooth(Image *im, const Image *blurred, int threshold)
{
    for (int y = 0; y < im->h; y++)
        for (int x = 0; x < im->w; x++)
            for (int c = 0; c < im->nc; c++) {
                uint8_t *v = px(im, x, y) + c, b = px(blurred, x, y)[c];
                if (threshold == 0 || abs(*v - b) <= threshold) *v = b;
            }
}

static void median3(Image *im)
{
    Image src = copy_of(im);
    for (int y = 0; y < im->h; y++)
        for (int x = 0; x < im->w; x++)
            for (int c = 0; c < im->nc; c++) {
                uint8_t v[9];
                int n = 0;
                for (int j = -1; j <= 1; j++) for (int i = -1; i <= 1; i++) v[n++] = px(&src, x + i, y + j)[c];
                for (int a = 1; a < 9; a++) for (int b = a; b > 0 && v[b - 1] > v[b]; b--) { uint8_t t = v[b]; v[b] = v[b - 1]; v[b - 1] = t; }
                px(im, x, y)[c] = v[4];
            }
    free(src.p);
}

static void apply_lut(Image *im, const uint8_t *lut)
{
    for (int y = 0; y < im->h; y++)
        for (int x = 0; x < im->w; x++)
            for (int c = 0; c < im->nc; c++) px(im, x, y)[c] = lut[px(im, x, y)[c]];
}

static void kernel_filter(Image *im, const int *kernel, int size, double scale, double offset, double blend)
{
    Image src = copy_of(im), out = copy_of(im);
    convolve(&src, &out, kernel, size, scale, offset);
    for (int y = 0; y < im->h; y++)
        for (int x = 0; x < im->w; x++)
            for (int c = 0; c < im->nc; c++) {
                uint8_t o = px(&src, x, y)[c];
                px(im, x, y)[c] = clamp(o + (px(&out, x, y)[c] - o) * blend);
            }
    free(src.p); free(out.p);
}

static void unsharp(Image *im, int radius, double strength, int threshold, double dark, double light)
{
    Image blurred = gaussian_blur(im, radius, radius / 2.0 + 0.5);
    sharpen(im, &blurred, strength, threshold, dark, light);
    free(blurred.p);
}

static void process(Image *im, const IPSettings *s)
{
    uint8_t lut[256];
    double contrast = s->nContrast >= 0 ? 100.0 / (100.5 - s->nContrast) : (100.0 + s->nContrast) / 100.0;
    for (int v = 0; v < 256; v++) lut[v] = clamp((v + 1.28 * s->nBrightness - 128) * contrast + 128);
    if (s->nBrightness || s->nContrast) apply_lut(im, lut);

    if (s->stTextureSmoothing.cEnable && s->stTextureSmoothing.nStrength > 0) {
        Image blurred = box_blur(im, s->stTextureSmoothing.nStrength > 10 ? 10 : s->stTextureSmoothing.nStrength);
        take_smooth(im, &blurred, s->stTextureSmoothing.cPreserveDetail ? 24 : 0);
        free(blurred.p);
    }

    const IPSettings_Filter *f = &s->stFilter;
    static const int edge[9] = { 0, -1, 0, -1, 5, -1, 0, -1, 0 };
    static const int strong[9] = { -1, -1, -1, -1, 9, -1, -1, -1, -1 };
    static const int laplacian[9] = { -1, -1, -1, -1, 8, -1, -1, -1, -1 };
    Image blurred;
    switch (f->nFilterID) {
    case FILTER_BLUR:
    case FILTER_BLURMORE:
        blurred = box_blur(im, f->nFilterID == FILTER_BLUR ? 1 : 2);
        take_smooth(im, &blurred, 0);
        free(blurred.p);
        break;
    case FILTER_SOFT_BLUR:
        blurred = gaussian_blur(im, 1, 0.8);
        take_smooth(im, &blurred, 0);
        free(blurred.p);
        break;
    case FILTER_GAUSSIANBLUR: {
        int r = (f->stGaussianBlur.nMask > 2 ? 2 : f->stGaussianBlur.nMask) + 1;
        blurred = gaussian_blur(im, r, (f->stGaussianBlur.nStrength ? f->stGaussianBlur.nStrength : 1) * 0.5);
        take_smooth(im, &blurred, f->stGaussianBlur.nThreshold);
        free(blurred.p);
        break;
    }
    case FILTER_CUSTOM: {
        int kernel[25];
        for (int i = 0; i < 25; i++) kernel[i] = f->stCustom.nWeight[i];
        kernel_filter(im, kernel, 5, f->stCustom.nScale ? f->stCustom.nScale : 1, f->stCustom.nOffset, f->stCustom.nInput / 100.0);
        break;
    }
    case FILTER_DETAILENHANCEMENT:
        blurred = box_blur(im, 1);
        sharpen(im, &blurred, (f->nIntensity ? f->nIntensity : 1) * 0.5, 0, 1, 1);
        free(blurred.p);
        break;
    case FILTER_SHARPENING_SMALL:
        blurred = box_blur(im, 1);
        sharpen(im, &blurred, 0.5, 0, 1, 1);
        free(blurred.p);
        break;
    case FILTER_EDGEENHANCEMENT: kernel_filter(im, edge, 3, 1, 0, 1); break;
    case FILTER_EDGE_STRONG: kernel_filter(im, strong, 3, 1, 0, (f->nIntensity ? f->nIntensity : 1) / 3.0); break;
    case FILTER_LAPLACIAN: kernel_filter(im, laplacian, 3, 1, 128, 1); break;
    case FILTER_LUMINOSITY: {
        double gamma = 1.0 / (1.0 + 0.2 * (f->nIntensity ? f->nIntensity : 1));
        for (int v = 0; v < 256; v++) lut[v] = clamp(255.0 * pow(v / 255.0, gamma));
        apply_lut(im, lut);
        break;
    }
    case FILTER_USM:
        unsharp(im, (f->stUSM.nMask > 5 ? 5 : f->stUSM.nMask) + 1, f->stUSM.nStrength / 100.0, f->stUSM.nThreshold, f->stUSM.nDark / 100.0, f->stUSM.nLight / 100.0);
        break;
    case FILTER_UNSHARP_MASK: unsharp(im, 1, 1.0, 0, 1, 1); break;
    case FILTER_UNSHARP_MASK2: unsharp(im, 2, 2.0, 0, 1, 1); break;
    case FILTER_NOISE: median3(im); break;
    default: break;
    }
}

int APPIPAPI_PREVIEW(uint8_t *data, uint32_t width, uint32_t height, uint32_t rowbytes, uint32_t pixelformat,
                     uint16_t format, uint16_t type, uint32_t resolution, IPSettings settings)
{
    Image im = { data, (int)width, (int)height, (int)rowbytes, 0, 0 };
    switch (format) {
    case IF_BGR: im.bpp = 3; im.nc = 3; break;
    case IF_BGR0: im.bpp = 4; im.nc = 3; break;
    case IF_PLANAR: im.bpp = 1; im.nc = 1; break;
    default: error_code = ERR_PARAM; return 0;
    }
    if (!data || !width || !height) { error_code = ERR_PARAM; return 0; }
    process(&im, &settings);
    error_code = ERR_NONE;
    return 1;
}

/* ---- resizing a raw file for the thumbnails and the preview ---- */
typedef struct {
    SD_MiiRawImgHeader header;
    uint8_t *pixels;
    uint32_t width, height, row;
} ResizeState;

static char *pending_path;
static uint32_t pending_width, pending_height;

uint32_t APPIPAPIRESIZE_MIINegotiate(uint16_t method, const uint16_t *raw_path, uint32_t width, uint32_t height)
{
    SD_MiiRawImgHeader header;
    free(pending_path);
    pending_path = stub_utf8(raw_path);
    if (!width || !height || !stub_read_raw(pending_path, &header, NULL)) { error_code = ERR_FILE; return 0; }
    pending_width = width;
    pending_height = height;
    return sizeof(ResizeState);
}

short APPIPAPIRESIZE_MIIStart(ResizeState *state)
{
    memset(state, 0, sizeof *state);
    if (!pending_path || !stub_read_raw(pending_path, &state->header, &state->pixels)) { error_code = ERR_FILE; return 0; }
    state->width = pending_width;
    state->height = pending_height;
    return 1;
}

/* Writes the next rows of the raw image scaled to width x height (packed, R,G,B or gray), each
   pixel the mean of the source area it covers; returns how many rows, negative on error. */
short APPIPAPIRESIZE_MIIRun(ResizeState *state, uint8_t *dst)
{
    if (!state->pixels) { error_code = ERR_STATE; return -1; }
    const SD_MiiRawImgHeader *h = &state->header;
    int nc = h->wDepth / 8;
    uint32_t rows = 0;
    for (; rows < 64 && state->row < state->height; rows++, state->row++) {
        uint32_t y0 = (uint64_t)state->row * h->dwHeight / state->height, y1 = (uint64_t)(state->row + 1) * h->dwHeight / state->height;
        if (y1 <= y0) y1 = y0 + 1;
        for (uint32_t x = 0; x < state->width; x++) {
            uint32_t x0 = (uint64_t)x * h->dwWidth / state->width, x1 = (uint64_t)(x + 1) * h->dwWidth / state->width;
            if (x1 <= x0) x1 = x0 + 1;
            for (int c = 0; c < nc; c++) {
                uint64_t sum = 0;
                for (uint32_t yy = y0; yy < y1 && yy < h->dwHeight; yy++)
                    for (uint32_t xx = x0; xx < x1 && xx < h->dwWidth; xx++) sum += state->pixels[(size_t)yy * h->dwRowBytes + xx * nc + c];
                dst[((size_t)rows * state->width + x) * nc + c] = (uint8_t)((sum + (y1 - y0) * (x1 - x0) / 2) / ((y1 - y0) * (x1 - x0)));
            }
        }
    }
    return (short)rows;
}

short APPIPAPIRESIZE_MIIFinish(ResizeState *state)
{
    free(state->pixels);
    state->pixels = NULL;
    return 1;
}

/* ---- the export: a whole processed page, handed out block by block ---- */
static uint8_t *export_pixels;
static ACQ_IMAGEINFO export_info;
static uint32_t export_row;
static ProgressCallback export_progress;

void APPIPAPI_AbortXfer(void)
{
    free(export_pixels);
    export_pixels = NULL;
    export_row = 0;
}

void APPIPAPI_Exit(void) { APPIPAPI_AbortXfer(); }
void APPIPAPI_SetProgressCallBack(ProgressCallback callback) { export_progress = callback; }

int APPIPAPI_EXPORT(const uint16_t *raw_path, IPSettings settings)
{
    SD_MiiRawImgHeader h;
    uint8_t *raw = NULL;
    char *path = stub_utf8(raw_path);
    int ok = stub_read_raw(path, &h, &raw);
    free(path);
    APPIPAPI_AbortXfer();
    if (!ok) { error_code = ERR_FILE; return 0; }
    int nc = h.wDepth / 8, w = h.dwWidth, ht = h.dwHeight;
    /* processed as B,G,R like the preview */
    Image im = { malloc((size_t)w * ht * nc), w, ht, w * nc, nc, nc };
    for (int y = 0; y < ht; y++)
        for (int x = 0; x < w; x++)
            for (int c = 0; c < nc; c++) im.p[((size_t)y * w + x) * nc + c] = raw[(size_t)y * h.dwRowBytes + x * nc + (nc == 3 ? 2 - c : c)];
    free(raw);
    if (export_progress) export_progress(10);
    process(&im, &settings);
    /* quarter turns clockwise, back to R,G,B */
    int turns = settings.nRotation % 4, ow = turns % 2 ? ht : w, oh = turns % 2 ? w : ht;
    export_pixels = malloc((size_t)ow * oh * nc);
    for (int y = 0; y < oh; y++)
        for (int x = 0; x < ow; x++) {
            int sx = turns == 0 ? x : turns == 1 ? y : turns == 2 ? w - 1 - x : w - 1 - y;
            int sy = turns == 0 ? y : turns == 1 ? ht - 1 - x : turns == 2 ? ht - 1 - y : x;
            for (int c = 0; c < nc; c++) export_pixels[((size_t)y * ow + x) * nc + c] = im.p[((size_t)sy * w + sx) * nc + (nc == 3 ? 2 - c : c)];
        }
    free(im.p);
    export_info.dwWidth = ow;
    export_info.dwHeight = oh;
    export_info.wDepth = nc * 8;
    export_info.wPixelType = nc == 3 ? PIXELTYPE_RGB : PIXELTYPE_GRAY;
    export_info.dwRowBytes = ow * nc;
    export_info.dwXResolution = turns % 2 ? h.YResolution : h.XResolution;
    export_info.dwYResolution = turns % 2 ? h.XResolution : h.YResolution;
    if (export_progress) export_progress(50);
    error_code = ERR_NONE;
    return 1;
}

int APPIPAPI_GetXferImgInfo(ACQ_IMAGEINFO *info)
{
    if (!export_pixels) { error_code = ERR_STATE; return 0; }
    *info = export_info;
    return 1;
}

int APPIPAPI_GetXferMemInfo(ACQ_SETUPMEMXFER *info)
{
    if (!export_pixels) { error_code = ERR_STATE; return 0; }
    info->dwMinBufSize = export_info.dwRowBytes;
    info->dwMaxBufSize = export_info.dwRowBytes * export_info.dwHeight;
    info->dwPreferred = export_info.dwRowBytes * (export_info.dwHeight < 64 ? export_info.dwHeight : 64);
    return 1;
}

int APPIPAPI_Xfer(ACQ_IMAGEMEMXFER *block, ProgressCallback progress)
{
    uint32_t row = export_info.dwRowBytes;
    if (!export_pixels || !block->pBuffer || block->dwBufferSize < row) { error_code = ERR_STATE; return 0; }
    uint32_t rows = block->dwBufferSize / row;
    if (rows > export_info.dwHeight - export_row) rows = export_info.dwHeight - export_row;
    memcpy(block->pBuffer, export_pixels + (size_t)export_row * row, (size_t)rows * row);
    block->dwRows = rows;
    block->dwYOffset = export_row;
    block->dwBytesPerRow = row;
    block->dwBytesWritten = rows * row;
    export_row += rows;
    if (progress) progress(export_row * 100 / export_info.dwHeight);
    return export_row >= export_info.dwHeight ? XFER_DONE : 1;
}
