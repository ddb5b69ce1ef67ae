/*
 * ptyfix: LD_PRELOAD shim used with the TV board stand-in (stubs/TVBoard) to run and
 * test the tool without hardware. It is not part of the tool.
 *
 * Mono's SerialPort.Open() reads and sets the modem control lines (TIOCMGET, TIOCMSET,
 * TIOCMBIS, TIOCMBIC). A pseudo-terminal has no modem lines, so those ioctl calls fail
 * with ENOTTY and Open() throws "Inappropriate ioctl for device". This shim passes every
 * ioctl to the real one and, only for those four requests failing with ENOTTY, reports
 * success instead (TIOCMGET reports no lines set). Real serial ports are not affected.
 *
 * Build: gcc -shared -fPIC -O2 -o stubs/ptyfix/ptyfix.so stubs/ptyfix/ptyfix.c -ldl
 * Use:   LD_PRELOAD=/path/to/ptyfix.so mono Program.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

typedef int (*ioctl_fn)(int, unsigned long, ...);

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_fn real_ioctl;
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
    {
        real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");
        if (!real_ioctl)
        {
            errno = ENOSYS;
            return -1;
        }
    }

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY)
    {
        switch (request)
        {
        case TIOCMGET:
            if (arg)
                *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return rc;
}
