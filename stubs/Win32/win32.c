/*
 * Stand-in for the Windows system libraries (kernel32, ntdll, gdi32, user32, dwmapi, advapi32) that the
 * program's own DllImport declarations call and that Mono on Linux lacks. Each assembly's .config
 * maps those library names here with a <dllmap>. Computations are done for real (INI files,
 * bitmap copies into a palette DIB); everything else answers as a plain Windows 10 desktop at
 * 96 DPI. Only the entries that a job reaches are here.
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* ---- kernel32: private-profile (INI) files ---- */

/* Windows paths use backslashes; the program builds its INI paths that way. */
static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_all(const char *path)
{
    char *local = unix_path(path), *text = NULL;
    FILE *f = fopen(local, "rb");
    long n;
    free(local);
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(n + 1);
    n = (long)fread(text, 1, n, f);
    text[n] = 0;
    fclose(f);
    return text;
}

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

static int same(const char *a, size_t n, const char *b)
{
    return strlen(b) == n && strncasecmp(a, b, n) == 0;
}

/* Finds key in section: sets the value span and the span of its line. Else section_end is set
 * after the last line of the section, or NULL when there is no such section. */
static int find_key(const char *text, const char *section, const char *key,
                    const char **value, const char **value_end,
                    const char **section_end, const char **line, const char **line_end)
{
    const char *p = text;
    int in_section = 0;
    *section_end = NULL;
    while (*p) {
        const char *eol = strchr(p, '\n'), *s = p, *e, *next;
        if (!eol)
            eol = p + strlen(p);
        next = *eol ? eol + 1 : eol;
        e = eol;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *close = memchr(s, ']', e - s);
            in_section = close && same(s + 1, close - s - 1, section);
        } else if (in_section && s < e && *s != ';') {
            const char *eq = memchr(s, '=', e - s);
            if (eq) {
                const char *ks = s, *ke = eq, *vs = eq + 1, *ve = e;
                trim(&ks, &ke);
                trim(&vs, &ve);
                if (same(ks, ke - ks, key)) {
                    *value = vs;
                    *value_end = ve;
                    *line = p;
                    *line_end = next;
                    return 1;
                }
            }
        }
        if (in_section && s < e)
            *section_end = next;
        p = next;
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    char *text = read_all(file);
    const char *value = def ? def : "", *value_end = value + strlen(value), *send, *line, *lend;
    int n;
    if (size <= 0)
        return 0;
    if (text && section && key)
        find_key(text, section, key, &value, &value_end, &send, &line, &lend);
    n = (int)(value_end - value);
    if (n > size - 1)
        n = size - 1;
    memcpy(buffer, value, n);
    buffer[n] = 0;
    free(text);
    return n;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                  const char *file)
{
    char *text = read_all(file), *local;
    const char *v, *ve, *send, *line, *lend;
    FILE *f;
    if (!section)
        return 0;
    if (!text)
        text = strdup("");
    local = unix_path(file);
    f = fopen(local, "wb");
    free(local);
    if (!f) {
        free(text);
        return 0;
    }
    if (key && find_key(text, section, key, &v, &ve, &send, &line, &lend)) {
        fwrite(text, 1, line - text, f);
        if (value)
            fprintf(f, "%s=%s\r\n", key, value);
        fputs(lend, f);
    } else if (key && value && send) {
        fwrite(text, 1, send - text, f);
        if (send > text && send[-1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, value);
        fputs(send, f);
    } else {
        fputs(text, f);
        if (key && value) {
            if (*text && text[strlen(text) - 1] != '\n')
                fputs("\r\n", f);
            fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
        }
    }
    fclose(f);
    free(text);
    return 1;
}

/* ---- ntdll / dwmapi: a Windows 10 desktop ---- */

typedef struct {
    uint32_t size, major, minor, build, platform;
} OsVersionInfo;

int RtlGetVersion(OsVersionInfo *info)
{
    info->major = 10;
    info->minor = 0;
    info->build = 19045;
    info->platform = 2;
    return 0;
}

int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 1;
    return 0;
}

/* ---- advapi32: the machine's own account ---- */

/* The three numbers of the machine's SID S-1-5-21-a-b-c, read from the machine's identity (its
 * machine-id, else its host name), so that every call gives the same SID. */
static void machine_numbers(uint32_t n[3])
{
    char id[64] = "", part[9];
    uint32_t h = 2166136261u;
    const char *c;
    int i;
    FILE *f = fopen("/etc/machine-id", "r");
    if (!f)
        f = fopen("/var/lib/dbus/machine-id", "r");
    if (f) {
        if (!fgets(id, sizeof id, f))
            id[0] = 0;
        fclose(f);
    }
    if (strlen(id) >= 24) {
        for (i = 0; i < 3; i++) {
            memcpy(part, id + 8 * i, 8);
            part[8] = 0;
            n[i] = (uint32_t)strtoul(part, NULL, 16);
        }
        return;
    }
    if (gethostname(id, sizeof id) != 0)
        id[0] = 0;
    for (i = 0; i < 3; i++) {
        for (c = id; *c; c++)
            h = (h ^ (unsigned char)*c) * 16777619u;
        n[i] = h;
    }
}

