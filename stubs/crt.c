/* Stand-in for the Microsoft C runtime DLL that the program imports (msvcr90.dll): operator new
 * and delete, an MSVC-layout FILE (_iobuf: _ptr, _cnt, _base, ...) over a POSIX descriptor whose
 * buffer the file buffer reads in place, _Fiopen, the C locale's classification and conversion
 * tables, and the C++ exception throw, which ends the program as an uncaught exception would. */
#include <fcntl.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WINAPI __attribute__((stdcall))
#define THISCALL __attribute__((thiscall))

void *new(unsigned size) { return malloc(size ? size : 1); }
void delete(void *ptr) { free(ptr); }
void *NewArray(unsigned size) { return malloc(size ? size : 1); }
void DeleteArray(void *ptr) { free(ptr); }

/* Ends the program with a message, as terminate() does after an uncaught C++ exception. */
void stub_terminate(const char *what)
{
    static const char prefix[] = "terminate: uncaught exception: ";
    if (write(2, prefix, sizeof prefix - 1) < 0 || write(2, what, strlen(what)) < 0 || write(2, "\n", 1) < 0)
        _exit(3);
    _exit(3);
}

typedef struct { void *vtable; char *what; int do_free; } bad_cast;

bad_cast *THISCALL BadCastCtor(bad_cast *self, const char *message)
{
    self->vtable = 0;
    self->what = strdup(message);
    self->do_free = 1;
    return self;
}

void WINAPI _CxxThrowException(void *exception, void *throw_info)
{
    (void)throw_info;
    stub_terminate(exception ? ((bad_cast *)exception)->what : "rethrow");
}

/* The MSVC FILE. */
typedef struct {
    char *ptr;
    int cnt;
    char *base;
    int flag;
    int file;
    int charbuf;
    int bufsiz;
    char *tmpfname;
} iobuf;

enum { OWNBUF = 8, EOFSEEN = 16, ERRSEEN = 32 };
enum { ios_in = 1, ios_out = 2, ios_ate = 4, ios_app = 8, ios_trunc = 16, ios_binary = 32 };

iobuf *_Fiopen(const char *name, int mode, int protection)
{
    static const struct { int mode; int flags; } modes[] = {
        { ios_in, O_RDONLY },
        { ios_out, O_WRONLY | O_CREAT | O_TRUNC },
        { ios_out | ios_trunc, O_WRONLY | O_CREAT | O_TRUNC },
        { ios_out | ios_app, O_WRONLY | O_CREAT | O_APPEND },
        { ios_app, O_WRONLY | O_CREAT | O_APPEND },
        { ios_in | ios_out, O_RDWR },
        { ios_in | ios_out | ios_trunc, O_RDWR | O_CREAT | O_TRUNC },
        { ios_in | ios_out | ios_app, O_RDWR | O_CREAT | O_APPEND },
        { ios_in | ios_app, O_RDWR | O_CREAT | O_APPEND },
    };
    (void)protection;
    int wanted = mode & ~(ios_ate | ios_binary);
    for (unsigned i = 0; i < sizeof modes / sizeof modes[0]; i++) {
        if (modes[i].mode != wanted)
            continue;
        int fd = open(name, modes[i].flags, 0666);
        if (fd < 0)
            return NULL;
        if ((mode & ios_ate) && lseek(fd, 0, SEEK_END) < 0) {
            close(fd);
            return NULL;
        }
        iobuf *file = calloc(1, sizeof *file);
        file->file = fd;
        file->bufsiz = 4096;
        return file;
    }
    return NULL;
}

/* Frees the buffer that the FILE allocated itself, as another buffer takes its place or the FILE closes. */
static void free_own_buffer(iobuf *file)
{
    if (file->flag & OWNBUF)
        free(file->base);
    file->flag &= ~OWNBUF;
}

