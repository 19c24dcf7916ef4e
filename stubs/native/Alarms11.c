/* Stand-in for Alarms11.dll, the local alarm system (see ProcessingLog.AlarmAdd): each alarm is appended as
   one tab-separated line (server, application, severity, category, text) to the file named by ALARMS11_FILE. */
#include <stdio.h>
#include <stdlib.h>

void AlarmAdd(const char *server, const char *app, short severity, short category, const char *desc)
{
    const char *path = getenv("ALARMS11_FILE");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "%s\t%s\t%d\t%d\t%s\n", server, app, severity, category, desc);
    fclose(f);
}
