/*
 * Stand-in for a serial port's UART on a pty (the one stubs/printer.py links as a serial device), so that Mono's
 * SerialPort opens it; stubs/run preloads this library (LD_PRELOAD). A pty has no modem lines and keeps no CS7 or
 * parity: for ptys this library keeps the RTS/DTR bits per descriptor and answers TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC,
 * accepts a tcsetattr that the pty refuses (applying the rest of it) and hands the set c_cflag back from tcgetattr.
 * Every other call goes to the C library unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAX_FD 1024

static int modem_lines[MAX_FD];
static tcflag_t set_cflag[MAX_FD];
static char has_cflag[MAX_FD];

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pty slaves have the major numbers 136 to 143 */
    return fd >= 0 && fd < MAX_FD && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 &&
           major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && is_pty(fd))
    {
        int *bits = arg;
        if (request == TIOCMGET)
            *bits = modem_lines[fd];
        else if (request == TIOCMSET)
            modem_lines[fd] = *bits;
        else if (request == TIOCMBIS)
            modem_lines[fd] |= *bits;
        else
            modem_lines[fd] &= ~*bits;
        return 0;
    }
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    return real(fd, request, arg);
}

int tcsetattr(int fd, int action, const struct termios *tio)
{
    static int (*real)(int, int, const struct termios *);
    int result;
    if (!real)
        real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    result = real(fd, action, tio);
    if (is_pty(fd))
    {
        if (result != 0 && errno == EINVAL)
        {
            struct termios eight_bits = *tio;
            eight_bits.c_cflag = (eight_bits.c_cflag & ~(CSIZE | PARENB | PARODD | CSTOPB)) | CS8;
            result = real(fd, action, &eight_bits);
        }
        if (result == 0)
        {
            set_cflag[fd] = tio->c_cflag;
            has_cflag[fd] = 1;
        }
    }
    return result;
}

int tcgetattr(int fd, struct termios *tio)
{
    static int (*real)(int, struct termios *);
    int result;
    if (!real)
        real = (int (*)(int, struct termios *))dlsym(RTLD_NEXT, "tcgetattr");
    result = real(fd, tio);
    if (result == 0 && is_pty(fd) && has_cflag[fd])
        tio->c_cflag = set_cflag[fd];
    return result;
}