int setvbuf(iobuf *file, char *buffer, int mode, unsigned size)
{
    if (mode == 4) {            /* _IONBF: one char at a time, in _charbuf */
        free_own_buffer(file);
        file->bufsiz = 1;
        file->base = file->ptr = (char *)&file->charbuf;
    } else if (mode == 0 || mode == 0x40) {
        if (size < 2 || size > 0x7fffffff)
            return -1;
        free_own_buffer(file);
        file->bufsiz = (int)size;
        if (buffer == NULL) {
            buffer = malloc(size);
            file->flag |= OWNBUF;
        }
        file->base = file->ptr = buffer;
    } else {
        return -1;
    }
    file->cnt = 0;
    return 0;
}

int fgetc(iobuf *file)
{
    if (file->cnt <= 0) {
        if (file->base == NULL) {
            file->base = malloc(file->bufsiz);
            file->flag |= OWNBUF;
        }
        ssize_t got = read(file->file, file->base, file->bufsiz);
        file->ptr = file->base;
        file->cnt = 0;
        if (got <= 0) {
            file->flag |= got == 0 ? EOFSEEN : ERRSEEN;
            return -1;
        }
        file->cnt = (int)got;
    }
    file->cnt--;
    return (unsigned char)*file->ptr++;
}

int ungetc(int ch, iobuf *file)
{
    if (ch == -1 || file->base == NULL || file->ptr <= file->base)
        return -1;
    *--file->ptr = (char)ch;
    file->cnt++;
    file->flag &= ~EOFSEEN;
    return ch & 0xff;
}

unsigned fwrite(const void *buffer, unsigned size, unsigned count, iobuf *file)
{
    if (size == 0 || count == 0)
        return 0;
    ssize_t wrote = write(file->file, buffer, (size_t)size * count);
    if (wrote < 0) {
        file->flag |= ERRSEEN;
        return 0;
    }
    return (unsigned)wrote / size;
}

int fclose(iobuf *file)
{
    int result = close(file->file);
    free_own_buffer(file);
    free(file);
    return result == 0 ? 0 : -1;
}

/* The classification masks of the MSVC C runtime. */
enum { UPPER = 1, LOWER = 2, DIGIT = 4, SPACE = 8, PUNCT = 16, CONTROL = 32, BLANK = 64, HEX = 128, ALPHA = 256 };

typedef struct { unsigned long hand; unsigned page; const short *table; int delfl; } Ctypevec;
typedef struct { unsigned long hand; unsigned page; } Cvtvec;

/* A fresh table of the C locale's classes for the 256 chars, to be freed by its owner (delfl 1). */
Ctypevec _Getctype(void)
{
    short *table = calloc(256, sizeof *table);
    for (int ch = 0; ch < 128; ch++) {
        short mask = 0;
        if (ch >= 'A' && ch <= 'Z') mask |= UPPER | ALPHA;
        if (ch >= 'a' && ch <= 'z') mask |= LOWER | ALPHA;
        if (ch >= '0' && ch <= '9') mask |= DIGIT | HEX;
        if ((ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F')) mask |= HEX;
        if (ch == ' ' || (ch >= 9 && ch <= 13)) mask |= SPACE;
        if (ch == ' ' || ch == '\t') mask |= BLANK;
        if (ch < 32 || ch == 127) mask |= CONTROL;
        if (ch > 32 && ch < 127 && !(mask & (ALPHA | DIGIT))) mask |= PUNCT;
        table[ch] = mask;
    }
    Ctypevec ctype = { 0, 0, table, 1 };
    return ctype;
}

Cvtvec _Getcvt(void)
{
    Cvtvec cvt = { 0, 0 };
    return cvt;
}

int _Tolower(int ch, const Ctypevec *ctype)
{
    const short *table = ctype ? ctype->table : NULL;
    int upper = table ? (ch >= 0 && ch < 256 && (table[ch] & UPPER)) : (ch >= 'A' && ch <= 'Z');
    return upper ? ch + ('a' - 'A') : ch;
}

int _Toupper(int ch, const Ctypevec *ctype)
{
    const short *table = ctype ? ctype->table : NULL;
    int lower = table ? (ch >= 0 && ch < 256 && (table[ch] & LOWER)) : (ch >= 'a' && ch <= 'z');
    return lower ? ch - ('a' - 'A') : ch;
}
