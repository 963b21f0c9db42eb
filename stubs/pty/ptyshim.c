/* Stand-in for a serial port's hardware, preloaded (LD_PRELOAD) into a program that opens a
 * pseudo-terminal with System.IO.Ports.SerialPort under Mono. A pty has no modem lines and
 * cannot hold a parity setting, so two calls that a real serial port answers fail on it:
 *  - the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) fail with ENOTTY: here they
 *    succeed, TIOCMGET reporting no line set;
 *  - tcsetattr fails with EINVAL when parity is asked for: here it succeeds, and tcgetattr on
 *    that descriptor hands the requested c_cflag back, as a port that took it would.
 * Every other call, and every call that succeeds for real, goes through unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

#define MAX_FDS 1024
static tcflag_t requested_cflag[MAX_FDS];
static char held[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}

int tcsetattr(int fd, int action, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    if (!real_tcsetattr)
        real_tcsetattr = dlsym(RTLD_NEXT, "tcsetattr");
    int r = real_tcsetattr(fd, action, t);
    if (fd >= 0 && fd < MAX_FDS) {
        if (r == 0) {
            held[fd] = 0;
        } else if (errno == EINVAL) {
            requested_cflag[fd] = t->c_cflag;
            held[fd] = 1;
            return 0;
        }
    }
    return r;
}

int tcgetattr(int fd, struct termios *t)
{
    static int (*real_tcgetattr)(int, struct termios *);
    if (!real_tcgetattr)
        real_tcgetattr = dlsym(RTLD_NEXT, "tcgetattr");
    int r = real_tcgetattr(fd, t);
    if (r == 0 && fd >= 0 && fd < MAX_FDS && held[fd])
        t->c_cflag = requested_cflag[fd];
    return r;
}
