/* Stand-in for P2CNative.dll (LanneTra NativeWrappers, Utils, PluginContexts): native
 * exceptions, strings, the licence calls (which always refuse), global init, connections,
 * contexts, observers and the small helpers. Storages are in storage.c, sessions in sessions.c. */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "p2c.h"

/* ---------- native exceptions (BaseNativeException.cs) ---------- */
typedef struct { int type, number; char what[256]; } NExc;

void *nerr(int type, const char *what)
{
    NExc *e = calloc(1, sizeof *e);
    e->type = type;
    strncpy(e->what, what ? what : "", sizeof e->what - 1);
    return e;
}

void *errno_err(void)
{
    return errno == ENOENT || errno == ENOTDIR ? nerr(neNotFound, strerror(errno))
                                               : nerr(neStdException, strerror(errno));
}

EXPORT int32_t GetType_INativeException(NExc *e) { return e->type; }
EXPORT void dtor_INativeException(NExc *e) { free(e); }
EXPORT int32_t GetNumber_BaseNumberException(NExc *e) { return e->number; }
EXPORT void What_StdException(NExc *e, recv_fn r) { send_str(r, e->what); }

/* NativeStatus -> NativeExceptionType; stSuccess gives no exception. */
EXPORT void *DispatchNativeException(int32_t status, int32_t data)
{
    static const int map[] = { -1, neUnknownError, neBadAlloc, neWrongParams, neNotSupported,
        neWin32Fail, neNotFound, neNotFound, neGeneralNetworkError, neOIError, neStorageError,
        neRequiredPluginSetings, neInterrupted, neOpenFailed, neWrongPassword, neInitError, neFileError };
    if (status == 0)
        return NULL;
    NExc *e = nerr(status > 0 && status < 17 ? map[status] : neUnknownError, "Native error");
    e->number = data;
    return e;
}

