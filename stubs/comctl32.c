/* Plain stand-in for the Windows DLL comctl32.dll, for running under Mono, which loads
   libcomctl32.so from beside the assembly for [DllImport("comctl32.dll")]. It exports only the
   function the library calls, without any effect: there are no common control classes to
   register here. */

int InitCommonControlsEx(const void *icc) { return 1; }
