/* Stand-in for the two user32.dll calls of ZENDENIA direct's Options_Load under Mono.
   X11 windows have no system menu: GetSystemMenu hands back the window it is given,
   and InsertMenu accepts the item. Built as libuser32.so beside WelleVik.exe. */
#include <stdint.h>

void *GetSystemMenu(void *hWnd, int32_t bRevert)
{
    (void)bRevert;
    return hWnd;
}

int32_t InsertMenu(void *hMenu, int32_t wPosition, int32_t wFlags, int32_t wIDNewItem, const char *lpNewItem)
{
    (void)hMenu; (void)wPosition; (void)wFlags; (void)wIDNewItem; (void)lpNewItem;
    return 1;
}
