/*
 * Stand-in for Windows' IpHlpApi.dll (GetIpNetTable, FreeMibTable) on Linux, built as
 * libIpHlpApi.so. It reads the ARP table in /proc/net/arp format from the file named by the
 * environment variable IPHLPAPI_ARP_TABLE (default /proc/net/arp), on every call, and returns it
 * as a MIB_IPNETTABLE: a 32-bit row count, then rows of 24 bytes (index, address length, eight
 * MAC bytes, IPv4 address in network byte order, type).
 */
#include <arpa/inet.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER 87
#define MAX_ROWS 4096

typedef struct {
    uint32_t dwIndex;
    uint32_t dwPhysAddrLen;
    uint8_t bPhysAddr[8];
    uint32_t dwAddr;
    uint32_t dwType;
} MIB_IPNETROW;

static uint32_t read_rows(MIB_IPNETROW *rows)
{
    const char *path = getenv("IPHLPAPI_ARP_TABLE");
    FILE *file = fopen(path && *path ? path : "/proc/net/arp", "r");
    char line[256], ip[64], mac[64], device[64];
    unsigned int hwType, flags, m[6];
    uint32_t count = 0;
    if (!file)
        return 0;
    /* The first line is the column header. */
    fgets(line, sizeof line, file);
    while (count < MAX_ROWS && fgets(line, sizeof line, file)) {
        MIB_IPNETROW *row = &rows[count];
        struct in_addr addr;
        if (sscanf(line, "%63s %x %x %63s %*s %63s", ip, &hwType, &flags, mac, device) != 5
            || inet_pton(AF_INET, ip, &addr) != 1
            || sscanf(mac, "%x:%x:%x:%x:%x:%x", &m[0], &m[1], &m[2], &m[3], &m[4], &m[5]) != 6)
            continue;
        memset(row, 0, sizeof *row);
        row->dwIndex = if_nametoindex(device);
        row->dwPhysAddrLen = 6;
        for (int i = 0; i < 6; i++)
            row->bPhysAddr[i] = (uint8_t)m[i];
        memcpy(&row->dwAddr, &addr, 4);
        /* ATF_PERM -> static (4), ATF_COM -> dynamic (3), otherwise invalid (2) */
        row->dwType = (flags & 0x4) ? 4 : (flags & 0x2) ? 3 : 2;
        count++;
    }
    fclose(file);
    return count;
}

uint32_t GetIpNetTable(void *pIpNetTable, uint32_t *pdwSize, int bOrder)
{
    MIB_IPNETROW *rows;
    uint32_t count, needed, result = 0;
    (void)bOrder;
    if (!pdwSize || !(rows = malloc(MAX_ROWS * sizeof(MIB_IPNETROW))))
        return ERROR_INVALID_PARAMETER;
    count = read_rows(rows);
    needed = sizeof(uint32_t) + count * sizeof(MIB_IPNETROW);
    if (!pIpNetTable || *pdwSize < needed) {
        result = ERROR_INSUFFICIENT_BUFFER;
    } else {
        memcpy(pIpNetTable, &count, sizeof count);
        memcpy((uint8_t *)pIpNetTable + sizeof count, rows, count * sizeof(MIB_IPNETROW));
    }
    *pdwSize = needed;
    free(rows);
    return result;
}

void FreeMibTable(void *p)
{
    free(p);
}
