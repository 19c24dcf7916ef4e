/* Stand-in for adi1195.dll, the ADI server's native client (see AdiUtils). The server string is the path of
   the ADI stand-in's data file (stubs/ClassAdi/ClassAdi.cs); a handle is live from construct to destruct. */
#include <stdio.h>
#include <time.h>

#define MAX_HANDLES 64
static char live[MAX_HANDLES + 1];

static int is_live(int adi) { return adi > 0 && adi <= MAX_HANDLES && live[adi]; }

/* A new nonzero handle when the server's data file exists, else 0. */
int AdiCommConstruct(const char *server)
{
    FILE *f = server ? fopen(server, "r") : NULL;
    if (!f) return 0;
    fclose(f);
    for (int adi = 1; adi <= MAX_HANDLES; adi++)
        if (!live[adi]) { live[adi] = 1; return adi; }
    return 0;
}

unsigned AdiCommGetSystemTime(int adi) { return is_live(adi) ? (unsigned)time(NULL) : 0; }

int AdiCommDestruct(int adi)
{
    if (!is_live(adi)) return 1;
    live[adi] = 0;
    return 0;
}

/* Sign-in stand-ins: 0 (success) for a live handle. */
int AdiExecSecuritySetStatusEx(int adi, const char *domain, const char *name, const char *password, int protocol)
{
    return is_live(adi) ? 0 : 1;
}

int AdiExecSecuritySetRegStatusEx(int adi, int protocol) { return is_live(adi) ? 0 : 1; }

/* Nonzero for a live handle and a NotificationOption value (1..12). */
int AdiCommGenerateNotificationEvent(int adi, int option) { return is_live(adi) && option >= 1 && option <= 12; }
