/*
 * Stand-in for the Windows DLL kernel32.dll on Linux. Only the functions this program
 * reaches on this host: WOW64 file-system redirection, which Linux does not have (both
 * calls just succeed), and CreateSymbolicLink, done with symlink(2).
 * Build: cc -shared -fPIC -O2 -o libkernel32.so kernel32.c
 * Loading: Debian's /etc/mono/config maps "kernel32.dll" to "__Internal" (the process's own
 * symbols), so LD_LIBRARY_PATH alone does not reach this library; run Mono with
 * LD_PRELOAD=<this folder>/libkernel32.so (or give the assembly a dllmap to libkernel32.so).
 */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <stddef.h>
#include <unistd.h>

/* BOOL Wow64DisableWow64FsRedirection(PVOID *OldValue): nothing to disable here. */
int Wow64DisableWow64FsRedirection(void **oldValue)
{
    if (oldValue != NULL)
        *oldValue = NULL;
    return 1;
}

/* BOOL Wow64RevertWow64FsRedirection(PVOID OldValue): nothing to restore here. */
int Wow64RevertWow64FsRedirection(void *oldValue)
{
    (void)oldValue;
    return 1;
}

/*
 * BOOLEAN CreateSymbolicLink(LPCSTR lpSymlinkFileName, LPCSTR lpTargetFileName, DWORD dwFlags).
 * Returns 1 on success and 0 on failure with errno set (with SetLastError = true, Mono hands
 * errno to Marshal.GetLastWin32Error, e.g. 17 EEXIST, 2 ENOENT). The return is an int, so a
 * C# "bool" (marshalled as a 4-byte BOOL) and "[return: MarshalAs(UnmanagedType.I1)] bool"
 * both read it correctly. dwFlags (SYMBOLIC_LINK_FLAG_DIRECTORY = 1, ...) does not matter to
 * symlink(2). Paths are used as given: backslashes are not translated.
 */
int CreateSymbolicLink(const char *symlinkFileName, const char *targetFileName, unsigned int flags)
{
    (void)flags;
    if (symlinkFileName == NULL || targetFileName == NULL) {
        errno = EINVAL;
        return 0;
    }
    return symlink(targetFileName, symlinkFileName) == 0 ? 1 : 0;
}
