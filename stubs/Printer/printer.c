/*
 * Plain stand-in for the printer: the Windows spooler, GDI and profile calls that the print
 * driver of part 019 (Pelvitia.COBOL.Runtime.IO.GDIPrint) makes through gdi32.dll, winspool.drv
 * and kernel32.dll (mapped to this library by the dllmap in that part's .dll.config). A printer
 * is a device, not rebuilt here: this library keeps the printers a setting names, hands out
 * printer handles, device contexts and fonts, and writes the text of each document at the
 * positions the driver draws it, page by page, to a file.
 *
 * Settings (environment):
 *   PELVITIA_PRINTERS  the printers, "name[=port];name[=port]...", the first is the default
 *                      printer (port LPT1: when none is given)
 *   PELVITIA_PRINTOUT  the folder of the output: each document is appended to <printer>.txt as
 *                      "document <name>", then "page <n>" for each page and "<x> <y> <text>" for
 *                      each text drawn (device units, 600 dots per inch, y at the baseline or top
 *                      as SetTextAlign chose)
 * The printers have one face, Courier New, a TrueType font of any size. Failures answer as the
 * system does: 0 (or a negative value for the spooler) with the error in errno, which the
 * runtime reads as the last Win32 error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_INVALID_HANDLE		6
#define ERROR_INVALID_PRINTER_NAME	1801
#define DPI				600
#define DEVMODE_SIZE			156
#define DM_OUT_BUFFER			2
#define DM_IN_BUFFER			8

typedef struct {
	int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
	uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet;
	uint8_t lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
	char lfFaceName[32];
} LOGFONTA;

typedef struct {
	int32_t cbSize;
	const char* lpszDocName;
} DOCINFOA;

typedef struct font {
	LOGFONTA lf;
} font;

typedef struct dc {
	char printer[64];
	FILE* out;
	int page;
	font* selected;
} dc;

typedef int (*FONTENUMPROC)(const LOGFONTA*, const void*, uint32_t, intptr_t);

static font stock_font = { { 0, 0, 0, 0, 400, 0, 0, 0, 0, 0, 0, 0, 0x31, "Courier New" } };

/* The port of the printer named, or NULL when the setting does not name it; with name NULL the
 * default printer, whose name is copied to name_out. */
static const char* find_printer(const char* name, char* name_out, size_t name_size)
{
	static char port[64];
	const char* list = getenv("PELVITIA_PRINTERS");
	const char* p = list;

	while (p != NULL && *p != '\0') {
		const char* end = strchr(p, ';');
		size_t len = end ? (size_t)(end - p) : strlen(p);
		const char* eq = memchr(p, '=', len);
		size_t nlen = eq ? (size_t)(eq - p) : len;

		if (nlen > 0 && (name == NULL || (strlen(name) == nlen && strncasecmp(name, p, nlen) == 0))) {
			size_t plen = eq ? len - nlen - 1 : 0;
			if (plen >= sizeof(port))
				plen = sizeof(port) - 1;
			memcpy(port, eq ? eq + 1 : "", plen);
			port[plen] = '\0';
			if (plen == 0)
				strcpy(port, "LPT1:");
			if (name_out != NULL) {
				snprintf(name_out, name_size, "%.*s", (int)nlen, p);
			}
			return port;
		}
		p = end ? end + 1 : NULL;
	}
	return NULL;
}

/* kernel32 */

/* [windows] device is "printer,winspool,port", [devices] printer is "winspool,port". */
int GetProfileString(const char* app, const char* key, const char* def, char* buf, int size)
{
	char name[64], value[160];
	const char* port = NULL;

	if (app != NULL && key != NULL && strcasecmp(app, "windows") == 0 && strcasecmp(key, "device") == 0) {
		port = find_printer(NULL, name, sizeof(name));
		if (port != NULL)
			snprintf(value, sizeof(value), "%s,winspool,%s", name, port);
	} else if (app != NULL && key != NULL && strcasecmp(app, "devices") == 0) {
		port = find_printer(key, NULL, 0);
		if (port != NULL)
			snprintf(value, sizeof(value), "winspool,%s", port);
	}
	if (port == NULL)
		snprintf(value, sizeof(value), "%s", def ? def : "");
	if (size <= 0)
		return 0;
	snprintf(buf, (size_t)size, "%s", value);
	return (int)strlen(buf);
}

