/*
 * Stand-in for the one call of the Windows print spooler (winspool.drv) that the configuration
 * program (part 002) makes: EnumPortsW at level 1, which lists the ports a printer can be
 * attached to. Built as libwinspool.drv.so, which Mono loads for "winspool.drv".
 *
 * The ports are the machine's serial and parallel devices under their Windows names:
 * /dev/ttySn is "COMn+1:" and /dev/lpn is "LPTn+1:". As on Windows, the caller first asks with
 * no buffer for the size it needs, then passes a buffer of that size. The PORT_INFO_1 records
 * hold pointers to UTF-16 names kept here (not in the caller's buffer) until the next call.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define MAX_PORTS 64

static uint16_t names[MAX_PORTS][16];
static int count;

static void add(const char *device, const char *windows, int n)
{
    char path[32], name[16];
    int i;
    snprintf(path, sizeof path, "/dev/%s%d", device, n);
    if (count == MAX_PORTS || access(path, F_OK) != 0)
        return;
    snprintf(name, sizeof name, "%s%d:", windows, n + 1);
    for (i = 0; name[i]; i++)
        names[count][i] = (uint16_t)name[i];
    names[count][i] = 0;
    count++;
}

int EnumPortsW(const uint16_t *server, uint32_t level, void *ports, uint32_t size,
               uint32_t *needed, uint32_t *returned)
{
    int n;
    (void)server;
    *needed = 0;
    *returned = 0;
    if (level != 1)
        return 0;
    count = 0;
    for (n = 0; n < 4; n++)
        add("lp", "LPT", n);
    for (n = 0; n < 32; n++)
        add("ttyS", "COM", n);
    *needed = (uint32_t)(count * sizeof(void *));
    if (ports == NULL || size < *needed)
        return 0;
    for (n = 0; n < count; n++)
        ((uint16_t **)ports)[n] = names[n];
    *returned = (uint32_t)count;
    return 1;
}
