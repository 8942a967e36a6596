/* Stand-in for the Microsoft C++ runtime DLL that the program imports (msvcp90.dll): ios_base's
 * _Init, clear, _Addstd and destructor, _Mutex, _Lockit, the locale constructor and _Getfacet,
 * and the string length and position errors, which end the program as an uncaught exception would.
 * Member functions take `this` in ECX (thiscall), as MSVC's do. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdlib.h>

#define THISCALL __attribute__((thiscall))

void stub_terminate(const char *what);

/* The locale impl: a facet (vtable, refs) that holds the facets by id. This one holds none, so
 * use_facet makes each facet itself through its _Getcat. */
typedef struct { void *vtable; unsigned refs; void **facets; unsigned count; } Locimp;
typedef struct { Locimp *impl; } Locale;

static Locimp global_impl = { 0, 1, 0, 0 };

static pthread_mutex_t *recursive_mutex(void)
{
    pthread_mutexattr_t attributes;
    pthread_mutex_t *mutex = malloc(sizeof *mutex);
    pthread_mutexattr_init(&attributes);
    pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(mutex, &attributes);
    pthread_mutexattr_destroy(&attributes);
    return mutex;
}

/* _Lockit: one recursive lock per kind, held for the object's life. */
static pthread_mutex_t lockit_mutexes[8] = {
    PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
    PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
    PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
    PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
};

int *THISCALL LockitCtor(int *self, int kind)
{
    *self = kind & 7;
    pthread_mutex_lock(&lockit_mutexes[*self]);
    return self;
}

void THISCALL LockitDtor(int *self) { pthread_mutex_unlock(&lockit_mutexes[*self]); }

/* _Mutex: a recursive mutex made for the object. */
void **THISCALL MutexCtor(void **self)
{
    *self = recursive_mutex();
    return self;
}

void THISCALL MutexDtor(void **self)
{
    pthread_mutex_destroy(*self);
    free(*self);
}

void THISCALL MutexLock(void **self) { pthread_mutex_lock(*self); }
void THISCALL MutexUnlock(void **self) { pthread_mutex_unlock(*self); }

Locale *THISCALL LocaleCtor(Locale *self)
{
    int lock;
    LockitCtor(&lock, 0);
    self->impl = &global_impl;
    global_impl.refs++;
    LockitDtor(&lock);
    return self;
}

void *THISCALL LocaleGetFacet(const Locale *self, unsigned id)
{
    return id < self->impl->count ? self->impl->facets[id] : 0;
}

/* ios_base at x86 offsets: 4 _Stdstr, 8 _Mystate, 12 _Except, 16 _Fmtfl, 20 _Prec, 24 _Wide,
 * 28 _Arr, 32 _Calls, 36 _Ploc. */
typedef struct {
    void *vtable;
    unsigned stdstr;
    int state, except, flags, precision, width;
    void *arr, *calls;
    Locale *locale;
} IosBase;

enum { goodbit = 0, eofbit = 1, failbit = 2, badbit = 4, statmask = 0x17 };

void THISCALL IosBaseClear(IosBase *self, int state, _Bool reraise)
{
    self->state = state & statmask;
    int raised = self->state & self->except;
    (void)reraise;
    if (raised == 0)
        return;
    stub_terminate(raised & badbit ? "ios_base::badbit set" : raised & failbit ? "ios_base::failbit set"
                                                                                : "ios_base::eofbit set");
}

void THISCALL IosBaseInit(IosBase *self)
{
    self->locale = LocaleCtor(malloc(sizeof(Locale)));
    self->stdstr = 0;
    self->state = goodbit;
    self->except = goodbit;
    self->flags = 0x201;        /* skipws | dec */
    self->precision = 6;
    self->width = 0;
    self->arr = 0;
    self->calls = 0;
    IosBaseClear(self, goodbit, 0);
}

/* The standard streams, each numbered once and counted at every _Addstd. */
static IosBase *standard_streams[8];
static int standard_opens[8];

void IosBaseAddstd(IosBase *stream)
{
    int lock;
    LockitCtor(&lock, 2);
    for (stream->stdstr = 1; stream->stdstr < 7; stream->stdstr++)
        if (standard_streams[stream->stdstr] == 0 || standard_streams[stream->stdstr] == stream)
            break;
    standard_streams[stream->stdstr] = stream;
    standard_opens[stream->stdstr]++;
    LockitDtor(&lock);
}

void THISCALL IosBaseDtor(IosBase *self)
{
    if (self->stdstr != 0 && --standard_opens[self->stdstr] > 0)
        return;
    if (self->locale != 0) {
        int lock;
        LockitCtor(&lock, 0);
        self->locale->impl->refs--;
        LockitDtor(&lock);
        free(self->locale);
        self->locale = 0;
    }
}

void StringXlen(void) { stub_terminate("string too long"); }
void StringXran(void) { stub_terminate("invalid string position"); }
