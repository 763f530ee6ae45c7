/* Helpers shared by the native stand-ins of stubs/native (see common.h). */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

char *stub_path(const char *path)
{
    char *fixed = strdup(path ? path : "");
    for (char *p = fixed; *p; p++) if (*p == '\\') *p = '/';
    return fixed;
}

char *stub_utf8(const uint16_t *text)
{
    if (!text) return NULL;
    size_t n = 0;
    while (text[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xF0 | (c >> 18); *o++ = 0x80 | ((c >> 12) & 0x3F); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return out;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

char *stub_ini_get(const char *path, const char *section, const char *key)
{
    char *fixed = stub_path(path);
    FILE *f = fopen(fixed, "r");
    free(fixed);
    if (!f) return NULL;
    char line[4096], *value = NULL;
    int in_section = 0;
    while (!value && fgets(line, sizeof line, f)) {
        char *l = trim(line);
        if (*l == '[') {
            char *end = strchr(l, ']');
            if (end) { *end = 0; in_section = strcasecmp(trim(l + 1), section) == 0; }
        } else if (in_section && *l != ';') {
            char *eq = strchr(l, '=');
            if (eq) { *eq = 0; if (strcasecmp(trim(l), key) == 0) value = strdup(trim(eq + 1)); }
        }
    }
    fclose(f);
    return value;
}

int stub_read_raw(const char *path, SD_MiiRawImgHeader *header, uint8_t **pixels)
{
    char *fixed = stub_path(path);
    FILE *f = fopen(fixed, "rb");
    free(fixed);
    if (!f) return 0;
    int ok = fread(header, sizeof *header, 1, f) == 1
        && ((header->wFormat == 1 && header->wDepth == 24) || (header->wFormat == 0 && header->wDepth == 8))
        && header->dwWidth > 0 && header->dwHeight > 0 && header->dwRowBytes >= header->dwWidth * (header->wDepth / 8);
    if (ok && pixels) {
        size_t size = (size_t)header->dwRowBytes * header->dwHeight;
        *pixels = malloc(size);
        ok = *pixels && fseek(f, header->dwHeaderSize, SEEK_SET) == 0 && fread(*pixels, 1, size, f) == size;
        if (!ok) { free(*pixels); *pixels = NULL; }
    }
    fclose(f);
    return ok;
}
