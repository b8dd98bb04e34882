/* Stand-in for P2CNative.dll, the native engine behind LanneTra's DllImport("P2CNative").
 * Shared declarations of its C files. Not the engine: it serves this machine's files and
 * folders, runs find/index/detect over them, parses no container and never accepts a licence. */
#ifndef P2C_H
#define P2C_H

#include <stdint.h>
#include <stddef.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
#define PLUGIN_ID "nfs_plugin"
#define EML_PLUGIN "eml_plugin"

typedef uint16_t wch;                          /* LPWStr under Mono: UTF-16, 2 bytes */
typedef void *(*alloc_fn)(int count);          /* UtilsLib.Native.AllocHandler */
typedef void (*recv_fn)(const wch *s, int len); /* StringReceiverHandler: NUL-ended UTF-16 */

/* NativeExceptionType (ConnectionEnums.cs) */
enum { neUnknownError, neBadAlloc, neStdException, neWrongParams, neWin32Fail, neNotSupported,
       neOIError, neStorageError, neGeneralNetworkError, neRequiredPluginSetings, neInterrupted,
       neOpenFailed, neWrongPassword, neInitError, neFileError, neCantMountNetworkDrive,
       neSharingViolation, neNotFound, neReadOnlyError };
/* StreamFormatType and VariantType */
enum { fInt32 = 3, fUInt32 = 7, fUInt64 = 8, fUTF16 = 9, fBinary = 11, fBool = 13, fDate = 14 };
enum { vtStream = 1, vtRandomStream = 2, vtStorage = 3 };

void *nerr(int type, const char *what);
void *errno_err(void);
#define NOT_SUPPORTED() nerr(neNotSupported, "Not supported")

char *u8(const wch *s);                        /* UTF-16 -> malloc'd UTF-8 */
wch *u16(const char *s, int *len);             /* UTF-8 -> malloc'd UTF-16, NUL-ended */
void send_str(recv_fn r, const char *s);

typedef struct { unsigned char *p; size_t n, cap; } buf;
void b_put(buf *b, const void *d, size_t n);
void b_i8(buf *b, int v);
void b_i16(buf *b, int v);
void b_i32(buf *b, int32_t v);
void b_i64(buf *b, int64_t v);
void b_wstr(buf *b, const char *s);            /* ParseHelper form: Int32 byte count, UTF-16LE, NUL */
void *give(alloc_fn a, const void *d, size_t n, size_t elem); /* copy into managed array */

/* Reader for buffers built with ParseHelper.WriteWString */
typedef struct { const unsigned char *p; size_t n, i; int ok; } rd;
int32_t r_i32(rd *r);
int r_u8(rd *r);
const unsigned char *r_bytes(rd *r, size_t n);
char *r_wstr(rd *r);

/* Handles (IntPtr) are pointers to these; kind tells them apart in CloseResource/CloneVariant */
enum { K_STG = 0x5347, K_STM, K_SRC, K_ADP };
typedef struct mstream { char *name; int fmt, prop; unsigned char *d; size_t n; struct mstream *next; } mstream;
typedef struct { int kind; char *path; int root; mstream *mem; char *eml; } Stg; /* eml: kind in a mail store (eml.c) */
typedef struct { int kind; char *name; int fmt, prop, rnd, fd; char *path; unsigned char *d; int64_t n, pos; } Stm;
typedef struct { void *pData; int32_t type; int32_t pad; } VDI; /* VariantDescriptorInfo */

Stg *stg_new(const char *path, int root);
int ls_dir(const char *path, char ***names, int follow);
void free_names(char **names, int n);
const char *stg_id(const Stg *s);
int64_t filetime(struct timespec t);
int64_t btime(const char *path);
uint32_t attrs(const char *name, const struct stat *st);
int detect_ext(const char *name);
int detect_category(int32_t id);
mstream *ms_add(mstream **l, const char *name, int fmt, int prop, const void *d, size_t n);
void ms_str(mstream **l, const char *name, const char *v);
EXPORT void *CloseResource(void *o);
void obs_report(void *obs, const void *d, int32_t n, int32_t state);

/* The mail store of .eml messages (eml.c) */
typedef void (*eml_fn)(void *ctx, const char *url, const char *upath, const char *name, const unsigned char *text, size_t n);
int eml_plugin(const wch *id);
void *eml_probe(const char *path, const struct stat *st);
Stg *eml_of(const void *vdi);
const char *eml_id(const Stg *s);
mstream *eml_streams(const Stg *s);
Stm *eml_text(const Stg *s);
int eml_children(const Stg *s, const void *params, int size, char ***ids);
Stg *eml_child(const Stg *s, const char *id);
void *eml_open(const Stg *s, const char *rel, Stg **out);
void eml_each(const char *path, const char *kind, const char *url, const char *upath, eml_fn fn, void *ctx);
void *eml_set_skip(int append, const uint8_t *d, int32_t n);
void *eml_get_skip(const uint8_t *ids, int32_t n, alloc_fn a);
void *eml_export(const wch *plugin, const VDI *root, const wch **urls, void **items, int32_t n, const wch **paths,
                 int32_t npaths, const Stg *opts, const wch *to, void *obs);
int find_holds(const unsigned char *p, size_t n, const unsigned char *d, size_t dn); /* sessions.c */

#endif
