/*
 * Stand-in for the Windows host's kernel32.dll, for the model library (IxtevikDTVX) under mono:
 * the functions 001 imports (WinApi, PowerModeController). IxtevikDTVX.dll.config maps them here
 * with <dllmap>.
 *   SetProcessShutdownParameters  no shutdown order to set here: accepted
 *   Wow64Disable/RevertWow64FsRedirection  no file-system redirection here: accepted, old value 0
 *   GlobalMemoryStatusEx  memory figures of this machine and process (sysinfo, RLIMIT_AS, /proc/self/statm)
 *   SetThreadExecutionState  remembers the continuous state of the calling thread and returns the previous one
 */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>
#include <string.h>
#include <sys/resource.h>
#include <sys/sysinfo.h>

#define ES_CONTINUOUS 0x80000000u

/* MEMORYSTATUSEX as WinApi.MEMORYSTATUSEX declares it */
typedef struct {
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint64_t ullTotalPhys;
	uint64_t ullAvailPhys;
	uint64_t ullTotalPageFile;
	uint64_t ullAvailPageFile;
	uint64_t ullTotalVirtual;
	uint64_t ullAvailVirtual;
	uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int SetProcessShutdownParameters(uint32_t dwLevel, uint32_t dwFlags)
{
	return dwLevel <= 0x4FF;
}

int Wow64DisableWow64FsRedirection(void **oldValue)
{
	if (oldValue != NULL)
		*oldValue = NULL;
	return 1;
}

int Wow64RevertWow64FsRedirection(void *oldValue)
{
	return 1;
}

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
	struct sysinfo info;
	struct rlimit limit;
	uint64_t unit;
	unsigned long pages = 0;
	FILE *statm;

	if (status == NULL || status->dwLength != sizeof(MEMORYSTATUSEX) || sysinfo(&info) != 0)
		return 0;
	unit = info.mem_unit ? info.mem_unit : 1;
	memset(status, 0, sizeof(*status));
	status->dwLength = sizeof(MEMORYSTATUSEX);
	status->ullTotalPhys = (uint64_t)info.totalram * unit;
	status->ullAvailPhys = ((uint64_t)info.freeram + info.bufferram) * unit;
	status->ullTotalPageFile = status->ullTotalPhys + (uint64_t)info.totalswap * unit;
	status->ullAvailPageFile = status->ullAvailPhys + (uint64_t)info.freeswap * unit;
	if (status->ullTotalPhys > 0)
		status->dwMemoryLoad = (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys);
	/* the address space a process may use: its RLIMIT_AS, else 128 TiB (x86-64 user space) */
	if (getrlimit(RLIMIT_AS, &limit) == 0 && limit.rlim_cur != RLIM_INFINITY)
		status->ullTotalVirtual = (uint64_t)limit.rlim_cur;
	else
		status->ullTotalVirtual = (uint64_t)1 << 47;
	statm = fopen("/proc/self/statm", "r");
	if (statm != NULL) {
		if (fscanf(statm, "%lu", &pages) != 1)
			pages = 0;
		fclose(statm);
	}
	status->ullAvailVirtual = status->ullTotalVirtual - (uint64_t)pages * (uint64_t)sysconf(_SC_PAGESIZE);
	return 1;
}

static __thread uint32_t executionState = ES_CONTINUOUS;

uint32_t SetThreadExecutionState(uint32_t esFlags)
{
	uint32_t previous = executionState;

	if (esFlags & ES_CONTINUOUS)
		executionState = esFlags;
	return previous;
}
