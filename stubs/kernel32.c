/* Plain stand-in for the Windows DLL kernel32.dll, for running under Mono, which loads
   libkernel32.so from beside the assembly for [DllImport("kernel32.dll")]. It exports only the
   function the library calls, without any effect. */
#include <unistd.h>
#include <sys/syscall.h>

int GetCurrentThreadId(void) { return (int)syscall(SYS_gettid); }
