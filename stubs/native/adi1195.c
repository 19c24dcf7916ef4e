/* SKELETON (to be replaced) */
int AdiCommConstruct(const char *server) { return 0; }
unsigned AdiCommGetSystemTime(int adi) { return 0; }
int AdiCommDestruct(int adi) { return 0; }
int AdiExecSecuritySetStatusEx(int adi, const char *d, const char *n, const char *p, int protocol) { return 1; }
int AdiExecSecuritySetRegStatusEx(int adi, int protocol) { return 1; }
int AdiCommGenerateNotificationEvent(int adi, int option) { return 0; }
