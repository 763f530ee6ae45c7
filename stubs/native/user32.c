/* Stand-in for the parts of Windows' user32 that the program calls, built as user32.dll. X11 gives
   the program no window menu and no dialog windows of Windows' classes, so each call answers as
   Windows does when there is nothing to act on. */
#include <stdint.h>

void *GetSystemMenu(void *window, int revert) { return 0; }
int InsertMenuA(void *menu, int position, int flags, int id, const char *text) { return 0; }
int SetForegroundWindow(void *window) { return 0; }
/* No windows found: FALSE, and the callback is never called. */
int EnumThreadWindows(int thread, int (*callback)(void *, void *), void *param) { return 0; }
int GetClassNameA(void *window, char *buffer, int size) { if (buffer && size > 0) buffer[0] = 0; return 0; }
int GetWindowRect(void *window, int32_t *rect) { return 0; }
int MoveWindow(void *window, int x, int y, int width, int height, int repaint) { return 0; }
