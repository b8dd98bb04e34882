/* Stand-in for wxHTML (ViewersLib/src/Controls/HtmlCtl/HTMLControl.cs). The HTML renderer is
 * not rebuilt: the window it makes is a plain X window inside the control's own (under Mono a
 * control's Handle is its X window), which shows the text set on it line by line as it is given,
 * tags and all, in the X server's "fixed" font; characters beyond Latin-1 show as '?'. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { Window w; char *text; } Html;

/* One connection of its own serves every window, under one lock, from one thread while any is open. */
static pthread_mutex_t m = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static int open_windows, handler_set;
static XFontStruct *font;
static GC gc;
static XContext windows;
static XErrorHandler next;

/* A window whose parent went first is gone with it: errors on this connection are dropped, the others handed on. */
static int on_error(Display *d, XErrorEvent *e) { return d == dpy ? 0 : next ? next(d, e) : 0; }

static void draw(Html *h)
{
    int y = font->ascent, line = font->ascent + font->descent;
    for (char *s = h->text, *e; s && *s; s = *e ? e + 1 : e, y += line) {
        for (e = s; *e && *e != '\n'; e++);
        XDrawString(dpy, h->w, gc, 2, y, s, (int)(e - s - (e > s && e[-1] == '\r')));
    }
}

/* Each Expose redraws its window's text; the connection closes with the last window. */
static void *serve(void *arg)
{
    XEvent ev;
    XPointer h;
    for (int open = 1; open; usleep(20000)) {
        pthread_mutex_lock(&m);
        while (XPending(dpy)) {
            XNextEvent(dpy, &ev);
            if (ev.type == Expose && !ev.xexpose.count && !XFindContext(dpy, ev.xexpose.window, windows, &h)) draw((Html *)h);
        }
        if (!(open = open_windows > 0)) {
            XFreeFont(dpy, font);
            XFreeGC(dpy, gc);
            XCloseDisplay(dpy);
            dpy = NULL;
        }
        pthread_mutex_unlock(&m);
    }
    return arg;
}

static int open_display(void)
{
    pthread_t t;
    if (dpy) return 1;
    if (!(dpy = XOpenDisplay(NULL))) return 0;
    if (!(font = XLoadQueryFont(dpy, "fixed"))) {
        XCloseDisplay(dpy);
        dpy = NULL;
        return 0;
    }
    gc = XCreateGC(dpy, DefaultRootWindow(dpy), 0, NULL);
    XSetFont(dpy, gc, font->fid);
    windows = XUniqueContext();
    if (!handler_set++) next = XSetErrorHandler(on_error);
    pthread_create(&t, NULL, serve, NULL);
    pthread_detach(t);
    return 1;
}

EXPORT void *CreateHTMLWindow(void *instance, void *parentWindow, void **htmlWnd, void **parent)
{
    (void)instance;
    Html *h = NULL;
    pthread_mutex_lock(&m);
    if (open_display()) {
        int sc = DefaultScreen(dpy);
        h = calloc(1, sizeof *h);
        h->w = XCreateSimpleWindow(dpy, (Window)parentWindow, 0, 0, 4096, 4096, 0, BlackPixel(dpy, sc), WhitePixel(dpy, sc));
        XSaveContext(dpy, h->w, windows, (XPointer)h);
        XSelectInput(dpy, h->w, ExposureMask);
        XMapWindow(dpy, h->w);
        XFlush(dpy);
        open_windows++;
    }
    pthread_mutex_unlock(&m);
    *htmlWnd = h ? (void *)h->w : 0;
    *parent = parentWindow;
    return h;
}

EXPORT int32_t CloseHTMLWindow(void *htmlWindow, void *parent)
{
    (void)parent;
    Html *h = htmlWindow;
    if (!h) return 0;
    pthread_mutex_lock(&m);
    XDeleteContext(dpy, h->w, windows);
    XDestroyWindow(dpy, h->w);
    XFlush(dpy);
    open_windows--;
    pthread_mutex_unlock(&m);
    free(h->text);
    free(h);
    return 1;
}

/* The text is kept as Latin-1 and its window redrawn. */
EXPORT int32_t HTMLWindow_SetHTML(void *htmlWindow, const uint16_t *html)
{
    Html *h = htmlWindow;
    size_t n = 0;
    if (!h) return 0;
    while (html && html[n]) n++;
    char *t = malloc(n + 1);
    for (size_t i = 0; i < n; i++) t[i] = html[i] < 256 ? (char)html[i] : '?';
    t[n] = 0;
    pthread_mutex_lock(&m);
    free(h->text);
    h->text = t;
    XClearArea(dpy, h->w, 0, 0, 0, 0, True);
    XFlush(dpy);
    pthread_mutex_unlock(&m);
    return 1;
}
