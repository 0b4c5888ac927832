/* Stand-in for the Win32 functions the plug-in imports from user32.dll and KERNEL32.dll; built
 * once under each name. There are no native windows here: window calls find nothing and do
 * nothing, pointers are stored unencoded. */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

void *SetFocus(void *hwnd) { (void)hwnd; return NULL; }
void *FindWindowExW(void *parent, void *after, const uint16_t *cls, const uint16_t *title) { (void)parent; (void)after; (void)cls; (void)title; return NULL; }
int GetWindowTextW(void *hwnd, uint16_t *text, int max) { (void)hwnd; if (max > 0) text[0] = 0; return 0; }
int DestroyWindow(void *hwnd) { (void)hwnd; return 1; }
void *EncodePointer(void *p) { return p; }
void *DecodePointer(void *p) { return p; }
void Sleep(unsigned ms) { usleep(ms * 1000u); }
void OutputDebugStringA(const char *s) { fputs(s, stderr); }
