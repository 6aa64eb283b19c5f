/*
 * stubs/esc_sdk.c: a working replacement for the printer maker's native library ESC_SDK, which
 * can't be had here. It is built by stubs/Makefile into libESC_SDK.so and does the library's work
 * as ../shared/esc-sdk.md fixes it: each call is checked, turned into ESC/POS command bytes and
 * written to the printer's port, the device named by ESC_SDK_<port> (ESC_SDK_USB for "USB").
 */
#include <errno.h>
#include <fcntl.h>
#include <iconv.h>
#include <poll.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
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

/* Sends the count bytes given, checked by the caller, as one command. */
static int cmd(int h, int count, ...)
{
    struct printer *p = get(h);
    unsigned char d[16];
    va_list ap;
    int i;
    if (!p)
        return E_BAD_HANDLE;
    va_start(ap, count);
    for (i = 0; i < count; i++)
        d[i] = (unsigned char)va_arg(ap, int);
    va_end(ap);
    return out(p, d, (size_t)count);
}

#define IN(v, lo, hi) ((v) >= (lo) && (v) <= (hi))
#define CHECK(ok) do { if (!get(h)) return E_BAD_HANDLE; if (!(ok)) return E_INVALID_PARAMETER; } while (0)

/* Appends the text in the handle's current encoding and sends the whole command. */
static int send_text(struct printer *p, struct buf *b, const uint16_t *text)
{
    if (convert(text, p->encoding, b)) {
        free(b->p);
        return E_INVALID_PARAMETER;
    }
    return send_buf(p, b);
}

int PrinterInitialize(int h)
{
    int r = cmd(h, 2, 27, '@');
    if (r == E_SUCCESS)
        get(h)->encoding = "GB18030";
    return r;
}

int FeedLine(int h, int n)
{
    CHECK(IN(n, 0, 255));
    return cmd(h, 3, 27, 'd', n);
}

int SetAlign(int h, int a)
{
    CHECK(IN(a, 0, 2));
    return cmd(h, 3, 27, 'a', a);
}

int PrintText(int h, const uint16_t *text, int align, int attr, int size)
{
    struct buf b = {0};
    CHECK(text && IN(align, 0, 2) && IN(attr, 0, 7) && IN(size, 0, 0x77) && (size & 0x0f) <= 7);
    putv(&b, 15, 27, 'a', align, 27, 'E', attr & 1, 27, '-', attr & 2 ? 1 : 0,
         29, 'B', attr & 4 ? 1 : 0, 29, '!', size);
    return send_text(get(h), &b, text);
}

int PrintTextS(int h, const uint16_t *text)
{
    struct buf b = {0};
    CHECK(text);
    return send_text(get(h), &b, text);
}

int SetTextBold(int h, int bold)
{
    CHECK(IN(bold, 0, 1));
    return cmd(h, 3, 27, 'E', bold);
}

int SetTextFont(int h, int font)
{
    CHECK(IN(font, 0, 1));
    return cmd(h, 3, 27, 'M', font);
}

int SetCodePage(int h, int cp, int type)
{
    static const struct { int cp; const char *encoding; } pages[] = {
        {0, "CP437//TRANSLIT"}, {2, "CP850//TRANSLIT"}, {16, "CP1252//TRANSLIT"},
        {17, "CP866//TRANSLIT"}, {19, "CP858//TRANSLIT"},
    };
    const char *encoding = NULL;
    size_t i;
    int r;
    for (i = 0; i < sizeof pages / sizeof pages[0]; i++)
        if (pages[i].cp == cp)
            encoding = pages[i].encoding;
    CHECK(type == 1 || (type == 0 && encoding));
    r = type == 1 ? cmd(h, 2, 28, '&') : cmd(h, 5, 28, '.', 27, 't', cp);
    if (r == E_SUCCESS)
        get(h)->encoding = type == 1 ? "GB18030" : encoding;
    return r;
}

int SetInternationalCharacter(int h, int n)
{
    CHECK(IN(n, 0, 17));
    return cmd(h, 3, 27, 'R', n);
}

