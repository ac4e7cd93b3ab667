/*
 * Stand-in for SendARP of Windows' iphlpapi.dll, which Linux lacks; Mono maps iphlpapi.dll to
 * this library (src/DataAccess.dll.config). For an IPv4 address (network byte order) it answers
 * the MAC address of this machine's interface that holds the address, else the entry of the
 * kernel's ARP table (/proc/net/arp), else ERROR_BAD_NET_NAME, as SendARP does.
 */
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BAD_NET_NAME 67

static int local_mac(unsigned int dest, unsigned char mac[6])
{
    struct ifaddrs *list, *ifa;
    int found = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (ifa = list; ifa != NULL && !found; ifa = ifa->ifa_next) {
        if (ifa->ifa_addr == NULL || ifa->ifa_addr->sa_family != AF_INET)
            continue;
        if (((struct sockaddr_in *)ifa->ifa_addr)->sin_addr.s_addr != dest)
            continue;
        struct ifreq req;
        int fd = socket(AF_INET, SOCK_DGRAM, 0);
        memset(&req, 0, sizeof req);
        strncpy(req.ifr_name, ifa->ifa_name, IFNAMSIZ - 1);
        if (fd >= 0 && ioctl(fd, SIOCGIFHWADDR, &req) == 0) {
            memcpy(mac, req.ifr_hwaddr.sa_data, 6);
            found = 1;
        }
        if (fd >= 0)
            close(fd);
    }
    freeifaddrs(list);
    return found;
}

static int arp_table_mac(unsigned int dest, unsigned char mac[6])
{
    char line[256], ip[64], hw[64];
    unsigned int m[6], flags;
    int found = 0;
    FILE *f = fopen("/proc/net/arp", "r");
    if (f == NULL)
        return 0;
    while (!found && fgets(line, sizeof line, f) != NULL) {
        struct in_addr addr;
        if (sscanf(line, "%63s %*s %x %63s", ip, &flags, hw) != 3 || inet_pton(AF_INET, ip, &addr) != 1)
            continue;
        if (addr.s_addr != dest || (flags & 0x2) == 0)
            continue;
        if (sscanf(hw, "%x:%x:%x:%x:%x:%x", &m[0], &m[1], &m[2], &m[3], &m[4], &m[5]) == 6) {
            for (int i = 0; i < 6; i++)
                mac[i] = (unsigned char)m[i];
            found = 1;
        }
    }
    fclose(f);
    return found;
}

int SendARP(int destIp, int srcIp, unsigned char *macAddr, unsigned int *phyAddrLen)
{
    unsigned char mac[6];
    (void)srcIp;
    if (macAddr == NULL || phyAddrLen == NULL || *phyAddrLen < 6)
        return ERROR_INVALID_PARAMETER;
    if (!local_mac((unsigned int)destIp, mac) && !arp_table_mac((unsigned int)destIp, mac))
        return ERROR_BAD_NET_NAME;
    memcpy(macAddr, mac, 6);
    *phyAddrLen = 6;
    return NO_ERROR;
}
