/* Stand-in for the Windows window system and timers (user32.dll, kernel32.dll, winmm.dll): one
 * key table, window classes and windows, a message queue, and the clock. Keys typed on standard
 * input arrive at the newest window as WM_KEYDOWN and WM_KEYUP (Escape is 27, a letter its
 * upper-case code, a new line Enter), and the end of standard input closes that window. What the
 * program asks of it (the window made, the window destroyed) is told on standard error. */
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define WINAPI __attribute__((stdcall))

enum { WM_DESTROY = 2, WM_CLOSE = 16, WM_QUIT = 18, WM_KEYDOWN = 256, WM_KEYUP = 257, KEYEVENTF_KEYUP = 2 };

typedef int(WINAPI *WindowProcedure)(void *window, unsigned msg, unsigned wp, int lp);
typedef struct { void *window; unsigned message; unsigned wp; int lp; unsigned time; int x, y; } Message;
typedef struct { WindowProcedure procedure; char title[64]; int alive; } Window;

static unsigned char keys[256];
static WindowProcedure class_procedures[16];
static char class_names[16][64];
static int class_count;
static Window *newest_window;
static Message queue[256];
static unsigned queue_head, queue_tail;
static int quit_posted, quit_code, input_ended;
static unsigned time_requests;

short WINAPI GetKeyState(int key) { return keys[key & 255] ? -128 : 0; }
short WINAPI GetAsyncKeyState(int key) { return keys[key & 255] ? (short)0x8000 : 0; }

void WINAPI keybd_event(unsigned char key, unsigned char scan, unsigned flags, unsigned long extra)
{
    (void)scan;
    (void)extra;
    keys[key] = !(flags & KEYEVENTF_KEYUP);
}

unsigned WINAPI timeGetTime(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    time_requests++;
    return (unsigned)(now.tv_sec * 1000u + now.tv_nsec / 1000000);
}

unsigned WINAPI timeBeginPeriod(unsigned period) { return period == 0 ? 97 : 0; }
void WINAPI Sleep(unsigned milliseconds) { usleep(milliseconds * 1000u); }

/* tagWNDCLASSEXA at x86 offsets: 8 the procedure, 40 the class name. */
unsigned short WINAPI RegisterClassExA(const int *window_class)
{
    if (class_count == 16 || window_class[0] != 48)
        return 0;
    class_procedures[class_count] = (WindowProcedure)(long)window_class[2];
    snprintf(class_names[class_count], sizeof class_names[0], "%s", (const char *)(long)window_class[10]);
    return (unsigned short)(0xC000 + class_count++);
}

void *WINAPI CreateWindowExA(unsigned ex_style, const char *class_name, const char *title, unsigned style, int x,
                             int y, int width, int height, void *parent, void *menu, void *instance, void *param)
{
    (void)ex_style, (void)style, (void)parent, (void)menu, (void)instance, (void)param;
    for (int i = 0; i < class_count; i++) {
        if (strcmp(class_names[i], class_name) != 0)
            continue;
        Window *window = calloc(1, sizeof *window);
        window->procedure = class_procedures[i];
        window->alive = 1;
        snprintf(window->title, sizeof window->title, "%s", title ? title : "");
        newest_window = window;
        fprintf(stderr, "user32: window made: \"%s\" %dx%d at %d,%d\n", window->title, width, height, x, y);
        return window;
    }
    return NULL;
}

int WINAPI ShowWindow(Window *window, int show) { return window != NULL && show == 0; }
int WINAPI UpdateWindow(Window *window) { return window != NULL && window->alive; }

int WINAPI PostMessageA(Window *window, unsigned message, unsigned wp, int lp)
{
    if (queue_tail - queue_head == 256)
        return 0;
    Message *posted = &queue[queue_tail++ & 255];
    memset(posted, 0, sizeof *posted);
    posted->window = window;
    posted->message = message;
    posted->wp = wp;
    posted->lp = lp;
    return 1;
}

void WINAPI PostQuitMessage(int code)
{
    quit_posted = 1;
    quit_code = code;
}

static int DestroyWindow(Window *window)
{
    if (window == NULL || !window->alive)
        return 0;
    window->procedure(window, WM_DESTROY, 0, 0);
    window->alive = 0;
    fprintf(stderr, "user32: window destroyed: \"%s\" after %u clock readings\n", window->title, time_requests);
    return 1;
}

int WINAPI DefWindowProcA(Window *window, unsigned message, unsigned wp, int lp)
{
    (void)wp, (void)lp;
    if (message == WM_CLOSE)
        DestroyWindow(window);
    return 0;
}

/* Turns what standard input holds now into key messages for the newest window, as far as the
 * queue has room for a key's two messages; the rest waits in the input for a later call. */
static void read_keys(void)
{
    struct pollfd input = { 0, POLLIN, 0 };
    while (!input_ended && newest_window && queue_tail - queue_head <= 254 && poll(&input, 1, 0) > 0) {
        unsigned char typed;
        if (read(0, &typed, 1) != 1) {
            input_ended = 1;
            PostMessageA(newest_window, WM_CLOSE, 0, 0);
            break;
        }
        unsigned key = typed == '\n' ? 13 : typed >= 'a' && typed <= 'z' ? typed - 32u : typed;
        PostMessageA(newest_window, WM_KEYDOWN, key, 1);
        PostMessageA(newest_window, WM_KEYUP, key, (int)0xC0000001);
    }
}

int WINAPI PeekMessageA(Message *message, void *window, unsigned first, unsigned last, unsigned remove)
{
    (void)window, (void)first, (void)last;
    read_keys();
    if (queue_head == queue_tail) {
        if (!quit_posted)
            return 0;
        memset(message, 0, sizeof *message);
        message->message = WM_QUIT;
        message->wp = (unsigned)quit_code;
        if (remove & 1)
            quit_posted = 0;
        return 1;
    }
    *message = queue[queue_head & 255];
    if (remove & 1) {
        queue_head++;
        if (message->message == WM_KEYDOWN || message->message == WM_KEYUP)
            keys[message->wp & 255] = message->message == WM_KEYDOWN;
    }
    return 1;
}

int WINAPI TranslateMessage(const Message *message) { return message->message == WM_KEYDOWN; }

int WINAPI DispatchMessageA(const Message *message)
{
    Window *window = message->window;
    if (window == NULL || !window->alive)
        return 0;
    return window->procedure(window, message->message, message->wp, message->lp);
}
