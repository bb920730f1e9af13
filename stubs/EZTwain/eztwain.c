/*
 * Stand-in for the EZTwain library (Eztwain4.dll) and the TWAIN scanner behind it: a scanner is a
 * device, so there is one virtual source, "Virtual Scanner". It has the capabilities the program
 * reads (paper sizes, pixel types, resolutions, brightness, contrast, threshold, transfer count),
 * takes the pixel type and resolution it is given, and each acquire delivers a generated page of
 * the chosen paper size, pixel type and resolution: a white sheet with a frame and as many bars
 * as its page number. Its feeder holds three sheets per opened session.
 * The program's DllImports map here through MivaTo.exe.config (<dllmap>).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define SOURCE_NAME "Virtual Scanner"
#define SHEETS 3

enum { TWON_ONEVALUE = 5, TWON_ENUMERATION = 4, TWON_RANGE = 6 };
enum { TWTY_INT16 = 1, TWTY_UINT16 = 4, TWTY_FIX32 = 7 };

static int state = 1;           /* TWAIN state: 1 no manager, 3 manager open, 4 source open */
static int listed;              /* GetNextSourceName has given the source */
static int pixel_type = 2;      /* 0 BW, 1 gray, 2 RGB */
static double resolution = 150;
static int paper = 1;           /* 1 A4, 3 US Letter, 4 US Legal */
static int sheets_left;
static int pages_scanned;

static const int paper_codes[] = { 1, 3, 4 };
static const double resolutions[] = { 75, 100, 150, 200, 300, 600 };

/* ---- capability containers ---- */

typedef struct {
    int format, type, count;
    double items[8];
    double current, min, max, step;
} container;

#define MAX_CONTAINERS 64
static container *containers[MAX_CONTAINERS];

static int new_container(container c)
{
    int i;
    for (i = 0; i < MAX_CONTAINERS; i++) {
        if (!containers[i]) {
            containers[i] = malloc(sizeof(container));
            *containers[i] = c;
            return i + 1;
        }
    }
    return 0;
}

static container *get_container(int h)
{
    return h > 0 && h <= MAX_CONTAINERS ? containers[h - 1] : NULL;
}

static int capability(int cap)
{
    container c;
    int i;
    memset(&c, 0, sizeof c);
    switch (cap) {
    case 1: /* CAP_XFERCOUNT: as many as the feeder holds */
        c.format = TWON_ONEVALUE; c.type = TWTY_INT16; c.current = -1;
        break;
    case 257: /* ICAP_PIXELTYPE */
        c.format = TWON_ENUMERATION; c.type = TWTY_UINT16; c.count = 3;
        for (i = 0; i < 3; i++) c.items[i] = i;
        c.current = pixel_type;
        break;
    case 4386: /* ICAP_SUPPORTEDSIZES */
        c.format = TWON_ENUMERATION; c.type = TWTY_UINT16; c.count = 3;
        for (i = 0; i < 3; i++) c.items[i] = paper_codes[i];
        c.current = paper;
        break;
    case 4376: /* ICAP_XRESOLUTION */
    case 4377: /* ICAP_YRESOLUTION */
        c.format = TWON_ENUMERATION; c.type = TWTY_FIX32; c.count = 6;
        for (i = 0; i < 6; i++) c.items[i] = resolutions[i];
        c.current = resolution;
        break;
    case 4353: /* ICAP_BRIGHTNESS */
    case 4355: /* ICAP_CONTRAST */
        c.format = TWON_RANGE; c.type = TWTY_FIX32; c.min = -1000; c.max = 1000; c.step = 1; c.current = 0;
        break;
    case 4387: /* ICAP_THRESHOLD */
        c.format = TWON_RANGE; c.type = TWTY_FIX32; c.min = 0; c.max = 255; c.step = 1; c.current = 128;
        break;
    default:
        return 0;
    }
    return state >= 4 ? new_container(c) : 0;
}

int TWAIN_Get(int cap) { return capability(cap); }
int TWAIN_GetCurrent(int cap) { return capability(cap); }

void CONTAINER_Free(int h)
{
    container *c = get_container(h);
    if (c) {
        free(c);
        containers[h - 1] = NULL;
    }
}

