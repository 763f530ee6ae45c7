/* Stand-in for the parts of Windows' kernel32 that the program calls, built as libkernel32.so:
   INI files read and written as Windows does (sections and keys without regard to case, the
   default when the file, section or key is missing; backslash paths taken as paths), the thread
   id and the tick count. */
#define _GNU_SOURCE
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <time.h>
#include <unistd.h>
#include <sys/syscall.h>

int GetPrivateProfileIntA(const char *section, const char *key, int def, const char *path)
{
    char *value = stub_ini_get(path, section, key);
    if (!value) return def;
    int result = (int)strtol(value, NULL, 10);
    free(value);
    return result;
}

int GetPrivateProfileIntW(const uint16_t *section, const uint16_t *key, int def, const uint16_t *path)
{
    char *s = stub_utf8(section), *k = stub_utf8(key), *p = stub_utf8(path);
    int result = GetPrivateProfileIntA(s, k, def, p);
    free(s); free(k); free(p);
    return result;
}

static int is_section(const char *line, const char *section)
{
    while (isspace((unsigned char)*line)) line++;
    if (*line != '[') return 0;
    size_t n = strlen(section);
    return strncasecmp(line + 1, section, n) == 0 && line[1 + n] == ']';
}

static int is_key(const char *line, const char *key)
{
    while (isspace((unsigned char)*line)) line++;
    size_t n = strlen(key);
    if (strncasecmp(line, key, n) != 0) return 0;
    line += n;
    while (*line == ' ' || *line == '\t') line++;
    return *line == '=';
}

/* Sets key=value in section (a NULL value removes the key); the file is made when missing. */
int64_t WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *path)
{
    if (!section || !key) return 0;
    char *fixed = stub_path(path);
    FILE *f = fopen(fixed, "r");
    char *old = NULL;
    size_t len = 0;
    if (f) {
        fseek(f, 0, SEEK_END); len = ftell(f); fseek(f, 0, SEEK_SET);
        old = malloc(len + 1);
        len = fread(old, 1, len, f);
        old[len] = 0;
        fclose(f);
    }
    f = fopen(fixed, "w");
    free(fixed);
    if (!f) { free(old); return 0; }
    int in_section = 0, written = value == NULL;
    char *line = old;
    while (line && *line) {
        char *next = strchr(line, '\n');
        size_t n = next ? (size_t)(next - line + 1) : strlen(line);
        char saved = line[n]; line[n] = 0;
        const char *t = line;
        while (*t == ' ' || *t == '\t') t++;
        if (*t == '[') {
            if (in_section && !written) { fprintf(f, "%s=%s\n", key, value); written = 1; }
            in_section = is_section(line, section);
            fputs(line, f);
            if (!next) fputc('\n', f);
        } else if (in_section && is_key(line, key)) {
            if (!written) { fprintf(f, "%s=%s\n", key, value); written = 1; }
        } else {
            fputs(line, f);
            if (!next) fputc('\n', f);
        }
        line[n] = saved;
        line = next ? next + 1 : NULL;
    }
    if (!written) {
        if (!in_section) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, value);
    }
    free(old);
    return fclose(f) == 0;
}

int GetCurrentThreadId(void)
{
    return (int)syscall(SYS_gettid);
}

uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
}
