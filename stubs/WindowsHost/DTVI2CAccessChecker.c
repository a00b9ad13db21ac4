/*
 * Stand-in for the board vendor's DTVI2CAccessChecker.dll, for the installer (IxtevikInstall)
 * under mono: CheckDriverInstallStat, which 016 Common/BoardUtility.cs calls for each hardware ID.
 * IxtevikInstall's App.config maps it here with <dllmap>.
 *
 * Setting (environment variable):
 *   WINHOST_BOARDS  hardware IDs of the boards present, separated by ';'
 *                   e.g. PCI\VEN_10CF&DEV_2036&SUBSYS_18941718&REV_00
 * Answers 0 (present, no status flags) for a listed ID and 1 (not present) for any other.
 */
#include <stdlib.h>
#include <string.h>
#include <strings.h>

int CheckDriverInstallStat(const char *hwIDStr)
{
	const char *boards = getenv("WINHOST_BOARDS");
	const char *p, *end;
	size_t len;

	if (hwIDStr == NULL || boards == NULL)
		return 1;
	len = strlen(hwIDStr);
	for (p = boards; *p != '\0'; p = (*end == ';') ? end + 1 : end) {
		end = strchr(p, ';');
		if (end == NULL)
			end = p + strlen(p);
		/* Windows hardware IDs are not case-sensitive. */
		if ((size_t)(end - p) == len && strncasecmp(p, hwIDStr, len) == 0)
			return 0;
	}
	return 1;
}