int SetHorizontalAndVerticalMotionUnits(int h, int x, int y)
{
    CHECK(IN(x, 0, 255) && IN(y, 0, 255));
    return cmd(h, 4, 29, 'P', x, y);
}

int SetPrintSpeed(int h, int speed)
{
    CHECK(IN(speed, 1, 9));
    return cmd(h, 7, 29, '(', 'K', 2, 0, 50, speed);
}

int PrintBarCode(int h, int type, const uint16_t *data, int w, int height, int align, int hri)
{
    struct buf b = {0};
    int i, n = data ? u16len(data) : 0;
    CHECK(IN(type, 65, 73) && IN(w, 2, 6) && IN(height, 1, 255) && IN(align, 0, 2) && IN(hri, 0, 3) && IN(n, 1, 255));
    for (i = 0; i < n; i++)
        if (data[i] > 127)
            return E_INVALID_PARAMETER;
    putv(&b, 14, 27, 'a', align, 29, 'w', w, 29, 'h', height, 29, 'H', hri, 29, 'k');
    putv(&b, 2, type, n);
    for (i = 0; i < n; i++)
        putv(&b, 1, data[i]);
    return send_buf(get(h), &b);
}

/* The QR code's GS ( k sequence for data of n bytes: model 2, module size w, error level err. */
static void qr(struct buf *b, const void *data, int n, int w, int err)
{
    putv(b, 9, 29, '(', 'k', 4, 0, 49, 65, 50, 0);
    putv(b, 8, 29, '(', 'k', 3, 0, 49, 67, w);
    putv(b, 8, 29, '(', 'k', 3, 0, 49, 69, err);
    putv(b, 8, 29, '(', 'k', (n + 3) & 255, (n + 3) >> 8, 49, 80, 48);
    put(b, data, (size_t)n);
    putv(b, 8, 29, '(', 'k', 3, 0, 49, 81, 48);
}

int PrintSymbol(int h, int type, const uint16_t *data, int err, int w, int height, int align)
{
    struct buf b = {0}, d = {0};
    CHECK(data && ((type == 101 && IN(err, 48, 51) && IN(w, 1, 16)) ||
                   (type == 100 && IN(err, 48, 56) && IN(w, 2, 8) && IN(height, 2, 8))));
    if (convert(data, get(h)->encoding, &d) || d.n + 3 > 65535) {
        free(d.p);
        return E_INVALID_PARAMETER;
    }
    putv(&b, 3, 27, 'a', align);
    if (type == 101) {
        qr(&b, d.p, (int)d.n, w, err);
    } else {
        putv(&b, 8, 29, '(', 'k', 3, 0, 48, 67, w);
        putv(&b, 8, 29, '(', 'k', 3, 0, 48, 68, height);
        putv(&b, 9, 29, '(', 'k', 4, 0, 48, 69, 48, err);
        putv(&b, 8, 29, '(', 'k', (int)(d.n + 3) & 255, (int)(d.n + 3) >> 8, 48, 80, 48);
        put(&b, d.p, d.n);
        putv(&b, 8, 29, '(', 'k', 3, 0, 48, 81, 48);
    }
    free(d.p);
    return send_buf(get(h), &b);
}

/* The smallest QR version (1..10) whose byte capacity at level L holds n bytes. */
static int qr_version(int n)
{
    static const int capacity[] = {17, 32, 53, 78, 106, 134, 154, 192, 230, 271};
    int v = 1;
    while (capacity[v - 1] < n)
        v++;
    return v;
}

