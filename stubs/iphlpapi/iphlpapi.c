/* Stands in for iphlpapi.dll on Linux: GetTcpTable, GetExtendedTcpTable (AF_INET,
   TCP_TABLE_OWNER_PID_ALL) and SetTcpEntry (MIB_TCP_STATE_DELETE_TCB) with Windows' struct
   layouts and return codes. The table comes from /proc/net/tcp, the owning process from the
   socket links in /proc/<pid>/fd, and a connection is closed with the kernel's SOCK_DESTROY
   over NETLINK_SOCK_DIAG (needs root). Built into libiphlpapi.so by stubs.csproj.
   Addresses are in network byte order; ports are in network byte order in the low 16 bits. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <errno.h>
#include <dirent.h>
#include <unistd.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <linux/netlink.h>
#include <linux/sock_diag.h>
#include <linux/inet_diag.h>

typedef uint32_t DWORD;

typedef struct
{
	DWORD dwState, dwLocalAddr, dwLocalPort, dwRemoteAddr, dwRemotePort;
} MIB_TCPROW;

typedef struct
{
	DWORD dwState, dwLocalAddr, dwLocalPort, dwRemoteAddr, dwRemotePort, dwOwningPid;
} MIB_TCPROW_OWNER_PID;

#define NO_ERROR 0
#define ERROR_NOT_SUPPORTED 50
#define ERROR_NETWORK_ACCESS_DENIED 65
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define AF_INET_WIN 2
#define TCP_TABLE_OWNER_PID_ALL 5
#define MIB_TCP_STATE_DELETE_TCB 12

typedef struct
{
	MIB_TCPROW_OWNER_PID r;
	unsigned long inode;
} conn;

/* Linux TCP state (1 ESTABLISHED .. 12 NEW_SYN_RECV) to MIB_TCP_STATE (1 CLOSED .. 12 DELETE_TCB). */
static const DWORD mib_state[] = { 1, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9, 4 };

/* Reads the IPv4 TCP table; the caller frees *out. */
static int read_tcp(conn **out)
{
	FILE *f = fopen("/proc/net/tcp", "r");
	char line[512];
	int n = 0, cap = 64;
	conn *c = malloc(cap * sizeof *c);
	unsigned la, lp, ra, rp, st;
	unsigned long ino;

	*out = c;
	if (!f)
		return 0;
	fgets(line, sizeof line, f);	/* header */
	while (fgets(line, sizeof line, f))
	{
		/* sl local rem st tx:rx tr:when retrnsmt uid timeout inode */
		if (sscanf(line, "%*d: %X:%X %X:%X %X %*s %*s %*s %*s %*s %lu",
				&la, &lp, &ra, &rp, &st, &ino) != 6)
			continue;
		if (n == cap)
			c = realloc(c, (cap *= 2) * sizeof *c);
		/* The kernel prints the addresses as the raw 32-bit words and the ports in host order. */
		c[n].r.dwState = st < 13 ? mib_state[st] : 1;
		c[n].r.dwLocalAddr = la;
		c[n].r.dwLocalPort = htons(lp);
		c[n].r.dwRemoteAddr = ra;
		c[n].r.dwRemotePort = htons(rp);
		c[n].r.dwOwningPid = 0;
		c[n].inode = ino;
		n++;
	}
	fclose(f);
	*out = c;
	return n;
}

/* Sets dwOwningPid from the processes whose open files include the socket's inode. */
static void find_owners(conn *c, int n)
{
	DIR *proc = opendir("/proc"), *fds;
	struct dirent *p, *e;
	char path[300], link[64];
	unsigned long ino;
	ssize_t k;
	int pid, i;

	while (proc && (p = readdir(proc)))
	{
		if ((pid = atoi(p->d_name)) <= 0)
			continue;
		snprintf(path, sizeof path, "/proc/%d/fd", pid);
		if (!(fds = opendir(path)))
			continue;
		while ((e = readdir(fds)))
		{
			snprintf(path, sizeof path, "/proc/%d/fd/%s", pid, e->d_name);
			if ((k = readlink(path, link, sizeof link - 1)) <= 0)
				continue;
			link[k] = 0;
			if (sscanf(link, "socket:[%lu]", &ino) != 1 || ino == 0)
				continue;
			for (i = 0; i < n; i++)
				if (c[i].inode == ino)
					c[i].r.dwOwningPid = pid;
		}
		closedir(fds);
	}
	if (proc)
		closedir(proc);
}

