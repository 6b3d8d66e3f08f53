/*
 * Stand-in for the Windows window manager's user32, for Mono on Linux.
 * It is not user32: it holds only the two calls that src/Classes/NativeMethods.cs imports.
 * The project's build compiles it into libuser32.so beside AMDER.exe when the OS is not Windows.
 */
#include <stdint.h>

/* An id in Windows' range for registered messages (0xC000 to 0xFFFF),
   derived from the name alone, so that every process gets the same id for the same name. */
int RegisterWindowMessage(const char *name)
{
	uint32_t hash = 2166136261u;
	while (*name) {
		hash = (hash ^ (unsigned char)*name++) * 16777619u;
	}
	return 0xC000 + (int)(hash % 0x4000);
}

/* There is no window manager to hand the message to: nothing is delivered, FALSE is returned. */
int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
	return 0;
}