int PrintTwoQRCode(int h, const char *d1, int w1, int x1, int y1, const char *d2, int w2, int x2, int y2)
{
    struct buf b = {0};
    int n1 = d1 ? (int)strlen(d1) : 0, n2 = d2 ? (int)strlen(d2) : 0, h1, h2, height;
    CHECK(IN(n1, 1, 271) && IN(n2, 1, 271) && IN(w1, 1, 16) && IN(w2, 1, 16) &&
          IN(x1, 0, 65535) && IN(y1, 0, 65535) && IN(x2, 0, 65535) && IN(y2, 0, 65535));
    h1 = y1 + (17 + 4 * qr_version(n1)) * w1;
    h2 = y2 + (17 + 4 * qr_version(n2)) * w2;
    height = h1 > h2 ? h1 : h2;
    if (height > 65535)
        return E_INVALID_PARAMETER;
    putv(&b, 12, 27, 'L', 27, 'W', 0, 0, 0, 0, 576 & 255, 576 >> 8, height & 255, height >> 8);
    putv(&b, 8, 27, '$', x1 & 255, x1 >> 8, 29, '$', y1 & 255, y1 >> 8);
    qr(&b, d1, n1, w1, 48);
    putv(&b, 8, 27, '$', x2 & 255, x2 >> 8, 29, '$', y2 & 255, y2 >> 8);
    qr(&b, d2, n2, w2, 48);
    putv(&b, 1, 12);
    return send_buf(get(h), &b);
}

int SelectPageMode(int h)
{
    return cmd(h, 2, 27, 'L');
}

int SelectStandardMode(int h)
{
    return cmd(h, 2, 27, 'S');
}

int SetPrintAreaInPageMode(int h, int x, int y, int w, int height)
{
    CHECK(IN(x, 0, 65535) && IN(y, 0, 65535) && IN(w, 1, 65535) && IN(height, 1, 65535));
    return cmd(h, 10, 27, 'W', x & 255, x >> 8, y & 255, y >> 8, w & 255, w >> 8, height & 255, height >> 8);
}

int SelectPrintDirectionInPageMode(int h, int d)
{
    CHECK(IN(d, 0, 3));
    return cmd(h, 3, 27, 'T', d);
}

int SetAbsolutePrintPosition(int h, int pos)
{
    CHECK(IN(pos, 0, 65535));
    return cmd(h, 4, 27, '$', pos & 255, pos >> 8);
}

int SetAbsoluteVerticalPrintPositionInPageMode(int h, int pos)
{
    CHECK(IN(pos, 0, 65535));
    return cmd(h, 4, 29, '$', pos & 255, pos >> 8);
}

int PrintDataInPageMode(int h)
{
    return cmd(h, 2, 27, 12);
}

int PrintAndReturnStandardMode(int h)
{
    return cmd(h, 1, 12);
}

int CancelPrintDataInPageMode(int h)
{
    return cmd(h, 1, 24);
}

int PositionNextLabel(int h)
{
    return cmd(h, 2, 29, 12);
}

/* A BMP file read into dots: dot[y * w + x] is 1 where the pixel is black, rows top to bottom. */
struct image {
    int w, h;
    unsigned char *dot;
};

static uint32_t le(const unsigned char *p, int n)
{
    uint32_t v = 0;
    while (n-- > 0)
        v = v << 8 | p[n];
    return v;
}

static int black(const unsigned char *bgr)
{
    return (299 * bgr[2] + 587 * bgr[1] + 114 * bgr[0]) / 1000 < 128;
}

/* Reads an uncompressed BMP of 1, 8, 24 or 32 bits a pixel; E_FILE for anything else. */
static int load_bmp(const uint16_t *path, struct image *im)
{
    struct buf name = {0}, f = {0};
    unsigned char chunk[4096], *d;
    size_t got;
    long w, h, bpp, stride, palette, colours, x, y;
    FILE *fp = NULL;
    int r = E_FILE;
    im->dot = NULL;
    if (path && convert(path, "UTF-8", &name) == 0) {
        put(&name, "", 1);
        fp = fopen((char *)name.p, "rb");
    }
    free(name.p);
    if (!fp)
        return E_FILE;
    while ((got = fread(chunk, 1, sizeof chunk, fp)) > 0)
        put(&f, chunk, got);
    fclose(fp);
    d = f.p;
    if (f.n < 54 || d[0] != 'B' || d[1] != 'M' || le(d + 30, 4) != 0)
        goto done;
    w = (int32_t)le(d + 18, 4);
    h = (int32_t)le(d + 22, 4);
    bpp = le(d + 28, 2);
    colours = le(d + 46, 4) ? (long)le(d + 46, 4) : 1L << (bpp < 16 ? bpp : 0);
    palette = 14 + (long)le(d + 14, 4);
    stride = (w * bpp + 31) / 32 * 4;
    if ((bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32) || w < 1 || w > 65535 || h == 0 || h < -65535 || h > 65535 ||
        (long)le(d + 10, 4) + stride * labs(h) > (long)f.n || (bpp <= 8 && palette + 4 * colours > (long)f.n))
        goto done;
    im->w = (int)w;
    im->h = (int)labs(h);
    im->dot = malloc((size_t)(im->w * im->h));
    for (y = 0; y < im->h; y++) {
        const unsigned char *row = d + le(d + 10, 4) + stride * (h > 0 ? im->h - 1 - y : y);
        for (x = 0; x < w; x++) {
            const unsigned char *px = row + x * bpp / 8;
            long i = bpp == 1 ? (row[x / 8] >> (7 - x % 8)) & 1 : bpp == 8 ? row[x] : -1;
            if (i >= colours) {
                free(im->dot);
                im->dot = NULL;
                goto done;
            }
            im->dot[y * w + x] = (unsigned char)black(i < 0 ? px : d + palette + 4 * i);
        }
    }
    r = E_SUCCESS;
done:
    free(f.p);
    return r;
}

