/*
 * F4FHEXFH - the bridge between the runtime and a user's native external file handler.
 *
 * A replacement for the product's own bridge library (f4fhexfh.dll), written for this project
 * from its caller, part 018 ExternalFileHandler. Built with gcc into libf4fhexfh.so, which Mono
 * loads for "f4fhexfh.dll" from the application folder. 018's kernel32 calls LoadLibrary,
 * GetProcAddress and FreeLibrary are mapped to this library too (the dllmap in
 * Pelvitia.COBOL.Runtime.IO.EXFH.dll.config), where they load the user's handler with libdl.
 *
 * JMP5CLEX gets the handler's entry, the function code and the file control descriptor (FCD)
 * that B5FCD.yset_bin wrote, with the key definition area, the program's record area and the
 * file name apart. It stores the addresses of those three in the FCD's pointer slots, then calls
 * the entry as a user's handler is called: with the two operation code bytes (0xFA and the
 * operation, the function code in the order it is held in memory) and the FCD. The handler
 * answers in the FCD (its status bytes, lengths and relative record number), which 018 reads
 * back; JMP5CLEX returns what the entry returns.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

/* pointer slots of the 216-byte FCD (B5FCD.yset_bin): 8 bytes each */
#define FCD_RECORD_ADDRESS   160
#define FCD_FILENAME_ADDRESS 168
#define FCD_KEYDEF_ADDRESS   184

typedef int (*exfh_entry)(unsigned char *opcode, unsigned char *fcd);

static void put_address(unsigned char *fcd, int slot, const void *address)
{
	uint64_t value = (uint64_t)(uintptr_t)address;

	memcpy(fcd + slot, &value, sizeof value);
}

unsigned int JMP5CLEX(void *entry, uint16_t funcnum, unsigned char *fcd, unsigned char *keydef,
	unsigned char *recad, unsigned char *filename)
{
	unsigned char opcode[2];

	opcode[0] = (unsigned char)(funcnum & 0xFF);
	opcode[1] = (unsigned char)(funcnum >> 8);
	put_address(fcd, FCD_RECORD_ADDRESS, recad);
	put_address(fcd, FCD_FILENAME_ADDRESS, filename);
	put_address(fcd, FCD_KEYDEF_ADDRESS, keydef);
	return (unsigned int)((exfh_entry)entry)(opcode, fcd);
}

/* kernel32 LoadLibrary: the user's handler library by its path or name; NULL when it fails. */
void *LoadLibrary(const char *name)
{
	return dlopen(name, RTLD_NOW | RTLD_LOCAL);
}

/* kernel32 GetProcAddress: the handler's entry; NULL when the library has no such name. */
void *GetProcAddress(void *library, const char *name)
{
	return dlsym(library, name);
}

/* kernel32 FreeLibrary: nonzero on success. */
unsigned int FreeLibrary(void *library)
{
	return dlclose(library) == 0;
}
