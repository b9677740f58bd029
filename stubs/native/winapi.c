/*
 * Stand-in for the Windows gdi32.dll and user32.dll calls that TalraBex makes, for Mono on Linux.
 * TalraBex.exe.config maps both names to this library (libtalrawin.so).
 *
 * gdi32: under Mono an HDC from Graphics.GetHdc() is the libgdiplus GpGraphics pointer and a
 * font from Font.ToHfont() is the GpFont pointer owned by the Font, so text is measured with
 * GdipMeasureString in the font last selected into that HDC.
 * user32: a plain stand-in for the Windows window manager.
 */
#include <stdlib.h>

typedef unsigned short WCHAR;
typedef struct { float X, Y, Width, Height; } RectF;
typedef struct { int cx, cy; } SIZE;
typedef struct { float abcfA, abcfB, abcfC; } ABCFLOAT;

extern int GdipMeasureString(void *graphics, const WCHAR *string, int length, void *font,
                             const RectF *layoutRect, void *format, RectF *boundingBox,
                             int *codepointsFitted, int *linesFilled);
extern int GdipStringFormatGetGenericTypographic(void **format);
extern int GdipCloneStringFormat(void *format, void **newFormat);
extern int GdipSetStringFormatFlags(void *format, int flags);

#define StringFormatFlagsMeasureTrailingSpaces 0x0800
#define StringFormatFlagsNoWrap 0x1000
#define MAX_DCS 64

/* The font selected into each HDC. */
static struct { void *hdc; void *font; } selected[MAX_DCS];

static void **font_slot(void *hdc)
{
    int i, free_slot = -1;
    for (i = 0; i < MAX_DCS; i++) {
        if (selected[i].hdc == hdc) return &selected[i].font;
        if (free_slot < 0 && selected[i].font == NULL) free_slot = i;
    }
    if (free_slot < 0) return NULL;
    selected[free_slot].hdc = hdc;
    return &selected[free_slot].font;
}

/* Width and height, in the graphics' units, of the first length characters of text. */
static int measure(void *hdc, const char *text, int length, float *width, float *height)
{
    static void *format = NULL;
    void **font = font_slot(hdc);
    RectF layout = { 0, 0, 0, 0 }, box = { 0, 0, 0, 0 };
    WCHAR *wide;
    int i, status;

    *width = *height = 0;
    if (font == NULL || *font == NULL) return 0;
    if (length <= 0) return 1;
    if (format == NULL) {
        void *typographic;
        GdipStringFormatGetGenericTypographic(&typographic);
        GdipCloneStringFormat(typographic, &format);
        GdipSetStringFormatFlags(format, StringFormatFlagsMeasureTrailingSpaces | StringFormatFlagsNoWrap);
    }
    wide = malloc(sizeof(WCHAR) * length);
    for (i = 0; i < length; i++) wide[i] = (unsigned char)text[i];
    status = GdipMeasureString(hdc, wide, length, *font, &layout, format, &box, NULL, NULL);
    free(wide);
    *width = box.Width;
    *height = box.Height;
    return status == 0;
}

void *SelectObject(void *hdc, void *object)
{
    void **font = font_slot(hdc);
    void *old;
    if (font == NULL) return NULL;
    old = *font;
    *font = object;
    return old;
}

/* The font belongs to its Font object, which frees it. */
int DeleteObject(void *object)
{
    return 1;
}

int GetTextExtentPoint32A(void *hdc, const char *text, int length, SIZE *size)
{
    float width, height;
    if (!measure(hdc, text, length, &width, &height)) return 0;
    size->cx = (int)(width + 0.5f);
    size->cy = (int)(height + 0.5f);
    return 1;
}

/* How many leading characters fit in maxExtent; dx, when given, gets each one's extent. */
int GetTextExtentExPointA(void *hdc, const char *text, int length, int maxExtent, int *fit, int *dx, SIZE *size)
{
    int low = 0, high = length, i;
    float width, height;

    while (low < high) {
        int mid = (low + high + 1) / 2;
        if (!measure(hdc, text, mid, &width, &height)) return 0;
        if (width <= maxExtent) low = mid; else high = mid - 1;
    }
    if (fit != NULL) *fit = low;
    for (i = 0; dx != NULL && i < low; i++) {
        measure(hdc, text, i + 1, &width, &height);
        dx[i] = (int)(width + 0.5f);
    }
    return GetTextExtentPoint32A(hdc, text, length, size);
}

/* Each character's whole advance is its B width; A and C are 0. */
int GetCharABCWidthsFloatA(void *hdc, int first, int last, ABCFLOAT *abc)
{
    int c;
    for (c = first; c <= last; c++) {
        char ch = (char)c;
        float width, height;
        if (!measure(hdc, &ch, 1, &width, &height)) return 0;
        abc[c - first].abcfA = 0;
        abc[c - first].abcfB = width;
        abc[c - first].abcfC = 0;
    }
    return 1;
}

int IsIconic(void *hwnd)
{
    return 0;
}

int ShowWindowAsync(void *hwnd, int cmdShow)
{
    return 1;
}

int SetForegroundWindow(void *hwnd)
{
    return 1;
}