/* Raster data of every step-th pixel and row: rows top to bottom, most significant bit leftmost. */
static void raster(const struct image *im, int step, struct buf *b, int *w, int *h)
{
    int x, y;
    *w = (im->w + step - 1) / step;
    *h = (im->h + step - 1) / step;
    for (y = 0; y < *h; y++) {
        for (x = 0; x < *w; x += 8) {
            unsigned char c = 0;
            int k;
            for (k = 0; k < 8 && x + k < *w; k++)
                c |= (unsigned char)(im->dot[y * step * im->w + (x + k) * step] << (7 - k));
            put(b, &c, 1);
        }
    }
}

/* Fills in xL xH yL yH at at. */
static void set_xy(unsigned char *at, int x, int y)
{
    at[0] = (unsigned char)(x & 255);
    at[1] = (unsigned char)(x >> 8);
    at[2] = (unsigned char)(y & 255);
    at[3] = (unsigned char)(y >> 8);
}

int PrintImage(int h, const uint16_t *path, int scale)
{
    struct image im;
    struct buf b = {0};
    int w, height, r;
    CHECK(IN(scale, 0, 2));
    r = load_bmp(path, &im);
    if (r)
        return r;
    putv(&b, 8, 29, 'v', '0', scale == 2 ? 3 : 0, 0, 0, 0, 0);
    raster(&im, scale == 1 ? 2 : 1, &b, &w, &height);
    free(im.dot);
    set_xy(b.p + 4, (w + 7) / 8, height);
    return send_buf(get(h), &b);
}

/* Column data: width and height padded to multiples of 8, column by column from the left, each
 * column's bytes from the top, most significant bit topmost. */
static void columns(const struct image *im, struct buf *b)
{
    int x, y, k;
    for (x = 0; x < (im->w + 7) / 8 * 8; x++) {
        for (y = 0; y < im->h; y += 8) {
            unsigned char c = 0;
            for (k = 0; k < 8 && y + k < im->h && x < im->w; k++)
                c |= (unsigned char)(im->dot[(y + k) * im->w + x] << (7 - k));
            put(b, &c, 1);
        }
    }
}

/* GS 8 L p1..p4, then head with x and y in dots filled in at head[6..9], then the raster. */
static int define_raster(int h, const uint16_t *path, unsigned char *head, int headlen)
{
    struct image im;
    struct buf b = {0}, r = {0};
    int w, height, p, e;
    if (!get(h))
        return E_BAD_HANDLE;
    e = load_bmp(path, &im);
    if (e)
        return e;
    raster(&im, 1, &r, &w, &height);
    free(im.dot);
    set_xy(head + 6, w, height);
    p = headlen + (int)r.n;
    putv(&b, 7, 29, '8', 'L', p & 255, p >> 8 & 255, p >> 16 & 255, p >> 24 & 255);
    put(&b, head, (size_t)headlen);
    put(&b, r.p, r.n);
    free(r.p);
    return send_buf(get(h), &b);
}

