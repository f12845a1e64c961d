/* Stand-in for the three user32.dll calls of TBMDIPC and VALNENEXMessageTools (Mono maps user32.dll to
 * libuser32.so via VALNENEX.dll.config). There are no Win32 windows here: EnumWindows enumerates none,
 * so TBMDIPC finds no archive window and ExecuteNTCSFunction takes its param-file path.
 * Build: gcc -shared -fPIC -o libuser32.so user32.c */
#include <stdint.h>

typedef int (*EnumWindowsProc)(intptr_t hwnd, int lParam);

int EnumWindows(EnumWindowsProc lpEnumFunc, int lParam)
{
	(void)lpEnumFunc; (void)lParam;
	return 1;
}

int GetClassName(intptr_t hWnd, char *lpClassName, int nMaxCount)
{
	(void)hWnd;
	if (lpClassName != 0 && nMaxCount > 0)
		lpClassName[0] = 0;
	return 0;
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	(void)hwnd; (void)msg; (void)wparam; (void)lparam;
	return 0;
}