int CONTAINER_Format(int h) { container *c = get_container(h); return c ? c->format : 0; }
int CONTAINER_ItemCount(int h) { container *c = get_container(h); return c ? (c->format == TWON_RANGE ? 0 : c->format == TWON_ONEVALUE ? 1 : c->count) : 0; }
int CONTAINER_ItemType(int h) { container *c = get_container(h); return c ? c->type : 0; }
double CONTAINER_FloatValue(int h, int n) { container *c = get_container(h); return c && n >= 0 && n < c->count ? c->items[n] : 0; }
int CONTAINER_IntValue(int h, int n) { return (int)CONTAINER_FloatValue(h, n); }
int CONTAINER_CurrentValueInt(int h) { container *c = get_container(h); return c ? (int)c->current : 0; }
double CONTAINER_MinValue(int h) { container *c = get_container(h); return c ? c->min : 0; }
double CONTAINER_MaxValue(int h) { container *c = get_container(h); return c ? c->max : 0; }
double CONTAINER_StepSize(int h) { container *c = get_container(h); return c ? c->step : 0; }
const char *CONTAINER_StringValue(int h, int n) { return NULL; }

/* ---- sources ---- */

int TWAIN_GetSourceList(void)
{
    listed = 0;
    if (state < 3)
        state = 3;
    return 1;
}

int TWAIN_GetNextSourceName(char *name)
{
    if (listed)
        return 0;
    listed = 1;
    strcpy(name, SOURCE_NAME);
    return 1;
}

int TWAIN_GetDefaultSourceName(char *name)
{
    strcpy(name, SOURCE_NAME);
    return 1;
}

int TWAIN_OpenSource(const char *name)
{
    if (name && *name && strcmp(name, SOURCE_NAME) != 0)
        return 0;
    state = 4;
    sheets_left = SHEETS;
    pages_scanned = 0;
    return 1;
}

int TWAIN_CloseSource(void)
{
    if (state >= 4)
        state = 3;
    return 1;
}

int TWAIN_UnloadSourceManager(void)
{
    state = 1;
    return 1;
}

int TWAIN_State(void) { return state; }
int TWAIN_SetCurrentUnits(int units) { return units == 0; }
int TWAIN_SetResolution(double dpi) { resolution = dpi; return 1; }
double TWAIN_GetXResolution(void) { return resolution; }
double TWAIN_GetCurrentThreshold(void) { return 128; }
int TWAIN_SetPixelType(int type) { if (type < 0 || type > 2) return 0; pixel_type = type; return 1; }
void TWAIN_SetMultiTransfer(int multi) { }
int TWAIN_SetPaperSize(int code)
{
    int i;
    for (i = 0; i < 3; i++)
        if (paper_codes[i] == code) { paper = code; return 1; }
    return 0;
}
int TWAIN_HasFeeder(void) { return 0; }
int TWAIN_ProbablyHasFlatbed(void) { return 1; }
int TWAIN_IsFeederSelected(void) { return 0; }
void TWAIN_UniversalLicense(const char *key, int n) { }
void TWAIN_SetAppTitle(const char *title) { }

/* ---- pages (DIBs) ---- */

#pragma pack(push, 2)
typedef struct {
    uint32_t size; int32_t width, height; uint16_t planes, bits;
    uint32_t compression, image_size; int32_t xppm, yppm; uint32_t used, important;
} dib_header;
#pragma pack(pop)

static int dib_palette_size(const dib_header *h)
{
    return h->bits <= 8 ? (1 << h->bits) * 4 : 0;
}

static int dib_stride(const dib_header *h)
{
    return ((h->width * h->bits + 31) / 32) * 4;
}

int DIB_Size(void *hdib)
{
    const dib_header *h = hdib;
    return h ? (int)(sizeof(dib_header) + dib_palette_size(h) + dib_stride(h) * h->height) : 0;
}

/* Sets a pixel to black (dark) or leaves it white, in any of the three depths. */
static void dark_pixel(dib_header *h, unsigned char *bits, int x, int y, unsigned char level)
{
    unsigned char *row = bits + (size_t)(h->height - 1 - y) * dib_stride(h);
    if (h->bits == 1)
        row[x / 8] &= (unsigned char)~(0x80 >> (x % 8));
    else if (h->bits == 8)
        row[x] = level;
    else
        row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = level;
}