static int define_keyed(int h, const uint16_t *path, int fn, int kc1, int kc2)
{
    unsigned char head[] = {48, (unsigned char)fn, 48, (unsigned char)kc1, (unsigned char)kc2, 1, 0, 0, 0, 0, 49};
    CHECK(IN(kc1, 32, 126) && IN(kc2, 32, 126));
    return define_raster(h, path, head, sizeof head);
}

static int print_keyed(int h, int fn, int kc1, int kc2)
{
    CHECK(IN(kc1, 32, 126) && IN(kc2, 32, 126));
    return cmd(h, 11, 29, '(', 'L', 6, 0, 48, fn, kc1, kc2, 1, 1);
}

int DefineNVImage(int h, const uint16_t *path, unsigned char kc1, unsigned char kc2)
{
    return define_keyed(h, path, 67, kc1, kc2);
}

int PrintNVImage(int h, unsigned char kc1, unsigned char kc2)
{
    return print_keyed(h, 69, kc1, kc2);
}

int DefineDownloadedImage(int h, const uint16_t *path, unsigned char kc1, unsigned char kc2)
{
    return define_keyed(h, path, 83, kc1, kc2);
}

int PrintDownloadedImage(int h, unsigned char kc1, unsigned char kc2)
{
    return print_keyed(h, 85, kc1, kc2);
}

int DefineBufferedImage(int h, const uint16_t *path)
{
    unsigned char head[] = {48, 112, 48, 1, 1, 49, 0, 0, 0, 0};
    return define_raster(h, path, head, sizeof head);
}

int PrintBufferedImage(int h)
{
    return cmd(h, 7, 29, '(', 'L', 2, 0, 48, 50);
}

int DeleteAllNVImages(int h)
{
    return cmd(h, 10, 29, '(', 'L', 5, 0, 48, 65, 67, 76, 82);
}

int DefineNVImageCompatible(int h, const uint16_t **paths, int n)
{
    struct buf b = {0};
    int i;
    CHECK(paths && IN(n, 1, 255));
    putv(&b, 3, 28, 'q', n);
    for (i = 0; i < n; i++) {
        struct image im;
        int x, y;
        if (load_bmp(paths[i], &im)) {
            free(b.p);
            return E_FILE;
        }
        x = (im.w + 7) / 8;
        y = (im.h + 7) / 8;
        putv(&b, 4, x & 255, x >> 8, y & 255, y >> 8);
        columns(&im, &b);
        free(im.dot);
    }
    return send_buf(get(h), &b);
}

int PrintNVImageCompatible(int h, int no, int scale)
{
    CHECK(IN(no, 1, 255) && (scale == 0 || scale == 2));
    return cmd(h, 4, 28, 'p', no, scale == 2 ? 3 : 0);
}

int DefineDownloadedImageCompatible(int h, const uint16_t *path)
{
    struct image im;
    struct buf b = {0};
    int x, y, r;
    if (!get(h))
        return E_BAD_HANDLE;
    r = load_bmp(path, &im);
    if (r)
        return r;
    x = (im.w + 7) / 8;
    y = (im.h + 7) / 8;
    if (x > 255 || y > 48 || x * y > 1536) {
        free(im.dot);
        return E_INVALID_PARAMETER;
    }
    putv(&b, 4, 29, '*', x, y);
    columns(&im, &b);
    free(im.dot);
    return send_buf(get(h), &b);
}

int PrintDownloadedImageCompatible(int h, int scale)
{
    CHECK(scale == 0 || scale == 2);
    return cmd(h, 3, 29, '/', scale == 2 ? 3 : 0);
}

int CutPaper(int h, int mode, int feed)
{
    CHECK(IN(mode, 0, 1) && IN(feed, 0, 255));
    return cmd(h, 4, 29, 'V', mode ? 66 : 65, feed);
}

int OpenCashDrawer(int h, int pin, int on, int off)
{
    CHECK(IN(pin, 0, 1) && IN(on / 2, 0, 255) && IN(off / 2, 0, 255) && on >= 0 && off >= 0);
    return cmd(h, 5, 27, 'p', pin, on / 2, off / 2);
}

