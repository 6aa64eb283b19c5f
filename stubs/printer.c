/*
 * stubs/printer.c: a stand-in for the receipt printer itself, a device that can't be had here.
 * `printer DEVICE OUT` opens a pseudo-terminal in raw mode, links DEVICE to it, appends every byte
 * it receives to OUT and answers like a printer with paper and no error, as ../shared/esc-sdk.md
 * fixes it: DLE EOT 1 gets 18, plus 4 once an ESC p drawer kick came; DLE EOT 2, 3 and 4 get 18;
 * GS I 65 gets 95 "2.01" 0. It runs until it is ended.
 */
#define _DEFAULT_SOURCE
#define _XOPEN_SOURCE 600
#include <fcntl.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <termios.h>
#include <unistd.h>

static const char *device;

static void end(int sig)
{
    (void)sig;
    unlink(device);
    _exit(0);
}

int main(int argc, char **argv)
{
    unsigned char in[4096], prev[2] = {0, 0};
    struct termios t;
    int master, slave, out, kicked = 0;
    ssize_t n, i;
    if (argc != 3) {
        fprintf(stderr, "usage: %s DEVICE OUT\n", argv[0]);
        return 2;
    }
    device = argv[1];
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master))
        return perror("pseudo-terminal"), 1;
    /* Holding the slave open keeps the master readable while no client has it open. */
    slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    out = open(argv[2], O_WRONLY | O_CREAT | O_APPEND, 0644);
    if (slave < 0 || out < 0 || tcgetattr(slave, &t))
        return perror("open"), 1;
    cfmakeraw(&t);
    tcsetattr(slave, TCSANOW, &t);
    unlink(device);
    if (symlink(ptsname(master), device))
        return perror(device), 1;
    signal(SIGTERM, end);
    signal(SIGINT, end);
    while ((n = read(master, in, sizeof in)) > 0) {
        if (write(out, in, (size_t)n) != n)
            return perror(argv[2]), 1;
        for (i = 0; i < n; i++) {
            unsigned char c = in[i];
            if (prev[0] == 16 && prev[1] == 4 && c >= 1 && c <= 4) {
                unsigned char state = (unsigned char)(c == 1 && kicked ? 18 | 4 : 18);
                write(master, &state, 1);
            } else if (prev[0] == 29 && prev[1] == 'I' && c == 65) {
                write(master, "_2.01", 6);
            } else if (prev[1] == 27 && c == 'p') {
                kicked = 1;
            }
            prev[0] = prev[1];
            prev[1] = c;
        }
    }
    end(0);
    return 0;
}
