/* Stand-in for the Windows system libraries (user32.dll, kernel32.dll) that the dialogs call through
   P/Invoke: a window's system menu is recorded (its standard items, then those the code appends),
   window positions are accepted, and pointers are encoded as themselves. Built as libuser32.so and
   libkernel32.so for Mono, which finds them through LD_LIBRARY_PATH. */
#include <stdint.h>
#include <stdlib.h>

#define MAX_MENUS 256
#define MAX_ITEMS 64

typedef struct { intptr_t window; int count; unsigned ids[MAX_ITEMS]; } Menu;
static Menu menus[MAX_MENUS];
static int menu_count;

/* The standard system menu: Restore, Move, Size, Minimize, Maximize, a separator, Close. */
static const unsigned standard_items[] = { 0xF120, 0xF010, 0xF000, 0xF020, 0xF030, 0, 0xF060 };

int GetSystemMenu(intptr_t window, int revert)
{
    int i;
    for (i = 0; i < menu_count; i++)
        if (menus[i].window == window) break;
    if (i == menu_count) {
        if (menu_count == MAX_MENUS) return 0;
        menu_count++;
        menus[i].window = window;
        revert = 1;
    }
    if (revert) {
        menus[i].count = sizeof standard_items / sizeof standard_items[0];
        for (int k = 0; k < menus[i].count; k++) menus[i].ids[k] = standard_items[k];
    }
    return i + 1;
}

static Menu *menu(int handle) { return handle >= 1 && handle <= menu_count ? &menus[handle - 1] : NULL; }

int GetMenuItemCount(int handle) { Menu *m = menu(handle); return m ? m->count : -1; }

unsigned GetMenuItemID(int handle, int position)
{
    Menu *m = menu(handle);
    return m && position >= 0 && position < m->count ? m->ids[position] : 0xFFFFFFFFu;
}

int AppendMenuW(int handle, int flags, int id, const void *text)
{
    Menu *m = menu(handle);
    if (!m || m->count == MAX_ITEMS) return 0;
    m->ids[m->count++] = (flags & 0x800) ? 0 : (unsigned)id; /* MF_SEPARATOR */
    return 1;
}

int SetWindowPos(intptr_t window, intptr_t after, int x, int y, int cx, int cy, unsigned flags) { return 1; }

intptr_t SendMessage(intptr_t window, int message, int wparam, void *lparam) { return 0; }

void *EncodePointer(void *pointer) { return pointer; }
void *DecodePointer(void *pointer) { return pointer; }