int SetBuzzer(int h, int enable)
{
    CHECK(IN(enable, 0, 1));
    return cmd(h, 4, 27, 'B', enable, enable);
}

int ClearBuffer(int h)
{
    return cmd(h, 10, 16, 20, 8, 1, 3, 20, 1, 6, 2, 8);
}

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000;
}

/* Reads up to n reply bytes, waiting at most 1 s for each; stops early after a zero byte when
 * to_zero is set. Returns how many came. A signal (the runtime's garbage collector sends them)
 * only resumes the wait, for what is left of the second. */
static int reply(struct printer *p, unsigned char *r, int n, int to_zero)
{
    int got = 0;
    while (got < n) {
        struct pollfd pfd = {p->fd, POLLIN, 0};
        long left = 1000, until = now_ms() + left;
        int ready;
        while ((ready = poll(&pfd, 1, (int)left)) < 0 && errno == EINTR && (left = until - now_ms()) > 0)
            ;
        if (ready <= 0 || read(p->fd, r + got, 1) != 1)
            break;
        if (r[got++] == 0 && to_zero)
            break;
    }
    return got;
}

/* Discards stale input, then sends a request. */
static int request(struct printer *p, const void *d, size_t n)
{
    tcflush(p->fd, TCIFLUSH);
    return out(p, d, n);
}

/* DLE EOT n: one status byte into b. */
static int status(struct printer *p, int n, unsigned char *b)
{
    unsigned char q[3] = {16, 4, (unsigned char)n};
    int r = request(p, q, 3);
    return r ? r : reply(p, b, 1, 0) == 1 ? E_SUCCESS : E_NO_REPLY;
}

int GetPrinterState(int h, uint32_t *state)
{
    struct printer *p = get(h);
    uint32_t s = 0;
    int n, r;
    if (!p)
        return E_BAD_HANDLE;
    if (!state)
        return E_INVALID_PARAMETER;
    for (n = 1; n <= 4; n++) {
        unsigned char b;
        if ((r = status(p, n, &b)))
            return r;
        s |= (uint32_t)b << (8 * (n - 1));
    }
    *state = s;
    return E_SUCCESS;
}

int GetCashDrawerState(int h, int *drawer)
{
    struct printer *p = get(h);
    unsigned char b;
    int r;
    if (!p)
        return E_BAD_HANDLE;
    if (!drawer)
        return E_INVALID_PARAMETER;
    if ((r = status(p, 1, &b)))
        return r;
    drawer[0] = b >> 2 & 1;
    return E_SUCCESS;
}

int GetFirmwareVersion(int h, int *version, int len)
{
    struct printer *p = get(h);
    unsigned char q[3] = {29, 'I', 65}, b[64];
    int r, n, i, k = 0;
    if (!p)
        return E_BAD_HANDLE;
    if (!version || len < 1)
        return E_INVALID_PARAMETER;
    if ((r = request(p, q, 3)))
        return r;
    n = reply(p, b, sizeof b, 1);
    if (n < 2 || b[0] != 95 || b[n - 1] != 0)
        return E_NO_REPLY;
    /* The numbers in the text, in order: "2.01" gives 2, 1. */
    for (i = 1; i < n && k < len; i++) {
        if (b[i] >= '0' && b[i] <= '9') {
            int v = 0;
            while (b[i] >= '0' && b[i] <= '9')
                v = v * 10 + b[i++] - '0';
            version[k++] = v;
        }
    }
    return E_SUCCESS;
}

int DirectIO(int h, const unsigned char *w, int wn, unsigned char *rd, int rn, int *got)
{
    struct printer *p = get(h);
    int r;
    if (!p)
        return E_BAD_HANDLE;
    if (wn < 0 || rn < 0 || (wn > 0 && !w) || (rn > 0 && !rd) || !got)
        return E_INVALID_PARAMETER;
    if ((r = request(p, w, (size_t)wn)))
        return r;
    *got = rn > 0 ? reply(p, rd, rn, 0) : 0;
    return rn > 0 && *got == 0 ? E_NO_REPLY : E_SUCCESS;
}
