/*
 * Stand-in for the Windows DLL kernel32.dll on Linux. Only the functions this program
 * reaches on this host: WOW64 file-system redirection, which Linux does not have (both
 * calls just succeed), CreateSymbolicLink, done with symlink(2), and GetVersionEx, which
 * answers a Windows 7 SP1 workstation (this host has no Windows version of its own).
 * Build: cc -shared -fPIC -O2 -o libkernel32.so kernel32.c
 * Loading: Debian's /etc/mono/config maps "kernel32.dll" to "__Internal" (the process's own
 * symbols), so LD_LIBRARY_PATH alone does not reach this library; run Mono with
 * LD_PRELOAD=<this folder>/libkernel32.so (or give the assembly a dllmap to libkernel32.so).
 */
#define _POSIX_C_SOURCE 200809L
#include <errno.h>
#include <stddef.h>
#include <string.h>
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

/* OSVERSIONINFOEXA: with CharSet.Auto, Mono marshals the 128-character string as 128 bytes. */
struct osversioninfoex {
    unsigned int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char szCSDVersion[128];
    unsigned short wServicePackMajor, wServicePackMinor, wSuiteMask;
    unsigned char wProductType, wReserved;
};

#define ERROR_INSUFFICIENT_BUFFER 122
#define VER_PLATFORM_WIN32_NT 2
#define VER_SUITE_SINGLEUSERTS 0x0100
#define VER_NT_WORKSTATION 1

/*
 * BOOL GetVersionEx(LPOSVERSIONINFOEXA lpVersionInformation): Windows 7 SP1 (6.1, build 7601),
 * a workstation. As on Windows, dwOSVersionInfoSize must be the size of OSVERSIONINFOA (the
 * fields up to szCSDVersion are filled) or of OSVERSIONINFOEXA; otherwise it fails with
 * ERROR_INSUFFICIENT_BUFFER, handed on as errno.
 */
int GetVersionEx(struct osversioninfoex *info)
{
    const unsigned int size = info == NULL ? 0 : info->dwOSVersionInfoSize;
    if (size != offsetof(struct osversioninfoex, wServicePackMajor) && size != sizeof *info) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    info->dwMajorVersion = 6;
    info->dwMinorVersion = 1;
    info->dwBuildNumber = 7601;
    info->dwPlatformId = VER_PLATFORM_WIN32_NT;
    memset(info->szCSDVersion, 0, sizeof info->szCSDVersion);
    strcpy(info->szCSDVersion, "Service Pack 1");
    if (size == sizeof *info) {
        info->wServicePackMajor = 1;
        info->wServicePackMinor = 0;
        info->wSuiteMask = VER_SUITE_SINGLEUSERTS;
        info->wProductType = VER_NT_WORKSTATION;
        info->wReserved = 0;
    }
    return 1;
}
