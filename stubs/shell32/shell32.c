/* Stand-in for shell32.dll's SHGetSpecialFolderPath, which BridaDor's SpecialFolder calls: it
 * answers the desktop and the programs menus with their freedesktop folders. Built into
 * libshell32.so, which Mono finds on LD_LIBRARY_PATH. */
#include <stdio.h>
#include <stdlib.h>

#define MAX_PATH 260
#define CSIDL_DESKTOP 0
#define CSIDL_PROGRAMS 2
#define CSIDL_COMMON_PROGRAMS 0x17

int SHGetSpecialFolderPath(void *hwndOwner, char *path, int folder, int create)
{
	const char *home = getenv("HOME");
	const char *data = getenv("XDG_DATA_HOME");

	(void)hwndOwner;
	(void)create;
	path[0] = '\0';
	switch (folder) {
	case CSIDL_DESKTOP:
		snprintf(path, MAX_PATH, "%s/Desktop", home ? home : "");
		return 1;
	case CSIDL_PROGRAMS:
		if (data && data[0])
			snprintf(path, MAX_PATH, "%s/applications", data);
		else
			snprintf(path, MAX_PATH, "%s/.local/share/applications", home ? home : "");
		return 1;
	case CSIDL_COMMON_PROGRAMS:
		snprintf(path, MAX_PATH, "/usr/share/applications");
		return 1;
	default:
		return 0;
	}
}