/* Copies the rows into a MIB_TCPTABLE-shaped buffer: DWORD dwNumEntries, then the rows. */
static DWORD fill(void *table, DWORD *size, conn *c, int n, size_t rowsize)
{
	DWORD need = sizeof(DWORD) + n * rowsize;
	int i;

	if (!size)
		return ERROR_INVALID_PARAMETER;
	if (!table || *size < need)
	{
		*size = need;
		return ERROR_INSUFFICIENT_BUFFER;
	}
	*(DWORD *)table = n;
	for (i = 0; i < n; i++)
		memcpy((char *)table + sizeof(DWORD) + i * rowsize, &c[i].r, rowsize);
	return NO_ERROR;
}

/* bOrder is accepted and ignored: the rows come in the kernel's order. */
DWORD GetTcpTable(void *pTcpTable, DWORD *pdwSize, int bOrder)
{
	conn *c;
	int n = read_tcp(&c);
	DWORD ret = fill(pTcpTable, pdwSize, c, n, sizeof(MIB_TCPROW));

	free(c);
	return ret;
}

DWORD GetExtendedTcpTable(void *pTcpTable, DWORD *pdwSize, int bOrder, DWORD ulAf, int TableClass, DWORD Reserved)
{
	conn *c;
	int n;
	DWORD ret;

	if (ulAf != AF_INET_WIN)
		return ERROR_INVALID_PARAMETER;
	if (TableClass != TCP_TABLE_OWNER_PID_ALL)
		return ERROR_NOT_SUPPORTED;
	n = read_tcp(&c);
	if (pTcpTable && pdwSize && *pdwSize >= sizeof(DWORD) + n * sizeof(MIB_TCPROW_OWNER_PID))
		find_owners(c, n);
	ret = fill(pTcpTable, pdwSize, c, n, sizeof(MIB_TCPROW_OWNER_PID));
	free(c);
	return ret;
}

/* Only dwState = MIB_TCP_STATE_DELETE_TCB is supported: it aborts the connection with the exact
   4-tuple (the peer gets a reset). Returns NO_ERROR, ERROR_NETWORK_ACCESS_DENIED without
   CAP_NET_ADMIN, ERROR_NOT_SUPPORTED when the kernel lacks SOCK_DESTROY, otherwise
   ERROR_INVALID_PARAMETER (no such connection, or another state). */
DWORD SetTcpEntry(MIB_TCPROW *pTcpRow)
{
	struct
	{
		struct nlmsghdr nh;
		struct inet_diag_req_v2 req;
	} msg;
	char ack[256];
	struct nlmsghdr *nh = (struct nlmsghdr *)ack;
	struct sockaddr_nl kernel = { .nl_family = AF_NETLINK };
	int s, err;

	if (pTcpRow->dwState != MIB_TCP_STATE_DELETE_TCB)
		return ERROR_INVALID_PARAMETER;
	errno = 0;
	memset(&msg, 0, sizeof msg);
	msg.nh.nlmsg_len = sizeof msg;
	msg.nh.nlmsg_type = SOCK_DESTROY;
	msg.nh.nlmsg_flags = NLM_F_REQUEST | NLM_F_ACK;
	msg.req.sdiag_family = AF_INET;
	msg.req.sdiag_protocol = IPPROTO_TCP;
	msg.req.idiag_states = ~0u;
	msg.req.id.idiag_sport = (uint16_t)pTcpRow->dwLocalPort;
	msg.req.id.idiag_dport = (uint16_t)pTcpRow->dwRemotePort;
	msg.req.id.idiag_src[0] = pTcpRow->dwLocalAddr;
	msg.req.id.idiag_dst[0] = pTcpRow->dwRemoteAddr;
	msg.req.id.idiag_cookie[0] = msg.req.id.idiag_cookie[1] = INET_DIAG_NOCOOKIE;

	if ((s = socket(AF_NETLINK, SOCK_DGRAM | SOCK_CLOEXEC, NETLINK_SOCK_DIAG)) < 0)
		err = errno;
	else if (sendto(s, &msg, sizeof msg, 0, (struct sockaddr *)&kernel, sizeof kernel) < 0
			|| recv(s, ack, sizeof ack, 0) < (ssize_t)NLMSG_LENGTH(sizeof(struct nlmsgerr)))
		err = errno ? errno : EIO;
	else
		err = nh->nlmsg_type == NLMSG_ERROR ? -((struct nlmsgerr *)NLMSG_DATA(nh))->error : EIO;
	if (s >= 0)
		close(s);

	switch (err)
	{
	case 0:
		return NO_ERROR;
	case EPERM:
	case EACCES:
		return ERROR_NETWORK_ACCESS_DENIED;
	case EOPNOTSUPP:
		return ERROR_NOT_SUPPORTED;
	default:
		return ERROR_INVALID_PARAMETER;
	}
}
