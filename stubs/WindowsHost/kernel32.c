/*
 * Stand-in for the Windows host's kernel32.dll, for the installer (IxtevikInstall) under mono.
 * Only the four functions the installer imports: CreateMutex (016 Mutex.cs), IsWow64Process,
 * GetProductInfo and GetVersionExA (016 Platform/OSChecker.cs). IxtevikInstall's App.config maps
 * them here with <dllmap>.
 *
 * Settings (environment variables):
 *   WINHOST_VERSION  Windows version as "major.minor.build", e.g. 10.0.19045 (GetVersionExA)
 *   WINHOST_EDITION  Windows edition as a PRODUCT_* number, e.g. 48 = Professional (GetProductInfo)
 *   TMPDIR           folder of the mutex locks (/tmp when unset)
 * A named mutex is a lock (flock) on $TMPDIR/<name>.lock, with '\' and '/' in the name made '_'.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/utsname.h>
#include <unistd.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER 87
#define ERROR_ALREADY_EXISTS 183
#define VER_PLATFORM_WIN32_NT 2
#define VER_NT_WORKSTATION 1

/* OSVERSIONINFOEXA as OSChecker.OSVERSIONINFOEX declares it: 156 bytes, 148 without the EX part. */
typedef struct {
	int32_t dwOSVersionInfoSize;
	int32_t dwMajorVersion;
	int32_t dwMinorVersion;
	int32_t dwBuildNumber;
	int32_t dwPlatformId;
	char szCSDVersion[128];
	int16_t wServicePackMajor;
	int16_t wServicePackMinor;
	int16_t wSuiteMask;
	uint8_t wProductType;
	uint8_t wReserved;
} OSVERSIONINFOEXA;

/* mono reads errno as the last Win32 error of a SetLastError import. */
void *CreateMutex(void *lpMutexAttributes, int bInitialOwner, const char *lpName)
{
	char path[512];
	const char *dir = getenv("TMPDIR");
	size_t i, n;
	int fd;

	if (dir == NULL || *dir == '\0')
		dir = "/tmp";
	if (lpName == NULL || strlen(dir) + strlen(lpName) > sizeof(path) - 32) {
		errno = ERROR_INVALID_PARAMETER;
		return NULL;
	}
	n = (size_t)snprintf(path, sizeof(path), "%s/%s.lock", dir, lpName);
	for (i = strlen(dir) + 1; i < n; i++) {
		if (path[i] == '\\' || path[i] == '/')
			path[i] = '_';
	}
	fd = open(path, O_RDONLY | O_CREAT | O_CLOEXEC, 0666);
	if (fd < 0)
		return NULL;
	/* The descriptor stays open until the process ends, and with it the lock. A handle is never NULL. */
	if (flock(fd, LOCK_EX | LOCK_NB) == 0) {
		errno = 0;
		return (void *)(intptr_t)(fd + 1);
	}
	if (errno == EWOULDBLOCK) {
		errno = ERROR_ALREADY_EXISTS;
		return (void *)(intptr_t)(fd + 1);
	}
	close(fd);
	return NULL;
}

/* WoW64: a 32-bit process on a 64-bit system. This library has the bitness of the process that loads it. */
int IsWow64Process(void *hProcess, int *Wow64Process)
{
	struct utsname u;

	if (Wow64Process == NULL || uname(&u) != 0) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	*Wow64Process = sizeof(void *) == 4 && (strstr(u.machine, "64") != NULL || strcmp(u.machine, "s390x") == 0);
	return 1;
}

int GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion,
	uint32_t *pdwReturnedProductType)
{
	const char *edition = getenv("WINHOST_EDITION");
	char *end;
	unsigned long type;

	*pdwReturnedProductType = 0; /* PRODUCT_UNDEFINED */
	if (edition == NULL || *edition == '\0')
		return 0;
	type = strtoul(edition, &end, 10);
	if (*end != '\0')
		return 0;
	*pdwReturnedProductType = (uint32_t)type;
	return 1;
}

int GetVersionExA(OSVERSIONINFOEXA *os)
{
	const char *version = getenv("WINHOST_VERSION");
	int major, minor, build;
	int32_t size;

	if (os == NULL || (os->dwOSVersionInfoSize != sizeof(OSVERSIONINFOEXA) && os->dwOSVersionInfoSize != 148)) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	if (version == NULL || sscanf(version, "%d.%d.%d", &major, &minor, &build) != 3) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	size = os->dwOSVersionInfoSize;
	memset(os, 0, (size_t)size);
	os->dwOSVersionInfoSize = size;
	os->dwMajorVersion = major;
	os->dwMinorVersion = minor;
	os->dwBuildNumber = build;
	os->dwPlatformId = VER_PLATFORM_WIN32_NT;
	if (size == sizeof(OSVERSIONINFOEXA))
		os->wProductType = VER_NT_WORKSTATION;
	return 1;
}
