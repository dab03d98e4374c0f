/* Stand-in for the part of Windows' User32 that NativeMethods calls: each window's system menu, held in
 * memory. A window's menu starts with the seven items of a default system menu (Restore, Move, Size,
 * Minimize, Maximize, a separator and Close); asking for it with revert restores them and, as on
 * Windows, returns no menu. */
#include <stddef.h>

#define DEFAULT_ITEMS 7
#define MAX_WINDOWS 64

typedef struct { void *hwnd; int count; int used; } Menu;

static Menu menus[MAX_WINDOWS];

static Menu *MenuOf(void *hwnd)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (menus[i].used && menus[i].hwnd == hwnd)
            return &menus[i];
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (!menus[i].used)
        {
            menus[i].used = 1;
            menus[i].hwnd = hwnd;
            menus[i].count = DEFAULT_ITEMS;
            return &menus[i];
        }
    return NULL;
}

void *GetSystemMenu(void *hwnd, int revert)
{
    Menu *menu = MenuOf(hwnd);
    if (menu == NULL || !revert)
        return menu;
    menu->count = DEFAULT_ITEMS;
    return NULL;
}

int GetMenuItemCount(void *hmenu)
{
    return hmenu == NULL ? -1 : ((Menu *)hmenu)->count;
}

int RemoveMenu(void *hmenu, int position, int flags)
{
    Menu *menu = hmenu;
    (void)flags;
    if (menu == NULL || position < 0 || position >= menu->count)
        return 0;
    menu->count--;
    return 1;
}

int DrawMenuBar(void *hwnd)
{
    (void)hwnd;
    return 1;
}