/* Knows one account, the machine's own (named like the machine): its SID and its domain, the
 * machine. Mono keeps errno as the last error of a SetLastError call. */
int LookupAccountName(const char *system, const char *account, uint8_t *sid, uint32_t *sid_size,
                      char *domain, uint32_t *domain_size, int *use)
{
    static const uint8_t head[12] = { 1, 4, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0 };
    char host[256] = "";
    uint32_t n[3];
    size_t length;
    int i;
    gethostname(host, sizeof host - 1);
    if (!account || strcasecmp(account, host) != 0) {
        errno = 1332; /* ERROR_NONE_MAPPED */
        return 0;
    }
    length = strlen(host);
    if (!sid || !domain || *sid_size < 24 || *domain_size < length + 1) {
        *sid_size = 24;
        *domain_size = (uint32_t)length + 1;
        errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
        return 0;
    }
    machine_numbers(n);
    memcpy(sid, head, sizeof head);
    for (i = 0; i < 3; i++) {
        sid[12 + 4 * i] = (uint8_t)n[i];
        sid[13 + 4 * i] = (uint8_t)(n[i] >> 8);
        sid[14 + 4 * i] = (uint8_t)(n[i] >> 16);
        sid[15 + 4 * i] = (uint8_t)(n[i] >> 24);
    }
    memcpy(domain, host, length + 1);
    *sid_size = 24;
    *domain_size = (uint32_t)length;
    *use = 3; /* SidTypeDomain */
    return 1;
}

/* ---- user32: window messages ---- */

/* The program's windows are Mono's own, whose procedures a native call cannot reach: a message
 * sent gets no answer and a window has no rectangle to report. */
intptr_t SendMessage(void *window, int message, intptr_t wparam, intptr_t lparam)
{
    return 0;
}

int GetWindowRect(void *window, void *rect)
{
    return 0;
}

/* The licence runtime disables the main window and ends the process when a licence ends. */
int EnableWindow(void *window, int enable)
{
    return 0;
}

void *GetCurrentProcess(void)
{
    return (void *)(intptr_t)-1;
}

int TerminateProcess(void *process, unsigned code)
{
    if (process != (void *)(intptr_t)-1)
        return 0;
    _exit((int)code);
}

/* ---- gdi32 / user32: device contexts and DIB sections over libgdiplus ---- */

/* Under Mono an HBITMAP is a libgdiplus bitmap (Bitmap.GetHbitmap, Image.FromHbitmap). */
typedef void GpBitmap;
typedef struct { uint32_t width, height; int32_t stride; int32_t format; void *scan0; uintptr_t reserved; } BitmapData;
typedef struct { int32_t x, y, width, height; } GpRect;
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, GpBitmap **bitmap);
extern int GdipSetImagePalette(GpBitmap *image, const void *palette);
extern int GdipBitmapLockBits(GpBitmap *bitmap, const GpRect *rect, unsigned flags, int format, BitmapData *data);
extern int GdipBitmapUnlockBits(GpBitmap *bitmap, BitmapData *data);
extern int GdipDisposeImage(GpBitmap *image);

#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define PIXEL_FORMAT_1BPP 0x00030101
#define PIXEL_FORMAT_8BPP 0x00030803
#define PIXEL_FORMAT_32BPP_ARGB 0x0026200A

typedef struct { GpBitmap *selected; } DeviceContext;

/* A DIB section: the bitmap, its pixel memory and its palette. */
typedef struct Dib {
    GpBitmap *bitmap;
    unsigned char *bits;
    int width, height, stride, bit_count;
    uint32_t palette[256];
    unsigned colors;
    struct Dib *next;
} Dib;
static Dib *dibs;

static Dib *find_dib(GpBitmap *bitmap)
{
    Dib *d;
    for (d = dibs; d; d = d->next)
        if (d->bitmap == bitmap)
            return d;
    return NULL;
}

int GetDeviceCaps(void *hdc, int index)
{
    return index == LOGPIXELSX || index == LOGPIXELSY ? 96 : 0;
}

void *GetDC(void *window)
{
    static DeviceContext screen;
    return &screen;
}

int ReleaseDC(void *window, void *dc)
{
    return 1;
}

void *CreateCompatibleDC(void *dc)
{
    return calloc(1, sizeof(DeviceContext));
}

int DeleteDC(void *dc)
{
    free(dc);
    return 1;
}

void *SelectObject(void *dc, void *object)
{
    DeviceContext *context = dc;
    void *previous = context->selected;
    context->selected = object;
    return previous;
}