int MulDiv(int number, int numerator, int denominator)
{
	int64_t p;

	if (denominator == 0)
		return -1;
	p = (int64_t)number * numerator;
	/* rounded half away from zero */
	if ((p < 0) != (denominator < 0))
		return (int)((p - denominator / 2) / denominator);
	return (int)((p + denominator / 2) / denominator);
}

/* winspool */

int OpenPrinter(const char* name, intptr_t* handle, void* defaults)
{
	char found[64];

	(void)defaults;
	if (name == NULL || find_printer(name, found, sizeof(found)) == NULL) {
		*handle = 0;
		errno = ERROR_INVALID_PRINTER_NAME;
		return 0;
	}
	*handle = (intptr_t)strdup(found);
	return 1;
}

int ClosePrinter(intptr_t handle)
{
	if (handle == 0) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	free((void*)handle);
	return 1;
}

/* The DEVMODE the printer takes: A4 portrait, one copy, monochrome, simplex; with DM_IN_BUFFER
 * the one given, of which the printer keeps what it knows. */
int DocumentProperties(void* wnd, intptr_t printer, const char* device, uint8_t* out, const uint8_t* in, int mode)
{
	(void)wnd;
	(void)device;
	if (printer == 0) {
		errno = ERROR_INVALID_HANDLE;
		return -1;
	}
	if ((mode & DM_OUT_BUFFER) == 0 || out == NULL)
		return DEVMODE_SIZE;
	if ((mode & DM_IN_BUFFER) != 0 && in != NULL) {
		memmove(out, in, DEVMODE_SIZE);
	} else {
		int16_t v[] = { 1, 9, 0, 0, 100, 1, 0, 0, 1, 1 };
		memset(out, 0, DEVMODE_SIZE);
		snprintf((char*)out, 32, "%s", (const char*)printer);
		*(int16_t*)(out + 36) = DEVMODE_SIZE;
		*(int32_t*)(out + 40) = 0x1 | 0x2 | 0x10 | 0x100 | 0x200 | 0x800 | 0x1000;
		memcpy(out + 44, v, sizeof(v));
	}
	return 1;
}

/* DC_PAPERS (2) the paper ids, DC_PAPERNAMES (16) their names in 64-character slots, DC_DUPLEX
 * (7) 0: no duplex. */
int DeviceCapabilities(const char* device, const char* port, int16_t cap, void* output, void* devmode)
{
	static const int16_t ids[] = { 9, 8, 1 };
	static const char* names[] = { "A4", "A3", "Letter" };
	int i, j;

	(void)port;
	(void)devmode;
	if (device == NULL || find_printer(device, NULL, 0) == NULL) {
		errno = ERROR_INVALID_PRINTER_NAME;
		return -1;
	}
	if (cap == 2 || cap == 16) {
		for (i = 0; output != NULL && i < 3; i++) {
			if (cap == 2) {
				((int16_t*)output)[i] = ids[i];
				continue;
			}
			for (j = 0; j < 64; j++)
				((uint16_t*)output)[i * 64 + j] = (uint16_t)(j < (int)strlen(names[i]) ? names[i][j] : 0);
		}
		return 3;
	}
	return 0;
}

/* gdi32 */

void* CreateDC(const char* driver, const char* device, void* output, const void* devmode)
{
	char found[64];
	dc* d;

	(void)driver;
	(void)output;
	(void)devmode;
	if (device == NULL || find_printer(device, found, sizeof(found)) == NULL) {
		errno = ERROR_INVALID_PRINTER_NAME;
		return NULL;
	}
	d = calloc(1, sizeof(dc));
	snprintf(d->printer, sizeof(d->printer), "%s", found);
	d->selected = &stock_font;
	return d;
}

