/* Stand-in shim, preloaded into the program and the tests (LD_PRELOAD): Mono 6.8's
 * SerialPort.Open reads and sets the modem lines (RTS, DTR) with ioctl, and a pseudo-terminal
 * answers those with ENOTTY. On a pty this makes the four modem-line requests succeed, with
 * the lines kept per descriptor; every other ioctl goes to the C library unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>
#include <termios.h>

static int modem_lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
    {
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    }
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < 1024 && arg != NULL)
    {
        struct termios attributes;
        if (tcgetattr(fd, &attributes) != 0)
        {
            return result;
        }
        int *lines = (int *)arg;
        switch (request)
        {
        case TIOCMGET: *lines = modem_lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
        case TIOCMSET: modem_lines[fd] = *lines; return 0;
        case TIOCMBIS: modem_lines[fd] |= *lines; return 0;
        case TIOCMBIC: modem_lines[fd] &= ~*lines; return 0;
        }
    }
    return result;
}
