/*
 * Stand-in for the Windows DLL advapi32.dll on Linux (Mono looks a DllImport of
 * "advapi32.dll" up as libadvapi32.so). Only the functions this program reaches on this
 * host: RegOpenKeyEx, RegGetValue and RegCloseKey, reading Mono's own file registry, so
 * that what Microsoft.Win32.Registry wrote under Mono is what they return.
 *
 * Mono's store for the machine hives: root = $MONO_REGISTRY_PATH, else /etc/mono/registry
 * (the program opens only HKEY_LOCAL_MACHINE this way). A key HKLM\SOFTWARE\Foo is the folder
 * <root>/LocalMachine/software/foo (each component lower-cased, ASCII only), its values are
 * in values.xml there, written like
 *     <values>
 *     <value name="A"
 *     type="int">1</value>
 *     <value name="B"
 *     type="string">a&amp;b</value>
 *     </values>
 * Registry views (KEY_WOW64_32KEY / KEY_WOW64_64KEY) are ignored, as Mono ignores them.
 * Strings are UTF-8 char* (DllImport with CharSet.Auto under Mono).
 * Build: cc -shared -fPIC -O2 -o libadvapi32.so advapi32.c
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0L
#define ERROR_FILE_NOT_FOUND 2L
#define ERROR_INVALID_HANDLE 6L
#define ERROR_INVALID_PARAMETER 87L
#define ERROR_MORE_DATA 234L

#define REG_SZ 1u
#define REG_DWORD 4u

#define KEY_MAGIC 0x4b455931u /* "KEY1" */

/* A handle this library made: the key's folder. */
struct key { unsigned magic; char *dir; };

/* Predefined hive handles 0x80000000..0x80000006, also sign-extended (new IntPtr((int)hive)). */
static int hive_index(void *h)
{
    uint64_t v = (uint64_t)(uintptr_t)h;
    if ((v >> 32) != 0 && (v >> 32) != 0xFFFFFFFFu)
        return -1;
    v &= 0xFFFFFFFFu;
    return (v >= 0x80000000u && v <= 0x80000006u) ? (int)(v - 0x80000000u) : -1;
}

static char *concat3(const char *a, const char *b, const char *c)
{
    size_t n = strlen(a) + strlen(b) + strlen(c) + 1;
    char *s = malloc(n);
    if (s) snprintf(s, n, "%s%s%s", a, b, c);
    return s;
}

/* Folder of a hive, or of a key handle we made; NULL when the handle is not valid. */
static char *base_dir(void *h)
{
    static const char *names[] = { "ClassesRoot", "CurrentUser", "LocalMachine", "Users",
                                   "PerformanceData", "CurrentConfig", "DynData" };
    int i = hive_index(h);
    if (i >= 0) {
        const char *root = getenv("MONO_REGISTRY_PATH");
        return concat3(root && *root ? root : "/etc/mono/registry", "/", names[i]);
    }
    struct key *k = h;
    if (k == NULL || k->magic != KEY_MAGIC)
        return NULL;
    return concat3(k->dir, "", "");
}

/* base + "/" + subkey, backslashes to '/', lower case, empty components dropped. */
static char *key_dir(const char *base, const char *sub)
{
    size_t n = strlen(base), m = sub ? strlen(sub) : 0;
    char *s = malloc(n + m + 2), *p = s + n;
    if (!s) return NULL;
    memcpy(s, base, n);
    for (size_t i = 0; i < m; i++) {
        char c = sub[i] == '\\' ? '/' : (char)tolower((unsigned char)sub[i]);
        if (c == '/' && (p == s + n || p[-1] == '/'))
            continue;
        if (p == s + n && c != '/')
            *p++ = '/';
        *p++ = c;
    }
    if (p > s + n && p[-1] == '/')
        p--;
    *p = '\0';
    return s;
}

/* Resolves hKey + lpSubKey to a folder: 0 and *dir, or an error code. */
static long open_dir(void *hKey, const char *sub, char **dir)
{
    struct stat st;
    char *base = base_dir(hKey);
    *dir = NULL;
    if (!base)
        return ERROR_INVALID_HANDLE;
    char *d = key_dir(base, sub);
    if (!d) {
        free(base);
        return ERROR_INVALID_PARAMETER;
    }
    /* A hive, or a key already opened, exists even when Mono has not made its folder. */
    if (strlen(d) > strlen(base) && (stat(d, &st) != 0 || !S_ISDIR(st.st_mode))) {
        free(d);
        free(base);
        return ERROR_FILE_NOT_FOUND;
    }
    free(base);
    *dir = d;
    return ERROR_SUCCESS;
}

/* LONG RegOpenKeyEx(HKEY hKey, LPCSTR lpSubKey, DWORD ulOptions, REGSAM samDesired, PHKEY phkResult) */
int RegOpenKeyEx(void *hKey, const char *lpSubKey, int ulOptions, int samDesired, void **hkResult)
{
    (void)ulOptions; (void)samDesired;
    char *dir;
    if (hkResult == NULL)
        return (int)ERROR_INVALID_PARAMETER;
    *hkResult = NULL;
    long rc = open_dir(hKey, lpSubKey, &dir);
    if (rc != ERROR_SUCCESS)
        return (int)rc;
    struct key *k = malloc(sizeof *k);
    if (!k) { free(dir); return (int)ERROR_INVALID_PARAMETER; }
    k->magic = KEY_MAGIC;
    k->dir = dir;
    *hkResult = k;
    return (int)ERROR_SUCCESS;
}