int DeleteDC(dc* d)
{
	if (d == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (d->out != NULL)
		fclose(d->out);
	free(d);
	return 1;
}

/* LOGPIXELSX (88), LOGPIXELSY (90): 600; the physical offsets and the rest: 0. */
uint32_t GetDeviceCaps(dc* d, int index)
{
	(void)d;
	return (index == 88 || index == 90) ? DPI : 0;
}

int SetBkMode(dc* d, int mode)
{
	(void)mode;
	return d != NULL;
}

uint32_t SetTextAlign(dc* d, uint32_t mode)
{
	(void)mode;
	return d != NULL ? 0 : 0xFFFFFFFF;
}

void* CreateFontIndirect(const LOGFONTA* lf)
{
	font* f = calloc(1, sizeof(font));
	f->lf = *lf;
	return f;
}

void* CreateFont(int height, int width, int escapement, int orientation, int weight, int italic, int underline,
	int strikeout, int charset, int outprecision, int clipprecision, int quality, int pitch, const char* face)
{
	LOGFONTA lf = { height, width, escapement, orientation, weight, (uint8_t)italic, (uint8_t)underline,
		(uint8_t)strikeout, (uint8_t)charset, (uint8_t)outprecision, (uint8_t)clipprecision, (uint8_t)quality,
		(uint8_t)pitch, "" };
	snprintf(lf.lfFaceName, sizeof(lf.lfFaceName), "%s", face ? face : "");
	return CreateFontIndirect(&lf);
}

void* SelectObject(dc* d, font* f)
{
	font* previous;

	if (d == NULL || f == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}
	previous = d->selected;
	d->selected = f;
	return previous;
}

int DeleteObject(font* f)
{
	if (f == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (f != &stock_font)
		free(f);
	return 1;
}

/* The printer's one face, as TrueType (4): every face, or the face named. */
int EnumFonts(dc* d, const char* face, FONTENUMPROC proc, intptr_t lparam)
{
	uint8_t metrics[56] = { 0 };

	if (d == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (face != NULL && strcmp(face, stock_font.lf.lfFaceName) != 0)
		return 1;
	return proc(&stock_font.lf, metrics, 4, lparam);
}

int StartDoc(dc* d, const DOCINFOA* info)
{
	const char* folder = getenv("PELVITIA_PRINTOUT");
	char path[4096];

	if (d == NULL || info == NULL || folder == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return -1;
	}
	snprintf(path, sizeof(path), "%s/%s.txt", folder, d->printer);
	d->out = fopen(path, "a");
	if (d->out == NULL)
		return -1;
	fprintf(d->out, "document %s\n", info->lpszDocName ? info->lpszDocName : "");
	d->page = 0;
	return 1;
}

int EndDoc(dc* d)
{
	if (d == NULL || d->out == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return -1;
	}
	fclose(d->out);
	d->out = NULL;
	return 1;
}

int StartPage(dc* d)
{
	if (d == NULL || d->out == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return -1;
	}
	fprintf(d->out, "page %d\n", ++d->page);
	return 1;
}

int EndPage(dc* d)
{
	if (d == NULL || d->out == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return -1;
	}
	fflush(d->out);
	return 1;
}

int ExtTextOutA(dc* d, int x, int y, uint32_t options, const void* rect, const char* text, uint32_t count, const int32_t* dx)
{
	(void)options;
	(void)rect;
	(void)dx;
	if (d == NULL || d->out == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	fprintf(d->out, "%d %d %.*s\n", x, y, (int)count, text);
	return 1;
}

/* The text in UTF-16, written in UTF-8. */
int ExtTextOutW(dc* d, int x, int y, uint32_t options, const void* rect, const uint16_t* text, uint32_t count, const int32_t* dx)
{
	char* utf8 = malloc((size_t)count * 3 + 1);
	size_t n = 0;
	uint32_t i;
	int rc;

	for (i = 0; i < count; i++) {
		uint16_t c = text[i];
		if (c < 0x80) {
			utf8[n++] = (char)c;
		} else if (c < 0x800) {
			utf8[n++] = (char)(0xC0 | (c >> 6));
			utf8[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			utf8[n++] = (char)(0xE0 | (c >> 12));
			utf8[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			utf8[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	rc = ExtTextOutA(d, x, y, options, rect, utf8, (uint32_t)n, dx);
	free(utf8);
	return rc;
}