/* ---------- strings and buffers ---------- */
char *u8(const wch *s)
{
    size_t n = 0, o = 0;
    while (s && s[n]) n++;
    char *r = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) r[o++] = c;
        else if (c < 0x800) { r[o++] = 0xC0 | c >> 6; r[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { r[o++] = 0xE0 | c >> 12; r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
        else { r[o++] = 0xF0 | c >> 18; r[o++] = 0x80 | (c >> 12 & 63); r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
    }
    r[o] = 0;
    return r;
}

wch *u16(const char *s, int *len)
{
    const unsigned char *p = (const unsigned char *)s;
    wch *r = malloc((strlen(s) * 2 + 1) * sizeof(wch));
    int o = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
        if (c >= 0x10000) { c -= 0x10000; r[o++] = 0xD800 + (c >> 10); r[o++] = 0xDC00 + (c & 0x3FF); }
        else r[o++] = c;
    }
    r[o] = 0;
    if (len) *len = o;
    return r;
}

void send_str(recv_fn r, const char *s)
{
    int n;
    wch *w = u16(s, &n);
    if (r) r(w, n);
    free(w);
}

void b_put(buf *b, const void *d, size_t n)
{
    if (b->n + n > b->cap) {
        b->cap = (b->n + n) * 2 + 64;
        b->p = realloc(b->p, b->cap);
    }
    memcpy(b->p + b->n, d, n);
    b->n += n;
}
void b_i8(buf *b, int v) { unsigned char c = v; b_put(b, &c, 1); }
void b_i16(buf *b, int v) { int16_t x = v; b_put(b, &x, 2); }
void b_i32(buf *b, int32_t v) { b_put(b, &v, 4); }
void b_i64(buf *b, int64_t v) { b_put(b, &v, 8); }
void b_wstr(buf *b, const char *s)
{
    int n;
    wch *w = u16(s ? s : "", &n);
    b_i32(b, n * 2 + 2);
    b_put(b, w, n * 2 + 2);
    free(w);
}

/* Fills a managed Allocator<T>; nothing is allocated for an empty result. */
void *give(alloc_fn a, const void *d, size_t n, size_t elem)
{
    if (!n || !a) return NULL;
    void *p = a((int)n);
    if (p) memcpy(p, d, n * elem);
    return p;
}

int32_t r_i32(rd *r)
{
    const unsigned char *p = r_bytes(r, 4);
    int32_t v = 0;
    if (p) memcpy(&v, p, 4);
    return v;
}
int r_u8(rd *r) { const unsigned char *p = r_bytes(r, 1); return p ? *p : 0; }
const unsigned char *r_bytes(rd *r, size_t n)
{
    if (!r->ok || n > r->n - r->i) { r->ok = 0; return NULL; }
    r->i += n;
    return r->p + r->i - n;
}
char *r_wstr(rd *r)
{
    int32_t n = r_i32(r);
    const unsigned char *p = n < 0 ? (r->ok = 0, NULL) : r_bytes(r, n);
    wch *w = calloc(n / 2 + 1, sizeof(wch));
    if (p) memcpy(w, p, n & ~1);
    char *s = u8(w);
    free(w);
    return s;
}

/* ---------- licence (LicenseInfo.cs): no key is valid, no trial is granted ---------- */
#define REG_NO_KEY 14 /* RegistrationStatus.NoKey: first value after InvalidHardwareLicense */
EXPORT void CheckRegistrationStatus(int32_t *exec, int32_t *days, void (*cb)(int32_t))
{
    *exec = 0;
    *days = 0;
    if (cb) cb(REG_NO_KEY);
}
EXPORT int32_t GetLicenceVersion(void) { return 0; }
EXPORT void GetHardwareId(char *s) { if (s) *s = 0; }
EXPORT int32_t RegGetLicenseInfo(char *name, char *company)
{
    if (name) *name = 0;
    if (company) *company = 0;
    return 0;
}
EXPORT int32_t InstallSmartKey(const char *key) { (void)key; return 0; }
EXPORT int32_t IsPermanentKey(void) { return 0; }
EXPORT int32_t DoesAllowTemporaryKey(void) { return 0; }
EXPORT void GetTrialStatus(int32_t *days, int32_t *exec) { *days = 0; *exec = 0; }
EXPORT const char *LicensingName(void) { return "Not licensed"; }
EXPORT const char *LicensingVersion(void) { return "0"; }

/* ---------- global init and connections (ConnectionManager.cs, *Connection.cs) ---------- */
static void *g_cb[6], *c_cb[6];
EXPORT void *P2cGlobalInit(void *log, void *error, void *exc, void *dongleFail, void *dongleClose, void *dongleFound)
{
    void *v[6] = { log, error, exc, dongleFail, dongleClose, dongleFound };
    memcpy(g_cb, v, sizeof v);
    return NULL;
}
EXPORT void *P2cGlobalUninit(void) { memset(g_cb, 0, sizeof g_cb); return NULL; }
EXPORT void RegisterConnectionCallbacks(void *a, void *b, void *c, void *d, void *e, void *f)
{
    void *v[6] = { a, b, c, d, e, f };
    memcpy(c_cb, v, sizeof v);
}

/* Holder for the objects the wrappers only create and destroy: connection, contexts, log
 * adapter, enum observer. They keep the callbacks they were given. */
typedef struct { void *cb[8]; } Holder;
static void *hold(void **self, int n, void **cb)
{
    Holder *h = calloc(1, sizeof *h);
    if (n) memcpy(h->cb, cb, n * sizeof(void *));
    *self = h;
    return NULL;
}
static void *unhold(void *h) { free(h); return NULL; }

EXPORT void *CreateLocalConnection(const wch *plugins, const wch *mutexName, int32_t prio, int32_t work, void **self)
{
    (void)plugins; (void)mutexName; (void)prio; (void)work;
    return hold(self, 0, NULL);
}
EXPORT void *DestroyLocalConnection(void *self) { return unhold(self); }
/* No agent runs on other hosts: a remote connection fails as the wrapper expects. */
EXPORT void *Create_CP2cBaseConnection(uint32_t addr, int32_t port, void **self)
{
    (void)addr; (void)port; (void)self;
    return nerr(neStdException, "RPC.ConnectionFailed");
}
EXPORT void *Destroy_CP2cBaseConnection(void *self) { return unhold(self); }

EXPORT void *ctor_UserContextCaller(void *a, void *b, void *c, void *guiLog, void *devLog, const wch *temp, void **self)
{
    (void)guiLog; (void)devLog; (void)temp;
    void *v[] = { a, b, c };
    return hold(self, 3, v);
}
EXPORT void *dtor_UserContextCaller(void *self) { return unhold(self); }
EXPORT void *ctor_ImageContextCaller(void *a, void *b, void *c, void *d, void *e, void *f, void *g, void **self)
{
    void *v[] = { a, b, c, d, e, f, g };
    return hold(self, 7, v);
}
EXPORT void *dtor_ImageContextCaller(void *self) { return unhold(self); }
EXPORT void *ctor_NemxContextCaller(void *a, void *b, void *c, void *d, void *e, void *f, void **self)
{
    void *v[] = { a, b, c, d, e, f };
    return hold(self, 6, v);
}
EXPORT void *dtor_NemxContextCaller(void *self) { return unhold(self); }
EXPORT void *ctor_RegistrySkipContextCaller(void *approve, const wch *url, void **self)
{
    (void)url;
    return hold(self, 1, &approve);
}
EXPORT void *dtor_RegistrySkipContextCaller(void *self) { return unhold(self); }
EXPORT void *ctor_LogAdapter(void *cb, void **self) { return hold(self, 1, &cb); }
EXPORT void *dtor_LogAdapter(void *self) { return unhold(self); }
EXPORT void *ctor_CEnumObserver(void **self, void *progress, void *progressExt, void *finished, void *ping)
{
    void *v[] = { progress, progressExt, finished, ping };
    return hold(self, 4, v);
}
EXPORT void *dtor_CEnumObserver(void *self) { return unhold(self); }

/* The processors need no state of their own: each handle is the connection. */
EXPORT void *GetProcessors_Connection(void *self, void **sessions, void **storage, void **index, void **find,
    void **detect, void **export, void **agentInfo)
{
    *sessions = *storage = *index = *find = *detect = *export = *agentInfo = self;
    return NULL;
}

/* Exporting through the engine's export plugins is not rebuilt, but the mail store's messages as .eml files (eml.c). */
EXPORT void *ExportByURL_ExportProcessor(void *self, void *ctx, const wch *id, const wch *desc, const wch *plugin,
    const wch **urls, int32_t nurls, void *root, const wch **paths, int32_t npaths, void *opts, const wch *to, void *obs)
{
    if (eml_of(root)) return eml_export(plugin, root, urls, NULL, nurls, paths, npaths, opts, to, obs);
    (void)self; (void)ctx; (void)id; (void)desc; (void)plugin; (void)urls; (void)nurls; (void)root;
    (void)paths; (void)npaths; (void)opts; (void)to; (void)obs;
    return NOT_SUPPORTED();
}
EXPORT void *ExportByPath_ExportProcessor(void *self, void *ctx, const wch *id, const wch *desc, const wch *plugin,
    void **storages, int32_t n, const wch **paths, int32_t npaths, void *opts, const wch *to, const wch **dbUrls,
    int32_t ndb, void *obs)
{
    if (n > 0 && eml_of(storages[0])) return eml_export(plugin, NULL, NULL, storages, n, paths, npaths, opts, to, obs);
    (void)self; (void)ctx; (void)id; (void)desc; (void)plugin; (void)storages; (void)n; (void)paths;
    (void)npaths; (void)opts; (void)to; (void)dbUrls; (void)ndb; (void)obs;
    return NOT_SUPPORTED();
}

/* Stopper made by CreateStopper_StorageProcessor: a flag. */
EXPORT void *Stop_IStopper(int32_t *self) { *self = 1; return NULL; }
EXPORT void *dtor_IStopper(int32_t *self) { free(self); return NULL; }

/* ---------- helpers (Utils/NativeUtils.cs, LogCryptor.cs, Parsers/ErrorMessage.cs) ---------- */
EXPORT void *IsP2xPath(const wch *path, int32_t *val) { (void)path; *val = 0; return NULL; }

static struct timespec ft2ts(int64_t ft)
{
    struct timespec t = { 0, UTIME_OMIT };
    if (ft > 0) {
        ft -= 116444736000000000LL;
        t.tv_sec = ft / 10000000;
        t.tv_nsec = ft % 10000000 * 100;
    }
    return t;
}

/* Sets access and modification times; the ReadOnly attribute (1) drops a file's write bits (a
 * folder's, as on Windows, stays writable). */
EXPORT void *SetFileInfo(const wch *path, int64_t created, int64_t accessed, int64_t written, int64_t changed, uint32_t attr)
{
    (void)created; (void)changed;
    char *p = u8(path);
    struct timespec t[2] = { ft2ts(accessed), ft2ts(written) };
    struct stat st;
    void *r = utimensat(AT_FDCWD, p, t, 0) ? errno_err() : NULL;
    if (!r && (attr & 1) && !stat(p, &st) && !S_ISDIR(st.st_mode))
        chmod(p, st.st_mode & ~0222);
    free(p);
    return r;
}

/* Makes the file ready (created empty, or the existing one) and gives no handle: Mono's FileStream
 * takes no descriptor it did not open itself, so NativeUtils opens the file by its path. */
EXPORT void *GetWritableHandleCall(const wch *path, int32_t openExisting, intptr_t *handle)
{
    char *p = u8(path);
    int fd = open(p, openExisting ? O_RDWR : O_RDWR | O_CREAT | O_TRUNC, 0644);
    free(p);
    if (fd < 0) return errno_err();
    close(fd);
    *handle = 0;
    return NULL;
}
EXPORT void *CloseHandleCall(const wch *path, const wch *source) { (void)path; (void)source; return NULL; }

/* Allocated with malloc: the caller's LocalFree must map to free(). */
EXPORT wch *GetFileErrorString(int32_t code)
{
    char s[32];
    snprintf(s, sizeof s, "File error %d", code);
    return u16(s, NULL);
}

/* No cipher is written: the log "cipher" copies the bytes through unchanged. */
EXPORT void *BlockEncrypt(const unsigned char *msg, int32_t size, void *result)
{
    memcpy(result, msg, size);
    return NULL;
}
EXPORT void *BlockDecrypt(const unsigned char *msg, int32_t size, void *result)
{
    memcpy(result, msg, size);
    return NULL;
}
