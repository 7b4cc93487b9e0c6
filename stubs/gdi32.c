/* Stand-in for gdi32.dll's AddFontMemResourceEx, which Mono maps to libgdiplus where it has no entry point; Selvinex.dll.config maps the call here (built by src/Selvinex.csproj with gcc). */
/*
 * Under Mono, TextRenderer draws through libgdiplus with the font family that
 * SelvinexGraphics hands it (the installed one of the same name, else the one in
 * its PrivateFontCollection), so there is no second font table to register
 * with. What is left to do is the call's own contract: check the data, report
 * how many fonts it holds and hand back a non-zero handle, or zero for data that
 * is no font.
 */
#include <stdint.h>
#include <stddef.h>

static uint32_t read32(const unsigned char *p)
{
	return ((uint32_t)p[0] << 24) | ((uint32_t)p[1] << 16) | ((uint32_t)p[2] << 8) | p[3];
}

static uintptr_t handles;

void *AddFontMemResourceEx(const void *data, uint32_t size, void *reserved, uint32_t *fonts)
{
	const unsigned char *bytes = data;
	uint32_t count = 0;

	(void)reserved;
	if (bytes != NULL && size >= 12)
	{
		uint32_t tag = read32(bytes);
		if (tag == 0x00010000 || tag == 0x4F54544F /* OTTO */ || tag == 0x74727565 /* true */)
			count = 1;
		else if (tag == 0x74746366 /* ttcf */)
			count = read32(bytes + 8);
	}
	if (fonts != NULL)
		*fonts = count;
	return count == 0 ? NULL : (void *)++handles;
}
