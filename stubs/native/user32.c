/*
 * Stand-in for the Windows user32 functions that DisvisibleTitleBar.cs imports (the library its DllImport names):
 * no windows are drawn. It holds each window's title and style: FindWindow finds a window by its title (the class
 * name is not kept) and makes it, with the style of an ordinary overlapped window, the first time a title is asked
 * for; a handle is the window's place in the table plus one, 0 for none. GetWindowLong/SetWindowLong read and write
 * the style (GWL_STYLE only; they answer 0 otherwise, SetWindowLong with the previous style); SetWindowPos checks the
 * handle and with SWP_SHOWWINDOW marks the window visible. Position and size are not kept.
 */
#include <stdint.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_WINDOWS 16
#define TITLE_SIZE 256
#define GWL_STYLE (-16)
#define WS_OVERLAPPEDWINDOW 0x00CF0000u
#define WS_VISIBLE 0x10000000u
#define SWP_SHOWWINDOW 0x0040u

typedef struct { char title[TITLE_SIZE]; uint32_t style; } Window;

static Window windows[MAX_WINDOWS];
static int window_count;

static Window *window_of(int hwnd)
{
    return hwnd > 0 && hwnd <= window_count ? &windows[hwnd - 1] : NULL;
}

EXPORT int FindWindow(const char *class_name, const char *window_name)
{
    (void)class_name;
    if (!window_name)
        return 0;
    for (int i = 0; i < window_count; i++)
        if (strcmp(windows[i].title, window_name) == 0)
            return i + 1;
    if (window_count == MAX_WINDOWS)
        return 0;
    strncpy(windows[window_count].title, window_name, TITLE_SIZE - 1);
    windows[window_count].style = WS_OVERLAPPEDWINDOW;
    return ++window_count;
}

EXPORT uint32_t GetWindowLong(int hwnd, int index)
{
    Window *w = window_of(hwnd);
    return w && index == GWL_STYLE ? w->style : 0;
}

EXPORT uint32_t SetWindowLong(int hwnd, int index, uint32_t value)
{
    Window *w = window_of(hwnd);
    if (!w || index != GWL_STYLE)
        return 0;
    uint32_t previous = w->style;
    w->style = value;
    return previous;
}

EXPORT int SetWindowPos(int hwnd, int insert_after, int x, int y, int cx, int cy, uint32_t flags)
{
    Window *w = window_of(hwnd);
    (void)insert_after, (void)x, (void)y, (void)cx, (void)cy;
    if (!w)
        return 0;
    if (flags & SWP_SHOWWINDOW)
        w->style |= WS_VISIBLE;
    return 1;
}
