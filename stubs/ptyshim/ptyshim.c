/*
 * Stands in for the modem lines of a real RS232 port. A pseudo-terminal has no DTR/RTS/CTS/DSR/CD
 * lines, so the kernel refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it, and Mono's SerialPort
 * (libMonoPosixHelper) fails to open the port. Preloaded (LD_PRELOAD=.../ptyshim.so), this passes
 * every ioctl through and, when a modem-line ioctl fails on a terminal, answers it from a line state
 * kept per descriptor (CTS, DSR and CD raised, as a display attached by a full cable would).
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FDS 1024

static int lines[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc, *bits;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    rc = real_ioctl(fd, request, arg);
    if (rc == 0 || fd < 0 || fd >= MAX_FDS || !isatty(fd))
        return rc;
    if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
        return rc;

    bits = (int *)arg;
    if (!bits) {
        errno = EFAULT;
        return -1;
    }
    switch (request) {
    case TIOCMGET: *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
    case TIOCMSET: lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIS: lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIC: lines[fd] &= ~*bits; break;
    }
    return 0;
}
