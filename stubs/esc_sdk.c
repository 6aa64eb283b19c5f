/*
 * stubs/esc_sdk.c: a working replacement for the printer maker's native library ESC_SDK, which
 * can't be had here. It is built by stubs/Makefile into libESC_SDK.so and does the library's work
 * as ../shared/esc-sdk.md fixes it: each call is checked, turned into ESC/POS command bytes and
 * written to the printer's port, the device named by ESC_SDK_<port> (ESC_SDK_USB for "USB").
 */
#include <errno.h>
#include <fcntl.h>
#include <iconv.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define E_SUCCESS 0
#define E_INVALID_PARAMETER -1
#define E_PORT -2
#define E_FILE -3
#define E_NO_REPLY -4
#define E_BAD_HANDLE -6

#define SLOTS 16

struct printer {
    int live;
    int fd;               /* the open port, -1 when closed */
    const char *encoding; /* what text is converted into */
};

/* Slot 0 stays unused, so that every handle is a small positive number. */
static struct printer slots[SLOTS + 1];

static struct printer *get(int h)
{
    return h >= 1 && h <= SLOTS && slots[h].live ? &slots[h] : NULL;
}

static int u16len(const uint16_t *s)
{
    int n = 0;
    while (s[n])
        n++;
    return n;
}

/* A growing byte buffer in which one command is built whole before it is sent. */
struct buf {
    unsigned char *p;
    size_t n, cap;
};

static void put(struct buf *b, const void *d, size_t n)
{
    if (b->n + n > b->cap) {
        b->cap = (b->n + n) * 2 + 64;
        b->p = realloc(b->p, b->cap);
    }
    memcpy(b->p + b->n, d, n);
    b->n += n;
}

/* Appends count bytes, given as ints. */
static void putv(struct buf *b, int count, ...)
{
    va_list ap;
    va_start(ap, count);
    while (count-- > 0) {
        unsigned char c = (unsigned char)va_arg(ap, int);
        put(b, &c, 1);
    }
    va_end(ap);
}

/* The one write path: the whole command with one write(). */
static int out(struct printer *p, const void *d, size_t n)
{
    const unsigned char *c = d;
    if (p->fd < 0)
        return E_PORT;
    while (n > 0) {
        ssize_t w = write(p->fd, c, n);
        if (w < 0 && errno == EINTR)
            continue;
        if (w <= 0)
            return E_PORT;
        c += w;
        n -= (size_t)w;
    }
    return E_SUCCESS;
}

static int send_buf(struct printer *p, struct buf *b)
{
    int r = out(p, b->p, b->n);
    free(b->p);
    return r;
}

/* Converts a zero-terminated UTF-16LE string into the encoding given; -1 when it can't. */
static int convert(const uint16_t *s, const char *to, struct buf *b)
{
    iconv_t cd = iconv_open(to, "UTF-16LE");
    char chunk[256];
    char *in = (char *)s;
    size_t left = (size_t)u16len(s) * 2;
    int r = 0;
    if (cd == (iconv_t)-1)
        return E_INVALID_PARAMETER;
    while (left > 0 && r == 0) {
        char *o = chunk;
        size_t room = sizeof chunk;
        if (iconv(cd, &in, &left, &o, &room) == (size_t)-1 && errno != E2BIG)
            r = E_INVALID_PARAMETER;
        put(b, chunk, sizeof chunk - room);
    }
    iconv_close(cd);
    return r;
}

int PrinterCreator(void *printer, const uint16_t *model)
{
    int h;
    if (!printer || !model || !model[0])
        return E_INVALID_PARAMETER;
    for (h = 1; h <= SLOTS; h++) {
        if (!slots[h].live) {
            slots[h].live = 1;
            slots[h].fd = -1;
            slots[h].encoding = "GB18030";
            *(int *)printer = h;
            return E_SUCCESS;
        }
    }
    return E_INVALID_PARAMETER;
}

int PrinterDestroy(int h)
{
    struct printer *p = get(h);
    if (!p)
        return E_BAD_HANDLE;
    if (p->fd >= 0)
        close(p->fd);
    p->live = 0;
    p->fd = -1;
    return E_SUCCESS;
}

int PortOpen(int h, const uint16_t *setting)
{
    struct printer *p = get(h);
    char name[80] = "ESC_SDK_";
    size_t n = strlen(name);
    const char *path;
    int i;
    if (!p)
        return E_BAD_HANDLE;
    if (!setting)
        return E_INVALID_PARAMETER;
    /* The part before "://" names the setting: "USB" and "USB://" both read ESC_SDK_USB. */
    for (i = 0; setting[i] && !(setting[i] == ':' && setting[i + 1] == '/' && setting[i + 2] == '/'); i++) {
        if (setting[i] > 127 || n + 1 >= sizeof name)
            return E_INVALID_PARAMETER;
        name[n++] = (char)setting[i];
    }
    name[n] = 0;
    path = getenv(name);
    if (!path || !path[0])
        return E_PORT;
    if (p->fd >= 0)
        close(p->fd);
    p->fd = open(path, O_RDWR | O_APPEND | O_NOCTTY);
    return p->fd < 0 ? E_PORT : E_SUCCESS;
}

int PortClose(int h)
{
    struct printer *p = get(h);
    if (!p)
        return E_BAD_HANDLE;
    if (p->fd < 0)
        return E_PORT;
    close(p->fd);
    p->fd = -1;
    return E_SUCCESS;
}
