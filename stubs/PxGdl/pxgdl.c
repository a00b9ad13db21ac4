/*
 * Stand-in for the capture device driver's library (PxGdl.dll) that RecordManageTool asks for the
 * number of devices (NativeMethod.pxgdl_GetNumOfActualFilter). It answers from the devices of the
 * simulated receiver (stubs/DigitalTV): each <Device> element of its data file is one board, and
 * the simulated receiver makes every board an MB86H5x board, so the H5x primary filter is there
 * once per board and no other filter is. The data file is the one the IXTEVIK_DTV_DATA
 * environment variable names, else DigitalTV/receiver.xml beside this library, as the simulated
 * receiver finds it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char H5X_PRIMARY_FILTER_NAME[] = "PIX-DTV H5x Filter SideA";

/* The name comes as UTF-16 (Windows) or UTF-8 (mono on Linux); filter names are ASCII. */
static void to_ascii(const unsigned char *name, char *out, size_t size)
{
	size_t step = (name[0] != 0 && name[1] == 0) ? 2 : 1;
	size_t i = 0;
	for (; name[i * step] != 0 && i + 1 < size; i++) {
		out[i] = (char)name[i * step];
	}
	out[i] = 0;
}

static char *read_data_file(void)
{
	char path[4096];
	const char *env = getenv("IXTEVIK_DTV_DATA");
	if (env != NULL && env[0] != 0) {
		snprintf(path, sizeof(path), "%s", env);
	} else {
		Dl_info info;
		char self[4096];
		if (dladdr((void *)read_data_file, &info) == 0 || info.dli_fname == NULL) {
			return NULL;
		}
		snprintf(self, sizeof(self), "%s", info.dli_fname);
		snprintf(path, sizeof(path), "%s/DigitalTV/receiver.xml", dirname(self));
	}

	FILE *file = fopen(path, "rb");
	if (file == NULL) {
		return NULL;
	}
	fseek(file, 0, SEEK_END);
	long length = ftell(file);
	fseek(file, 0, SEEK_SET);
	char *text = malloc((size_t)length + 1);
	if (text != NULL) {
		size_t read = fread(text, 1, (size_t)length, file);
		text[read] = 0;
	}
	fclose(file);
	return text;
}

/* The <Device> elements of the data file, outside comments. */
static int count_boards(const char *text)
{
	int count = 0;
	const char *p = text;
	while ((p = strchr(p, '<')) != NULL) {
		if (strncmp(p, "<!--", 4) == 0) {
			const char *end = strstr(p, "-->");
			if (end == NULL) {
				break;
			}
			p = end + 3;
			continue;
		}
		if (strncmp(p, "<Device", 7) == 0 && strchr(" \t\r\n/>", p[7]) != NULL) {
			count++;
		}
		p++;
	}
	return count;
}

int pxgdl_GetNumOfActualFilter(const unsigned char *filterName)
{
	char name[256];
	if (filterName == NULL) {
		return 0;
	}
	to_ascii(filterName, name, sizeof(name));
	if (strcmp(name, H5X_PRIMARY_FILTER_NAME) != 0) {
		return 0;
	}

	char *text = read_data_file();
	if (text == NULL) {
		return 0;
	}
	int count = count_boards(text);
	free(text);
	return count;
}
