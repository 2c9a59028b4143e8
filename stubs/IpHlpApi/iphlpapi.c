/* Stand-in for Windows' IP helper (iphlpapi.dll), SendARP only, built as libiphlpapi.so, which Mono
   loads for DllImport("iphlpapi.dll"). It sends no ARP request: it answers from the kernel's
   neighbour cache (/proc/net/arp), so only an address the cache holds as complete is found. */
#include <stdio.h>
#include <arpa/inet.h>

#define ERROR_BAD_NET_NAME 67
#define ATF_COM 0x2

/* DestIP is the IPv4 address in network byte order; SrcIP is not used. */
int SendARP(unsigned int DestIP, unsigned int SrcIP, unsigned char *pMacAddr, unsigned int *PhyAddrLen)
{
	char line[256], ip[64], hw[64];
	unsigned int type, flags, b[6], i;
	int found = 0;
	FILE *f = fopen("/proc/net/arp", "r");
	if (!f)
		return ERROR_BAD_NET_NAME;
	while (!found && fgets(line, sizeof line, f))
		found = sscanf(line, "%63s %x %x %63s", ip, &type, &flags, hw) == 4 && (flags & ATF_COM)
			&& inet_addr(ip) == DestIP
			&& sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6;
	fclose(f);
	if (!found)
		return ERROR_BAD_NET_NAME;
	for (i = 0; i < 6 && i < *PhyAddrLen; i++)
		pMacAddr[i] = (unsigned char)b[i];
	*PhyAddrLen = i;
	return 0;
}
