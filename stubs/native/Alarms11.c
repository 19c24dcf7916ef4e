/* SKELETON (to be replaced) */
void AlarmAdd(const char *server, const char *app, short severity, short category, const char *desc) { }
