/* Plain stand-in for the Windows DLL user32.dll, for running under Mono, which loads
   libuser32.so from beside the assembly for [DllImport("user32.dll")] and looks each function up
   by its plain name first (then NameA / NameW). It exports only the functions the library calls,
   and none of them has an effect: there is no Windows window manager here, so a hook gets a handle
   but is never called back, messages are answered with 0 and window data reads as 0. */
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>

int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, int flags) { return 1; }
intptr_t SendMessage(void *hwnd, unsigned msg, intptr_t wParam, intptr_t lParam) { return 0; }
int GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtr(void *hwnd, int index) { return 0; }
intptr_t SetWindowLongPtr(void *hwnd, int index, intptr_t value) { return 0; }
int IsChild(void *parent, void *hwnd) { return 0; }
int GetClassName(void *hwnd, char *name, int max) { return 0; }
/* Every window belongs to this process and to the calling thread. */
int GetWindowThreadProcessId(void *hwnd, int *pid) { *pid = getpid(); return (int)syscall(SYS_gettid); }
/* A distinct non-zero handle per hook, so the caller can unhook it later. */
void *SetWindowsHookEx(int type, void *proc, void *module, int thread) { static intptr_t last; return (void *)++last; }
intptr_t CallNextHookEx(void *hook, int code, intptr_t wParam, intptr_t lParam) { return 0; }
int UnhookWindowsHookEx(void *hook) { return 1; }
void *BeginPaint(void *hwnd, void *ps) { return 0; }
int EndPaint(void *hwnd, const void *ps) { return 1; }
