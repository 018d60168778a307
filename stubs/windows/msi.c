/*
 * Stand-in for the Windows DLL msi.dll (Windows Installer) on Linux (Mono looks a DllImport
 * of "msi.dll" up as libmsi.so on LD_LIBRARY_PATH). Only the function this program reaches on
 * this host: MsiEnumRelatedProducts, which the installed-version checks of Configure and
 * Reconfigure call. This host has no Windows Installer, so no product is installed: every
 * upgrade code has no related product.
 * Strings are UTF-8 char* (DllImport with CharSet.Auto under Mono).
 * Build: cc -shared -fPIC -O2 -o libmsi.so msi.c
 */
#include <stddef.h>

#define ERROR_INVALID_PARAMETER 87u
#define ERROR_NO_MORE_ITEMS 259u

/*
 * UINT MsiEnumRelatedProducts(LPCSTR lpUpgradeCode, DWORD dwReserved, DWORD iProductIndex,
 *                             LPSTR lpProductBuf)
 * No product is installed here, so there is no product at any index.
 */
unsigned int MsiEnumRelatedProducts(const char *lpUpgradeCode, unsigned int dwReserved,
                                    unsigned int iProductIndex, char *lpProductBuf)
{
    (void)iProductIndex;
    if (lpUpgradeCode == NULL || dwReserved != 0 || lpProductBuf == NULL)
        return ERROR_INVALID_PARAMETER;
    return ERROR_NO_MORE_ITEMS;
}
