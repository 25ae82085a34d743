/*
 * Stand-in helper for the customer display: an LD_PRELOAD shim that lets Mono's SerialPort
 * open a pseudo-terminal (the display stand-in's socat pty) as if it were a serial port.
 *
 * A pty has no modem lines, so the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC)
 * fail with ENOTTY or EINVAL, and Mono then refuses the port ("Inappropriate ioctl for
 * device"). When the real ioctl fails that way on a terminal, this shim succeeds instead: it
 * keeps DTR/RTS as the caller set them and always reports DSR, CTS and CD as raised.
 * Every other call goes to the real ioctl unchanged.
 *
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 * Use:   LD_PRELOAD=/path/ptyshim.so mono program.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int lines = TIOCM_DTR | TIOCM_RTS; /* DTR/RTS as last set by the caller */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == 0 || (errno != ENOTTY && errno != EINVAL) || !isatty(fd))
        return rc;

    switch (request)
    {
    case TIOCMGET:
        *(int *)arg = lines | TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    case TIOCMSET:
        lines = *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIS:
        lines |= *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        lines &= ~(*(int *)arg & (TIOCM_DTR | TIOCM_RTS));
        return 0;
    }
    return rc;
}