typedef struct {
    uint32_t size;
    int32_t width, height;
    int16_t planes, bit_count;
    uint32_t compression, size_image;
    int32_t x_ppm, y_ppm;
    uint32_t colors_used, colors_important;
    uint32_t colors[256];
} BitmapInfo;

void *CreateDIBSection(void *dc, const BitmapInfo *info, unsigned usage, void **bits, void *section, unsigned offset)
{
    Dib *d;
    struct { uint32_t flags, count, entries[256]; } palette;
    unsigned i;
    if (info->bit_count != 1 && info->bit_count != 8)
        return NULL;
    d = calloc(1, sizeof(Dib));
    d->width = info->width;
    d->height = info->height < 0 ? -info->height : info->height;
    d->bit_count = info->bit_count;
    d->stride = ((d->width * d->bit_count + 31) / 32) * 4;
    d->bits = calloc((size_t)d->stride, d->height);
    d->colors = info->colors_used ? info->colors_used : 1u << d->bit_count;
    if (d->colors > 256)
        d->colors = 256;
    palette.flags = 0;
    palette.count = d->colors;
    for (i = 0; i < d->colors; i++) {
        d->palette[i] = info->colors[i] & 0xFFFFFF;
        palette.entries[i] = 0xFF000000u | d->palette[i];
    }
    if (GdipCreateBitmapFromScan0(d->width, d->height, d->stride,
                                  d->bit_count == 1 ? PIXEL_FORMAT_1BPP : PIXEL_FORMAT_8BPP,
                                  d->bits, &d->bitmap) != 0) {
        free(d->bits);
        free(d);
        return NULL;
    }
    GdipSetImagePalette(d->bitmap, &palette);
    d->next = dibs;
    dibs = d;
    if (bits)
        *bits = d->bits;
    return d->bitmap;
}

static unsigned nearest(const Dib *d, uint32_t rgb)
{
    unsigned best = 0, i;
    long best_distance = -1;
    for (i = 0; i < d->colors; i++) {
        long dr = (long)((rgb >> 16) & 0xFF) - ((d->palette[i] >> 16) & 0xFF);
        long dg = (long)((rgb >> 8) & 0xFF) - ((d->palette[i] >> 8) & 0xFF);
        long db = (long)(rgb & 0xFF) - (d->palette[i] & 0xFF);
        long distance = dr * dr + dg * dg + db * db;
        if (best_distance < 0 || distance < best_distance) {
            best_distance = distance;
            best = i;
        }
    }
    return best;
}

/* Copies a block of the source bitmap into a palette DIB, each pixel to its nearest entry. */
int BitBlt(void *destination, int x, int y, int width, int height, void *source, int sx, int sy, int rop)
{
    DeviceContext *dst = destination, *src = source;
    Dib *d = dst ? find_dib(dst->selected) : NULL;
    BitmapData data;
    GpRect rect;
    int row, col;
    uint32_t last = 0;
    unsigned last_index = 0;
    int have_last = 0;
    if (!d || !src || !src->selected)
        return 0;
    if (x + width > d->width)
        width = d->width - x;
    if (y + height > d->height)
        height = d->height - y;
    rect.x = sx;
    rect.y = sy;
    rect.width = width;
    rect.height = height;
    if (width <= 0 || height <= 0 ||
        GdipBitmapLockBits(src->selected, &rect, 1, PIXEL_FORMAT_32BPP_ARGB, &data) != 0)
        return 0;
    for (row = 0; row < height; row++) {
        const uint32_t *in = (const uint32_t *)((unsigned char *)data.scan0 + (size_t)row * data.stride);
        unsigned char *out = d->bits + (size_t)(y + row) * d->stride;
        for (col = 0; col < width; col++) {
            uint32_t rgb = in[col] & 0xFFFFFF;
            unsigned index;
            int px = x + col;
            if (!have_last || rgb != last) {
                last_index = nearest(d, rgb);
                last = rgb;
                have_last = 1;
            }
            index = last_index;
            if (d->bit_count == 8)
                out[px] = (unsigned char)index;
            else if (index)
                out[px / 8] |= (unsigned char)(0x80 >> (px % 8));
            else
                out[px / 8] &= (unsigned char)~(0x80 >> (px % 8));
        }
    }
    GdipBitmapUnlockBits(src->selected, &data);
    return 1;
}

int DeleteObject(void *object)
{
    Dib **link, *d;
    if (!object)
        return 0;
    for (link = &dibs; *link; link = &(*link)->next) {
        if ((*link)->bitmap == object) {
            d = *link;
            *link = d->next;
            GdipDisposeImage(d->bitmap);
            free(d->bits);
            free(d);
            return 1;
        }
    }
    /* A bitmap from Bitmap.GetHbitmap is a libgdiplus clone of its own. */
    GdipDisposeImage(object);
    return 1;
}
