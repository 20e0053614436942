/*
 * Test stand-in, built for the tests on Linux only: the print spooler calls and the board's USB
 * port DLL calls that NativeMethods declares, with no printer or board behind them. The tests'
 * build compiles it twice, as libwinspool.drv.so and as libLMPrinterPort.so, so each copy counts
 * its own handles. The fake_ functions let a test attach the board and make spooler writes fail.
 */
#include <stdint.h>

static int attached;
static int fail_writes;
static int open_handles;
static intptr_t next_handle = 0x100;

void fake_attach(int value) { attached = value; }
void fake_fail_writes(int value) { fail_writes = value; }
int fake_open_handles(void) { return open_handles; }

static intptr_t open_handle(void)
{
    if (!attached)
    {
        return 0;
    }
    open_handles++;
    return next_handle++;
}

int OpenPrinterW(const void *name, intptr_t *handle, void *defaults)
{
    *handle = open_handle();
    return *handle != 0;
}

int ClosePrinter(intptr_t handle)
{
    open_handles--;
    return 1;
}

int StartDocPrinterW(intptr_t handle, int level, const void *docInfo)
{
    return 1;
}

int WritePrinter(intptr_t handle, const void *data, int size, int *written)
{
    *written = fail_writes ? 0 : size;
    return !fail_writes;
}

int EndDocPrinter(intptr_t handle)
{
    return 1;
}

intptr_t brOpenLMPrinterPort(const void *name)
{
    return open_handle();
}

int brCloseLMPrinter(intptr_t handle)
{
    open_handles--;
    return 1;
}

/* No reply is ever pending. */
unsigned int brReadPort(intptr_t handle, void *buffer, unsigned int size, int *read)
{
    *read = 0;
    return 1;
}