/* LONG RegCloseKey(HKEY hKey): frees handles made here; predefined hives need nothing. */
int RegCloseKey(void *hKey)
{
    struct key *k = hKey;
    if (hive_index(hKey) >= 0)
        return (int)ERROR_SUCCESS;
    if (k == NULL || k->magic != KEY_MAGIC)
        return (int)ERROR_INVALID_HANDLE;
    k->magic = 0;
    free(k->dir);
    free(k);
    return (int)ERROR_SUCCESS;
}

/* Decodes the XML text s[0..n) into out (never longer than s); returns the decoded length. */
static size_t xml_decode(const char *s, size_t n, char *out)
{
    static const struct { const char *ent; char c; } ents[] = {
        { "&amp;", '&' }, { "&lt;", '<' }, { "&gt;", '>' }, { "&quot;", '"' }, { "&apos;", '\'' } };
    size_t o = 0;
    for (size_t i = 0; i < n; ) {
        size_t j;
        for (j = 0; j < 5; j++) {
            size_t l = strlen(ents[j].ent);
            if (i + l <= n && strncmp(s + i, ents[j].ent, l) == 0) {
                out[o++] = ents[j].c;
                i += l;
                break;
            }
        }
        if (j == 5)
            out[o++] = s[i++];
    }
    return o;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    char *buf = NULL;
    size_t len = 0, cap = 0, r;
    if (!f) return NULL;
    do {
        if (len + 4096 + 1 > cap) {
            char *nb = realloc(buf, cap = 2 * cap + 4096 + 1);
            if (!nb) { free(buf); fclose(f); return NULL; }
            buf = nb;
        }
        r = fread(buf + len, 1, cap - len - 1, f);
        len += r;
    } while (r > 0);
    fclose(f);
    buf[len] = '\0';
    return buf;
}

/* Value of attribute attr inside the tag text [p, end), decoded into a new string. */
static char *attr(const char *p, const char *end, const char *attr)
{
    size_t al = strlen(attr);
    for (; p + al + 1 < end; p++) {
        if (strncmp(p, attr, al) == 0 && p[al] == '=' && p[al + 1] == '"' && isspace((unsigned char)p[-1])) {
            const char *v = p + al + 2, *q = memchr(v, '"', (size_t)(end - v));
            if (!q) return NULL;
            char *s = malloc((size_t)(q - v) + 1);
            if (s) s[xml_decode(v, (size_t)(q - v), s)] = '\0';
            return s;
        }
    }
    return NULL;
}

/*
 * Finds value `name` in values.xml text and writes its text, NUL-terminated, into out (which
 * has room for the raw text plus 1 byte): strings as they are, numbers as Mono wrote them
 * (decimal). Returns the data length in bytes (with terminator) or -1 when missing.
 */
static long find_value(char *xml, const char *name, char *out, unsigned *type)
{
    for (char *p = xml; (p = strstr(p, "<value")) != NULL; p++) {
        char *gt = strchr(p, '>');
        if (!gt || !isspace((unsigned char)p[6])) continue;
        char *n = attr(p, gt, "name"), *t = attr(p, gt, "type");
        int match = n && strcmp(n, name) == 0;
        free(n);
        if (!match) { free(t); continue; }
        const char *body = gt + 1, *bend = body;
        if (gt[-1] != '/') {
            char *e = strstr(body, "</value>");
            bend = e ? e : body;
        }
        *type = t && strcmp(t, "int") == 0 ? REG_DWORD : REG_SZ;
        free(t);
        size_t len = xml_decode(body, (size_t)(bend - body), out);
        out[len++] = '\0';
        return (long)len;
    }
    return -1;
}

/*
 * LONG RegGetValue(HKEY hkey, LPCSTR lpSubKey, LPCSTR lpValue, DWORD dwFlags, LPDWORD pdwType,
 *                  PVOID pvData, LPDWORD pcbData)
 * dwFlags (RRF_RT_* type restrictions) are ignored: the value is returned whatever its type.
 * The program reads DWORD and string values this way; the value name is matched exactly.
 */
int RegGetValue(void *hKey, const char *lpSubKey, const char *lpValue, int dwFlags,
                unsigned *pdwType, void *pvData, unsigned *pcbData)
{
    (void)dwFlags;
    char *dir, *path, *xml, *buf;
    unsigned type = 0;
    long rc = open_dir(hKey, lpSubKey, &dir), len = -1;
    if (rc != ERROR_SUCCESS)
        return rc;
    if (pvData != NULL && pcbData == NULL) { free(dir); return ERROR_INVALID_PARAMETER; }
    path = concat3(dir, "/", "values.xml");
    free(dir);
    xml = path ? read_file(path) : NULL;
    free(path);
    if (!xml)
        return ERROR_FILE_NOT_FOUND;
    buf = malloc(strlen(xml) + 1);
    if (buf)
        len = find_value(xml, lpValue ? lpValue : "", buf, &type);
    free(xml);
    if (len < 0) {
        free(buf);
        return ERROR_FILE_NOT_FOUND;
    }
    if (pdwType)
        *pdwType = type;
    rc = ERROR_SUCCESS;
    if (pvData != NULL && (unsigned long)len > *pcbData)
        rc = ERROR_MORE_DATA;
    else if (pvData != NULL)
        memcpy(pvData, buf, (size_t)len);
    if (pcbData)
        *pcbData = (unsigned)len;
    free(buf);
    return rc;
}
