/*
 * Plain stand-in for the form print engine (F4BJMP00.dll) that the form print driver of part
 * 021 (MiddleMeFt) calls for presentation files and print files with FORMAT. The engine is an
 * outside product, not rebuilt: this library keeps the formats a setting names and writes each
 * form record it is given, with its format name, to a file.
 *
 * Settings (environment):
 *   PELVITIA_FORMS    the formats the engine knows, "name;name..."
 *   PELVITIA_FORMOUT  the folder of the output: each file opened appends to forms.txt "open",
 *                     then "<format> <data>" for each record written, then "close"
 * As the engine does, it answers in the return code of the communication block: "00" when
 * done, "90" (with the reason in the error code) when the output cannot be opened or the
 * format is not known, "10" (at end) to a READ, as it keeps no forms to read.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MEFERR_OUTPUT	1	/* the output cannot be opened */
#define MEFERR_FORMAT	2	/* the format is not known */

/* The communication block, as far as the engine reads and answers it. */
typedef struct {
	const char* dcom_mednml;
	void* dcom_entmedadd;
	void* dcom_entmdiah;
	void* dcom_tmtbl;
	uint8_t dcom_class[2];
	uint8_t dcom_gnams[8];
	uint8_t dcom_mednam[8];
	uint8_t dcom_cdata[4];
	uint8_t dcom_ddata[2];
	int32_t dcom_ddata2;
	uint8_t dcom_ddata3[8];
	int32_t dcom_rsv36[11];
	char dcom_rtncode[2];
	int16_t dcom_rtnlnnum;
	uint32_t dcom_meferr;
	uint8_t dcom_attninf[4];
	uint32_t dcom_recleng;
} MEFPDCOM;

static int answer(MEFPDCOM* dcom, const char* rtncode, uint32_t meferr)
{
	memcpy(dcom->dcom_rtncode, rtncode, 2);
	dcom->dcom_meferr = meferr;
	return meferr == 0 ? 0 : -1;
}

/* Whether the setting names the format. */
static int known(const char* name, size_t len)
{
	const char* p = getenv("PELVITIA_FORMS");

	while (p != NULL && *p != '\0') {
		const char* end = strchr(p, ';');
		size_t n = end ? (size_t)(end - p) : strlen(p);
		if (n == len && len > 0 && strncmp(p, name, len) == 0)
			return 1;
		p = end ? end + 1 : NULL;
	}
	return 0;
}

void* MefpOpen(void* mecb, MEFPDCOM* dcom, const char* prtinf, uint8_t env)
{
	const char* folder = getenv("PELVITIA_FORMOUT");
	char path[4096];
	FILE* out = NULL;

	(void)mecb;
	(void)prtinf;
	(void)env;
	if (folder != NULL) {
		snprintf(path, sizeof(path), "%s/forms.txt", folder);
		out = fopen(path, "a");
	}
	if (out == NULL) {
		answer(dcom, "90", MEFERR_OUTPUT);
		return NULL;
	}
	fputs("open\n", out);
	answer(dcom, "00", 0);
	return out;
}

int MefpClose(FILE* out, MEFPDCOM* dcom)
{
	fputs("close\n", out);
	fclose(out);
	return answer(dcom, "00", 0);
}

int MefpRead(FILE* out, MEFPDCOM* dcom, uint8_t* record)
{
	(void)out;
	(void)record;
	dcom->dcom_recleng = 0;
	return answer(dcom, "10", 0);
}

static int put(FILE* out, MEFPDCOM* dcom, const char* name, size_t len, const uint8_t* record)
{
	if (!known(name, len))
		return answer(dcom, "90", MEFERR_FORMAT);
	fprintf(out, "%.*s %.*s\n", (int)len, name, (int)dcom->dcom_recleng, (const char*)record);
	fflush(out);
	return answer(dcom, "00", 0);
}

/* The format name of up to 8 characters, blank padded. */
int MefpWrite(FILE* out, MEFPDCOM* dcom, const uint8_t* record)
{
	size_t len = 8;

	while (len > 0 && dcom->dcom_mednam[len - 1] == ' ')
		len--;
	return put(out, dcom, (const char*)dcom->dcom_mednam, len, record);
}

/* The long format name. */
int MefpLWrite(FILE* out, MEFPDCOM* dcom, const uint8_t* record)
{
	const char* name = dcom->dcom_mednml ? dcom->dcom_mednml : "";
	return put(out, dcom, name, strlen(name), record);
}
