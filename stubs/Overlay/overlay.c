/*
 * Plain stand-in for the overlay libraries the print driver of part 019 calls: the overlay
 * engine (F5FHOVLD.dll, its ZCOVDLIBMN) and the printer driver's overlay module (F3EWLOVL.DLL),
 * mapped to this library by the dllmap in that part's .dll.config. Both are outside products,
 * not rebuilt: this library answers as when no overlay is installed. The engine cannot be
 * loaded, so the driver drops the overlay (its work area stays unset and nothing else of the
 * engine is called); the driver's module registers no overlay and no scale.
 */
#include <stdint.h>

#define FOERR_NOT_INSTALLED	-1
#define ERROR_MOD_NOT_FOUND	126

/* F5FHOVLD: loading the conversion library for the output mode fails. */
int foprintload(const char* fname, uint16_t cnvmode, int* errinf, void* parablk)
{
	(void)fname;
	(void)cnvmode;
	(void)parablk;
	if (errinf != 0)
		*errinf = ERROR_MOD_NOT_FOUND;
	return FOERR_NOT_INSTALLED;
}

int16_t foprintdelete(void* parablk)
{
	(void)parablk;
	return 0;
}

/* F3EWLOVL: no overlay or scale is registered with the driver. */
static int not_installed(int* errinf)
{
	if (errinf != 0)
		*errinf = ERROR_MOD_NOT_FOUND;
	return 0;
}

int Pr_SetOverlay(const char* printer, const char* overlay, void* offset, void* devmode, int* errinf)
{
	(void)printer;
	(void)overlay;
	(void)offset;
	(void)devmode;
	return not_installed(errinf);
}

int Pr_ClearOverlay(const char* printer, void* devmode, int* errinf)
{
	(void)printer;
	(void)devmode;
	return not_installed(errinf);
}

int Pr_SetScale(const char* printer, int scale, void* devmode, int* errinf)
{
	(void)printer;
	(void)scale;
	(void)devmode;
	return not_installed(errinf);
}

int Pr_ClearScale(const char* printer, void* devmode, int* errinf)
{
	(void)printer;
	(void)devmode;
	return not_installed(errinf);
}
