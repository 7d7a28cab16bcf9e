/* Stand-in for the Windows Internet library wininet.dll: InternetGetConnectedState, which 121's Downloader
   P/Invokes to learn whether the connection goes through a proxy. Written from that caller: it reports a LAN
   connection when a network interface other than loopback is up (offline otherwise), and a proxy connection
   when the environment names an HTTP proxy, as the downloads then take it. */
#include <ifaddrs.h>
#include <net/if.h>
#include <stdlib.h>

#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_PROXY 0x04
#define INTERNET_CONNECTION_OFFLINE 0x20

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *a;
    int up = 0;

    (void)reserved;
    if (getifaddrs(&list) == 0)
    {
        for (a = list; a != NULL; a = a->ifa_next)
        {
            if ((a->ifa_flags & IFF_UP) && !(a->ifa_flags & IFF_LOOPBACK))
            {
                up = 1;
            }
        }

        freeifaddrs(list);
    }

    *flags = up ? INTERNET_CONNECTION_LAN : INTERNET_CONNECTION_OFFLINE;
    if (getenv("http_proxy") || getenv("HTTP_PROXY") || getenv("https_proxy") || getenv("HTTPS_PROXY"))
    {
        *flags |= INTERNET_CONNECTION_PROXY;
    }

    return up;
}
