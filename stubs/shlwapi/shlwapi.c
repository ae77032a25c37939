/*
 * Stand-in for Windows' shlwapi.dll: AssocQueryString, which SyraFen.Win32.Shlwapi calls
 * to name a file type. Built as libshlwapi.so, which Mono loads for "shlwapi.dll". It answers
 * ASSOCSTR_FRIENDLYDOCNAME from this system's file type registry, the freedesktop shared
 * MIME database: the extension's glob gives the MIME type, the type's comment its name.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define S_OK 0x00000000u
#define S_FALSE 0x00000001u
#define E_POINTER 0x80004003u
#define E_NOTIMPL 0x80004001u
#define NO_ASSOCIATION 0x80070483u
#define ASSOCSTR_FRIENDLYDOCNAME 3

/* Looks up the MIME type whose glob "*<extension>" carries the highest weight. */
static int find_type(const char *dir, const char *extension, char *type, size_t size)
{
	char path[4096], line[1024], *state;
	int best = -1;
	snprintf(path, sizeof path, "%s/mime/globs2", dir);
	FILE *file = fopen(path, "r");
	if (file == NULL)
		return 0;
	while (fgets(line, sizeof line, file) != NULL) {
		char *weight = strtok_r(line, ":\n", &state), *mime = strtok_r(NULL, ":\n", &state);
		char *glob = strtok_r(NULL, ":\n", &state), *flags = strtok_r(NULL, ":\n", &state);
		if (weight == NULL || *weight == '#' || glob == NULL || glob[0] != '*')
			continue;
		int match = (flags != NULL && strstr(flags, "cs") != NULL) ? strcmp(glob + 1, extension) == 0
			: strcasecmp(glob + 1, extension) == 0;
		if (match && atoi(weight) > best) {
			best = atoi(weight);
			snprintf(type, size, "%s", mime);
		}
	}
	fclose(file);
	return best >= 0;
}

/* Reads the type's comment in no particular language, resolving XML's entities. */
static int find_comment(const char *dir, const char *type, char *name, size_t size)
{
	char path[4096], line[1024];
	static const char *entities[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
	snprintf(path, sizeof path, "%s/mime/%s.xml", dir, type);
	FILE *file = fopen(path, "r");
	if (file == NULL)
		return 0;
	int found = 0;
	while (!found && fgets(line, sizeof line, file) != NULL) {
		char *start = strstr(line, "<comment>"), *end;
		if (start == NULL || (end = strstr(start, "</comment>")) == NULL)
			continue;
		size_t length = 0;
		for (char *c = start + strlen("<comment>"); c < end && length + 1 < size; c++) {
			char value = *c;
			for (size_t i = 0; value == '&' && i < sizeof entities / sizeof entities[0]; i++) {
				if (strncmp(c, entities[i][0], strlen(entities[i][0])) == 0) {
					value = entities[i][1][0];
					c += strlen(entities[i][0]) - 1;
				}
			}
			name[length++] = value;
		}
		name[length] = '\0';
		found = 1;
	}
	fclose(file);
	return found;
}

/* Finds the friendly name in the first data directory that knows the extension. */
static int friendly_doc_name(const char *extension, char *name, size_t size)
{
	char type[256], dirs[4096], *state;
	const char *list = getenv("XDG_DATA_DIRS");
	snprintf(dirs, sizeof dirs, "%s", (list != NULL && *list != '\0') ? list : "/usr/local/share:/usr/share");
	for (char *dir = strtok_r(dirs, ":", &state); dir != NULL; dir = strtok_r(NULL, ":", &state)) {
		if (find_type(dir, extension, type, sizeof type))
			return find_comment(dir, type, name, size);
	}
	return 0;
}

uint32_t AssocQueryString(int32_t flags, int32_t str, const char *assoc, const char *extra, char *out, uint32_t *length)
{
	char name[1024];
	(void)flags;
	(void)extra;
	if (str != ASSOCSTR_FRIENDLYDOCNAME)
		return E_NOTIMPL;
	if (assoc == NULL || length == NULL || !friendly_doc_name(assoc, name, sizeof name))
		return NO_ASSOCIATION;
	uint32_t needed = (uint32_t)strlen(name) + 1;
	if (out == NULL) {
		*length = needed;
		return S_FALSE;
	}
	if (*length < needed) {
		*length = needed;
		return E_POINTER;
	}
	memcpy(out, name, needed);
	*length = needed;
	return S_OK;
}