void *TWAIN_Acquire(void *hwnd)
{
    double inches_w = paper == 1 ? 8.27 : 8.5, inches_h = paper == 1 ? 11.69 : paper == 4 ? 14 : 11;
    int width = (int)(inches_w * resolution), height = (int)(inches_h * resolution);
    int bits = pixel_type == 0 ? 1 : pixel_type == 1 ? 8 : 24, x, y, bar, i;
    dib_header header;
    unsigned char *dib, *palette, *pixels;
    if (state < 4 || sheets_left <= 0)
        return NULL;
    sheets_left--;
    pages_scanned++;
    memset(&header, 0, sizeof header);
    header.size = sizeof header;
    header.width = width;
    header.height = height;
    header.planes = 1;
    header.bits = (uint16_t)bits;
    header.xppm = header.yppm = (int32_t)(resolution / 0.0254);
    dib = malloc(DIB_Size(&header));
    memcpy(dib, &header, sizeof header);
    palette = dib + sizeof header;
    for (i = 0; i < dib_palette_size(&header) / 4; i++) {
        unsigned char level = bits == 1 ? (unsigned char)(i * 255) : (unsigned char)i;
        palette[i * 4] = palette[i * 4 + 1] = palette[i * 4 + 2] = level;
        palette[i * 4 + 3] = 0;
    }
    pixels = palette + dib_palette_size(&header);
    memset(pixels, 0xFF, (size_t)dib_stride(&header) * height);
    /* A frame a twentieth of an inch inside the edge, and one bar per page number. */
    for (i = 0; i < 3; i++) {
        int margin = (int)(resolution / 20) + i;
        for (x = margin; x < width - margin; x++) {
            dark_pixel(&header, pixels, x, margin, 0);
            dark_pixel(&header, pixels, x, height - 1 - margin, 0);
        }
        for (y = margin; y < height - margin; y++) {
            dark_pixel(&header, pixels, margin, y, 0);
            dark_pixel(&header, pixels, width - 1 - margin, y, 0);
        }
    }
    for (bar = 0; bar < pages_scanned; bar++) {
        int top = (int)(resolution * (1 + bar * 0.5)), bottom = top + (int)(resolution / 4);
        for (y = top; y < bottom && y < height; y++)
            for (x = (int)resolution; x < width - (int)resolution; x++)
                dark_pixel(&header, pixels, x, y, 64);
    }
    return dib;
}

void DIB_Free(void *hdib)
{
    free(hdib);
}

/* Writes the DIB as a BMP file (format 2); other formats are not written. */
int DIB_WriteToBuffer(void *hdib, int format, unsigned char *buffer, int max)
{
    int size = DIB_Size(hdib), total = size + 14;
    const dib_header *h = hdib;
    uint32_t offset;
    if (!h || format != 2 || total > max)
        return 0;
    offset = 14 + sizeof(dib_header) + dib_palette_size(h);
    buffer[0] = 'B';
    buffer[1] = 'M';
    memcpy(buffer + 2, &total, 4);
    memset(buffer + 6, 0, 4);
    memcpy(buffer + 10, &offset, 4);
    memcpy(buffer + 14, hdib, size);
    return total;
}

/* A BMP file read back into a DIB. */
void *DIB_LoadFromBuffer(const unsigned char *buffer, int n)
{
    void *dib;
    if (n <= 14 || buffer[0] != 'B' || buffer[1] != 'M')
        return NULL;
    dib = malloc(n - 14);
    memcpy(dib, buffer + 14, n - 14);
    return dib;
}

/* ---- string getters: the virtual source has none of these texts ---- */

const char *TWAIN_SourceName(void) { return state >= 4 ? SOURCE_NAME : NULL; }
const char *DIB_PrinterName(int i) { return NULL; }
const char *DOC_Filename(void *hdoc) { return NULL; }
const char *TWAIN_ExtensionFromFormat(int format, const char *extension) { return extension; }
const char *TWAIN_TiffTagAscii(const char *file, int page, int tag) { return NULL; }
const char *PDF_DocumentProperty(const char *file, const char *property) { return NULL; }
const char *TWAIN_LastOutputFile(void) { return NULL; }
const char *UPLOAD_Response(void) { return NULL; }
const char *TWAIN_LastErrorText(void) { return NULL; }
const char *TWAIN_NextSourceName(void) { return NULL; }
const char *TWAIN_DefaultSourceName(void) { return SOURCE_NAME; }
const char *BARCODE_EngineName(int engine) { return NULL; }
const char *BARCODE_TypeName(int type) { return NULL; }
const char *BARCODE_Text(int n) { return NULL; }
const char *OCR_EngineName(int engine) { return NULL; }
const char *OCR_Text(void) { return NULL; }
const char *TWAIN_CustomData(void) { return NULL; }
const char *TWAIN_ExtendedInfoString(int code, int n) { return NULL; }
const char *TWAIN_LogFileName(void) { return NULL; }
const char *TWAIN_BuildName(void) { return NULL; }
