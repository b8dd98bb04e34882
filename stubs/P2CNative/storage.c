/* Stand-in for P2CNative.dll: storages, streams, the storage processor and the stream detectors
 * manager (StorageWrapper.cs, StreamWrapper.cs, RandomStreamWrapper.cs, StorageProcessor.cs,
 * MovableObjectSource.cs, StorageContainer.cs, StreamDetectorManager.cs, DetectHelper.cs).
 * Folders of this machine are storages, files are storages with a "binary_file" random stream,
 * the other named streams carry the names, type, attributes and times. Containers (disk images,
 * archives, mail stores but .eml messages, which eml.c serves) are not parsed: opening their content
 * answers "not supported". */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>
#include <unistd.h>
#include "p2c.h"

/* ---------- paths ---------- */
static char *fix_path(const wch *w)
{
    char *p = u8(w);
    struct stat st;
    if (stat(p, &st) && strchr(p, '\\'))
        for (char *c = p; *c; c++)
            if (*c == '\\') *c = '/';
    size_t n = strlen(p);
    while (n > 1 && p[n - 1] == '/') p[--n] = 0;
    return p;
}

static char *join(const char *dir, const char *name)
{
    char *r = malloc(strlen(dir) + strlen(name) + 2);
    strcpy(r, dir);
    if (r[0] && r[strlen(r) - 1] != '/') strcat(r, "/");
    strcat(r, name);
    return r;
}

Stg *stg_new(const char *path, int root)
{
    Stg *s = calloc(1, sizeof *s);
    s->kind = K_STG;
    s->path = path ? strdup(path) : NULL;
    s->root = root;
    return s;
}

const char *stg_id(const Stg *s)
{
    if (s->eml) return eml_id(s);
    const char *b = s->path ? strrchr(s->path, '/') : NULL;
    b = b ? b + 1 : s->path;
    return s->root || !b || !*b ? "root" : b;
}

static int keep(const struct dirent *d) { return strcmp(d->d_name, ".") && strcmp(d->d_name, ".."); }

/* Sorted names of the folders and regular files in path (follow: symbolic links too). */
int ls_dir(const char *path, char ***names, int follow)
{
    struct dirent **l;
    int n = scandir(path, &l, keep, alphasort), k = 0;
    if (n < 0) return -1;
    *names = malloc((n + 1) * sizeof(char *));
    for (int i = 0; i < n; i++) {
        char *c = join(path, l[i]->d_name);
        struct stat st;
        if (!(follow ? stat(c, &st) : lstat(c, &st)) && (S_ISDIR(st.st_mode) || S_ISREG(st.st_mode)))
            (*names)[k++] = strdup(l[i]->d_name);
        free(c);
        free(l[i]);
    }
    free(l);
    return k;
}

void free_names(char **names, int n)
{
    for (int i = 0; i < n; i++) free(names[i]);
    free(names);
}

int64_t filetime(struct timespec t) { return (int64_t)t.tv_sec * 10000000 + t.tv_nsec / 100 + 116444736000000000LL; }

/* Creation time where the file system keeps one, else 0. */
int64_t btime(const char *path)
{
    struct statx sx;
    if (statx(AT_FDCWD, path, 0, STATX_BTIME, &sx) || !(sx.stx_mask & STATX_BTIME)) return 0;
    return filetime((struct timespec){ sx.stx_btime.tv_sec, sx.stx_btime.tv_nsec });
}

/* ---------- named streams of a storage ---------- */
mstream *ms_add(mstream **l, const char *name, int fmt, int prop, const void *d, size_t n)
{
    mstream *m = calloc(1, sizeof *m), **e = l;
    m->name = strdup(name);
    m->fmt = fmt;
    m->prop = prop;
    m->d = malloc(n + 1);
    memcpy(m->d, d, n);
    m->n = n;
    while (*e) e = &(*e)->next;
    return *e = m;
}
void ms_str(mstream **l, const char *name, const char *v)
{
    int n;
    wch *w = u16(v, &n);
    ms_add(l, name, fUTF16, 0, w, n * 2);
    free(w);
}
static void ms_free(mstream *m)
{
    while (m) {
        mstream *n = m->next;
        free(m->name);
        free(m->d);
        free(m);
        m = n;
    }
}

/* Windows attribute bits the nodes read: read-only 1, hidden 2, directory 0x10, normal 0x80. */
uint32_t attrs(const char *name, const struct stat *st)
{
    uint32_t a = S_ISDIR(st->st_mode) ? 0x10 : 0;
    if (!(st->st_mode & 0200)) a |= 1;
    if (name[0] == '.') a |= 2;
    return a ? a : 0x80;
}

/* NULL with errno set when the path is gone. */
static mstream *stg_streams(const Stg *s)
{
    mstream *l = NULL;
    struct stat st;
    if (!s->path) {
        for (mstream *m = s->mem; m; m = m->next) ms_add(&l, m->name, m->fmt, m->prop, m->d, m->n);
        return l;
    }
    if (s->eml) return eml_streams(s);
    if (stat(s->path, &st)) return NULL;
    int dir = S_ISDIR(st.st_mode);
    const char *id = stg_id(s);
    ms_str(&l, "storage_type", s->root ? "NFS/Drive" : dir ? "NFS/Folder" : "NFS/File");
    ms_str(&l, "p2c_gui_node", s->root ? s->path : id);
    ms_str(&l, "p2c_id", id);
    ms_str(&l, "plugin_id", PLUGIN_ID);
    uint32_t a = attrs(id, &st);
    ms_add(&l, "file_attributes", fUInt32, 0, &a, 4);
    int64_t bt = btime(s->path);
    if (bt) ms_add(&l, "creation_time", fDate, 1, &bt, 8);
    int64_t t[3] = { filetime(st.st_atim), filetime(st.st_mtim), filetime(st.st_ctim) };
    ms_add(&l, "last_access_time", fDate, 1, &t[0], 8);
    ms_add(&l, "last_modification_time", fDate, 1, &t[1], 8);
    ms_add(&l, "last_change_time", fDate, 1, &t[2], 8);
    if (dir) {
        ms_str(&l, "folder_name", s->path);
        unsigned char one = 1;
        if (s->root) ms_add(&l, "is_disk", fBool, 0, &one, 1);
    } else {
        uint64_t z[2] = { st.st_size, (uint64_t)st.st_blocks * 512 };
        ms_add(&l, "size", fUInt64, 1, &z[0], 8);
        ms_add(&l, "allocated_length", fUInt64, 1, &z[1], 8);
        ms_str(&l, "file_path", s->path);
    }
    return l;
}

static int is_file(const Stg *s)
{
    struct stat st;
    return s->path && !s->eml && !stat(s->path, &st) && S_ISREG(st.st_mode);
}

/* ---------- streams ---------- */
static Stm *stm_mem(const mstream *m)
{
    Stm *t = calloc(1, sizeof *t);
    t->kind = K_STM;
    t->name = strdup(m->name);
    t->fmt = m->fmt;
    t->prop = m->prop;
    t->fd = -1;
    t->d = malloc(m->n + 1);
    memcpy(t->d, m->d, m->n);
    t->n = m->n;
    return t;
}

static Stm *stm_file(const char *path)
{
    int fd = open(path, O_RDONLY);
    struct stat st;
    if (fd < 0) return NULL;
    fstat(fd, &st);
    Stm *t = calloc(1, sizeof *t);
    t->kind = K_STM;
    t->name = strdup("binary_file");
    t->fmt = fBinary;
    t->rnd = 1;
    t->fd = fd;
    t->path = strdup(path);
    t->n = st.st_size;
    return t;
}

static void stm_free(Stm *t)
{
    if (t->fd >= 0) close(t->fd);
    free(t->name);
    free(t->path);
    free(t->d);
    free(t);
}

static int64_t stm_pread(const Stm *t, void *b, int64_t n, int64_t pos)
{
    if (pos < 0 || pos >= t->n || n <= 0) return 0;
    if (n > t->n - pos) n = t->n - pos;
    if (t->fd < 0) { memcpy(b, t->d + pos, n); return n; }
    int64_t r = pread(t->fd, b, n, pos);
    return r < 0 ? 0 : r;
}

/* Opens one named stream of s: *out is a new handle. */
static void *open_stream(Stg *s, const char *name, Stm **out)
{
    if (!strcmp(name, "binary_file") && is_file(s))
        return (*out = stm_file(s->path)) ? NULL : errno_err();
    if (s->eml && !strcmp(name, "text_file") && (*out = eml_text(s))) return NULL;
    mstream *l = stg_streams(s);
    if (!l && s->path) return errno_err();
    *out = NULL;
    for (mstream *m = l; m && !*out; m = m->next)
        if (!strcmp(m->name, name)) *out = stm_mem(m);
    ms_free(l);
    return *out ? NULL : nerr(neNotFound, "Stream not found");
}

EXPORT void *StreamRead(Stm *t, void *b, int64_t size, int64_t *readed)
{
    *readed = stm_pread(t, b, size, t->pos);
    t->pos += *readed;
    return NULL;
}
EXPORT void *GetStreamFormatId(Stm *t, uint32_t *f) { *f = t->fmt; return NULL; }
EXPORT void *HasStreamAttribute(Stm *t, const wch *name, int32_t *has)
{
    char *n = u8(name);
    *has = !strcmp(n, "StreamName") || (t->prop && !strcmp(n, "Property"));
    free(n);
    return NULL;
}
EXPORT void *GetStreamAttribute(Stm *t, const wch *name, recv_fn r)
{
    char *n = u8(name);
    const char *v = !strcmp(n, "StreamName") ? t->name : t->prop && !strcmp(n, "Property") ? "" : NULL;
    free(n);
    if (!v) return nerr(neNotFound, "Attribute not found");
    send_str(r, v);
    return NULL;
}
EXPORT void *GetPosition_IRandomStream(Stm *t, int64_t *pos) { *pos = t->pos; return NULL; }
EXPORT void *SetPosition_IRandomStream(Stm *t, int64_t pos) { t->pos = pos; return NULL; }
EXPORT void *GetSize_IRandomStream(Stm *t, int64_t *size) { *size = t->n; return NULL; }

/* ---------- resources ---------- */
static void *clone(void *o, void **out)
{
    int kind = o ? *(int *)o : 0;
    *out = NULL;
    if (kind == K_STG) {
        Stg *s = o, *c = stg_new(s->path, s->root);
        c->eml = s->eml ? strdup(s->eml) : NULL;
        for (mstream *m = s->mem; m; m = m->next) ms_add(&c->mem, m->name, m->fmt, m->prop, m->d, m->n);
        *out = c;
    } else if (kind == K_STM) {
        Stm *t = o;
        if (t->fd >= 0) {
            if (!(*out = stm_file(t->path))) return errno_err();
        } else {
            mstream m = { t->name, t->fmt, t->prop, t->d, t->n, NULL };
            *out = stm_mem(&m);
        }
    } else
        return NOT_SUPPORTED();
    return NULL;
}

typedef struct { int kind; Stm *s; } Adp;
typedef struct { int kind; char *dir; char **names; int n, i; volatile int abort; Stg *eml; } Src; /* eml: the mail store's parent */

EXPORT void *CloseResource(void *o)
{
    int kind = o ? *(int *)o : 0;
    if (kind == K_STG) {
        Stg *s = o;
        ms_free(s->mem);
        free(s->path);
        free(s->eml);
        free(s);
    } else if (kind == K_STM)
        stm_free(o);
    else if (kind == K_SRC) {
        Src *c = o;
        free_names(c->names, c->n);
        free(c->dir);
        if (c->eml) CloseResource(c->eml);
        free(c);
    } else if (kind == K_ADP) {
        stm_free(((Adp *)o)->s);
        free(o);
    }
    return NULL;
}
EXPORT void *CloneVariant(void *o, void **out) { return clone(o, out); }

EXPORT void *CreateStreamAdapterRef(const wch *url, Stm *rs, Adp **out)
{
    (void)url;
    Adp *a = calloc(1, sizeof *a);
    a->kind = K_ADP;
    a->s = rs;
    *out = a;
    return NULL;
}
EXPORT void *DeleteStreamAdapterRef(Adp *a) { return CloseResource(a); }
EXPORT void *CloneStreamAdapterRef(Adp *a, Adp **out)
{
    void *s, *e = clone(a->s, &s);
    return e ? e : CreateStreamAdapterRef(NULL, s, out);
}

EXPORT void *RandomNStream_ctor(void **self, Stm *rs) { return clone(rs, self); }
EXPORT void *RandomNStream_dtor(void *self) { return CloseResource(self); }

/* ---------- storages (StorageWrapper.cs, StorageContainer.cs) ---------- */
static void *open_path(const wch *path, int wantDir, Stg **out)
{
    char *p = fix_path(path);
    struct stat st;
    void *e = stat(p, &st) ? errno_err()
            : wantDir >= 0 && !S_ISDIR(st.st_mode) != !wantDir ? nerr(neNotFound, "Wrong kind of path") : NULL;
    if (!e) *out = stg_new(p, 0);
    free(p);
    return e;
}
EXPORT void *OpenFileDescriptor(const wch *path, Stg **out) { return open_path(path, 0, out); }
EXPORT void *GetFolderStorage(const wch *path, Stg **out) { return open_path(path, 1, out); }
EXPORT void *GetFileStream(const wch *path, Stm **out)
{
    char *p = fix_path(path);
    *out = stm_file(p);
    free(p);
    return *out ? NULL : errno_err();
}

static void *open_child(Stg *s, const char *rel, Stg **out)
{
    struct stat st;
    if (!s->path) return nerr(neNotFound, "No such storage");
    if (s->eml) return eml_open(s, rel, out);
    while (*rel == '/') rel++;
    char *p = join(s->path, rel);
    void *e = stat(p, &st) ? errno_err() : NULL;
    if (!e) *out = stg_new(p, 0);
    free(p);
    return e;
}
EXPORT void *OpenStorage(Stg *s, const wch *name, Stg **out)
{
    char *n = u8(name);
    void *e = open_child(s, n, out);
    free(n);
    return e;
}

EXPORT void *OpenStream(Stg *s, const wch *name, Stm **out, int32_t *isRandom)
{
    char *n = u8(name);
    void *e = open_stream(s, n, out);
    free(n);
    if (!e) *isRandom = (*out)->rnd;
    return e;
}

EXPORT void *ReadStorageStreams(Stg *s, alloc_fn a)
{
    mstream *l = stg_streams(s);
    if (!l && s->path) return errno_err();
    VDI v[32];
    size_t n = 0;
    for (mstream *m = l; m && n < 31; m = m->next) v[n++] = (VDI){ stm_mem(m), 0, 0 };
    if (is_file(s) && (v[n] = (VDI){ stm_file(s->path), 1, 0 }).pData) n++;
    if (s->eml && (v[n] = (VDI){ eml_text(s), 1, 0 }).pData) n++;
    ms_free(l);
    give(a, v, n, sizeof(VDI));
    return NULL;
}

/* All named streams but the file data, as StreamParser.ParseStreamBuffer reads them. */
EXPORT void *GetStreamBufferDirect(Stg *s, alloc_fn a)
{
    mstream *l = stg_streams(s);
    if (!l && s->path) return errno_err();
    buf b = { 0 };
    for (mstream *m = l; m; m = m->next) {
        b_i32(&b, m->fmt);
        b_i32(&b, m->n);
        b_put(&b, m->d, m->n);
        b_wstr(&b, "StreamName");
        b_wstr(&b, m->name);
        if (m->prop) { b_wstr(&b, "Property"); b_wstr(&b, ""); }
        b_i32(&b, 0);
    }
    ms_free(l);
    give(a, b.p, b.n, 1);
    free(b.p);
    return NULL;
}

EXPORT void *DoAction(Stg *s, void *observer, const void *d, int64_t n)
{
    (void)s; (void)observer; (void)d; (void)n;
    return NOT_SUPPORTED();
}

EXPORT void *Create_ContainerStorage(Stg **out) { *out = stg_new(NULL, 0); return NULL; }
EXPORT void *AddStream_ContainerStorage(Stg *s, const wch *name, const void *d, int32_t n, uint32_t fmt)
{
    char *c = u8(name);
    ms_add(&s->mem, c, fmt, 0, d, n);
    free(c);
    return NULL;
}

/* ---------- storage processor (StorageProcessor.cs, MovableObjectSource.cs) ---------- */
EXPORT void *CreateStopper_StorageProcessor(void *self, int32_t **stopper)
{
    (void)self;
    *stopper = calloc(1, sizeof(int32_t));
    return NULL;
}

/* Folders mount through the files plugin, folders and .eml files through the mail one; other files (images,
 * mail stores) do not. */
static void *probe(const wch *source, const wch *pluginId)
{
    char *p = fix_path(source), *id = pluginId ? u8(pluginId) : strdup("");
    struct stat st;
    void *e = stat(p, &st) ? errno_err()
            : eml_plugin(pluginId) ? eml_probe(p, &st)
            : !S_ISDIR(st.st_mode) || (*id && strcmp(id, PLUGIN_ID)) ? NOT_SUPPORTED() : NULL;
    free(p);
    free(id);
    return e;
}

EXPORT void *CanMountSource_StorageProcessor(void *self, void *ctx, const wch *source, int32_t type, const wch *pluginId, int32_t *can)
{
    (void)self; (void)ctx; (void)type;
    void *e = probe(source, pluginId);
    *can = !e;
    if (e) free(e);
    return NULL;
}

EXPORT void *GetPluginIdSource_StorageProcessor(void *self, void *ctx, const wch *source, int32_t type, recv_fn r)
{
    (void)self; (void)ctx; (void)type;
    void *e = probe(source, NULL);
    if (!e) send_str(r, PLUGIN_ID);
    return e;
}

EXPORT void *MountByPlugin_StorageProcessor(void *self, void *ctx, const wch *path, const wch *pluginId, int32_t type, alloc_fn a)
{
    (void)self; (void)ctx; (void)type;
    void *e = probe(path, pluginId);
    if (e) return e;
    char *p = fix_path(path);
    VDI v = { stg_new(p, !strcmp(p, "/")), vtStorage, 0 };
    if (eml_plugin(pluginId)) ((Stg *)v.pData)->eml = strdup("d");
    free(p);
    give(a, &v, 1, sizeof v);
    return NULL;
}

EXPORT void *CreateMountPoint_StorageProcessor(void *self, void *ctx, const wch *path, int32_t type, alloc_fn a)
{
    return MountByPlugin_StorageProcessor(self, ctx, path, NULL, type, a);
}

EXPORT void *CreateLocalSystemStorage_StorageProcessor(void *self, Stg **out)
{
    (void)self;
    *out = stg_new("/", 1);
    return NULL;
}

/* Children of a folder, read in blocks by ReadNext; a file's content is not parsed. */
EXPORT void *GetMoveableObjectSource_StorageProcessor(void *self, void *ctx, Stg *s, int32_t type, void *observer,
    const void *params, int32_t paramsSize, Src **out, recv_fn streamName, const wch *url)
{
    (void)self; (void)ctx; (void)type; (void)observer; (void)params; (void)paramsSize; (void)streamName; (void)url;
    struct stat st;
    if (!s->path) return NOT_SUPPORTED();
    if (stat(s->path, &st)) return errno_err();
    if (!S_ISDIR(st.st_mode) && !s->eml) return NOT_SUPPORTED();
    Src *c = calloc(1, sizeof *c);
    c->kind = K_SRC;
    c->dir = strdup(s->path);
    if (s->eml) clone(s, (void **)&c->eml);
    c->n = s->eml ? eml_children(s, params, paramsSize, &c->names) : ls_dir(c->dir, &c->names, 1);
    if (c->n < 0) { void *e = errno_err(); free(c->dir); free(c); return e; }
    *out = c;
    return NULL;
}

EXPORT void *ReadNext_MoveableObjectSource(Src *c, int32_t count, alloc_fn a)
{
    VDI *v = malloc((count > 0 ? count : 1) * sizeof(VDI));
    int n = 0;
    while (!c->abort && n < count && c->i < c->n) {
        if (c->eml) {
            Stg *g = eml_child(c->eml, c->names[c->i++]);
            if (g) v[n++] = (VDI){ g, vtStorage, 0 };
            continue;
        }
        char *p = join(c->dir, c->names[c->i++]);
        v[n++] = (VDI){ stg_new(p, 0), vtStorage, 0 };
        free(p);
    }
    give(a, v, n, sizeof(VDI));
    free(v);
    return NULL;
}
EXPORT void *AbortRead_MoveableObjectSource(Src *c) { c->abort = 1; return NULL; }

static void *by_url(Stg *parent, const wch *seg, Stg **out, alloc_fn dispose)
{
    char *rel = u8(seg);
    void *e = open_child(parent, rel, out);
    free(rel);
    if (!e && dispose) {
        VDI v = { *out, vtStorage, 0 };
        give(dispose, &v, 1, sizeof v);
    }
    return e;
}

EXPORT void *OpenStorageByURL_StorageProcessor(void *self, void *ctx, Stg *parent, int32_t parentType, const wch *seg,
    alloc_fn info, alloc_fn dispose, const wch *urlBegin, void *stopper)
{
    (void)self; (void)ctx; (void)parentType; (void)dispose; (void)urlBegin; (void)stopper;
    Stg *s;
    void *e = by_url(parent, seg, &s, NULL);
    if (e) return e;
    VDI v = { s, vtStorage, 0 };
    give(info, &v, 1, sizeof v);
    return NULL;
}

/* The storage that holds the stream goes to the items to dispose, as the wrapper expects. */
EXPORT void *OpenStreamByURL_StorageProcessor(void *self, void *ctx, Stg *parent, int32_t parentType, const wch *seg,
    const wch *name, alloc_fn info, alloc_fn dispose, const wch *urlBegin, void *stopper)
{
    (void)self; (void)ctx; (void)parentType; (void)urlBegin; (void)stopper;
    Stg *s;
    Stm *t;
    void *e = by_url(parent, seg, &s, NULL);
    if (e) return e;
    char *n = u8(name);
    e = open_stream(s, n, &t);
    free(n);
    if (e) { CloseResource(s); return e; }
    VDI d = { s, vtStorage, 0 }, v = { t, t->rnd ? vtRandomStream : vtStream, 0 };
    give(dispose, &d, 1, sizeof d);
    give(info, &v, 1, sizeof v);
    return NULL;
}

/* A folder that holds .eml messages (the plugin map's one entry) opens, by the mail plugin, as the mail store below
 * it (eml.c); no other plugin mounts a folder's content. */
EXPORT void *MountVirtualFolder_StorageProcessor(void *self, void *ctx, Stg *s, int32_t type, alloc_fn a,
    const wch **plugins, int32_t count, void **destroyReceiver, const wch *url)
{
    (void)self; (void)ctx; (void)type; (void)destroyReceiver; (void)url;
    for (int i = 0; i < count; i++)
        if (eml_plugin(plugins[i]) && s->path && !s->eml) {
            VDI v = { stg_new(s->path, 0), vtStorage, 0 };
            ((Stg *)v.pData)->eml = strdup("d");
            give(a, &v, 1, sizeof v);
            return NULL;
        }
    return NOT_SUPPORTED();
}
EXPORT void *OnDestroy_IDestroyReceiver(void *r) { (void)r; return NULL; }
EXPORT void *DumpPathResources_StorageProcessor(void *self, recv_fn r) { (void)self; send_str(r, ""); return NULL; }

/* ---------- agent info (AgentInfoProcessor.cs) ---------- */
EXPORT void *GetDriveInfo_AgentInfoProcessor(void *self, const wch *path, alloc_fn a)
{
    (void)self; (void)path; (void)a;
    return NOT_SUPPORTED();
}

/* Drives of the agent: the stand-in reads files and folders only, so it lists no logical and no physical drive. */
EXPORT void *GetAgentInfo_AgentInfoProcessor(void *self, alloc_fn a)
{
    (void)self;
    buf b = { 0 };
    b_i32(&b, 0);
    b_i32(&b, 0);
    give(a, b.p, b.n, 1);
    free(b.p);
    return NULL;
}

/* The stand-in's plugins (files and folders, .eml messages, their export as .eml files): name, description, heap
 * handle 0, no committed or uncommitted size. */
EXPORT void *GetPluginsInfo_AgentInfoProcessor(void *self, alloc_fn a)
{
    (void)self;
    buf b = { 0 };
    b_i32(&b, 3);
    b_wstr(&b, PLUGIN_ID); b_wstr(&b, "Files and folders of this machine");
    b_i32(&b, 0); b_i32(&b, 0); b_i32(&b, 0);
    b_wstr(&b, EML_PLUGIN); b_wstr(&b, "E-mail messages in RFC 822 files (.eml): a folder of them or one");
    b_i32(&b, 0); b_i32(&b, 0); b_i32(&b, 0);
    b_wstr(&b, "eml_export"); b_wstr(&b, "Messages of the .eml store written out as .eml files");
    b_i32(&b, 0); b_i32(&b, 0); b_i32(&b, 0);
    give(a, b.p, b.n, 1);
    free(b.p);
    return NULL;
}

/* Label, mount path, serial, file system, total and free bytes, DriveType.Fixed, not compressed. */
EXPORT void *GetVolumeInfo_AgentInfoProcessor(void *self, const wch *path, alloc_fn a)
{
    (void)self;
    char *p = fix_path(path);
    struct statvfs v;
    void *e = statvfs(p, &v) ? errno_err() : NULL;
    if (!e) {
        buf b = { 0 };
        b_wstr(&b, ""); b_wstr(&b, p); b_wstr(&b, ""); b_wstr(&b, "");
        b_i64(&b, (int64_t)v.f_blocks * v.f_frsize);
        b_i64(&b, (int64_t)v.f_bavail * v.f_frsize);
        b_i32(&b, 3);
        b_i8(&b, 0);
        give(a, b.p, b.n, 1);
        free(b.p);
    }
    free(p);
    return e;
}

/* Logging switches of the agent: the stand-in keeps no agent log. */
EXPORT void *SetLogOptions_AgentInfoProcessor(void *self, int32_t options)
{
    (void)self; (void)options;
    return NULL;
}

/* Items the agent skips: the mail store's folders and messages (eml.c), kept while the program runs. */
EXPORT void *SetSkipList_AgentInfoProcessor(void *self, int32_t append, const uint8_t *info, int32_t size)
{
    (void)self;
    return eml_set_skip(append, info, size);
}

/* The skip list of the evidences asked for. */
EXPORT void *GetSkipList_AgentInfoProcessor(void *self, const uint8_t *ids, int32_t size, alloc_fn a)
{
    (void)self;
    return eml_get_skip(ids, size, a);
}

/* ---------- detection by extension (StreamDetectorManager.cs, DetectHelper.cs) ---------- */
static const struct { const char *desc, *icon, *exts; } types[] = {
    { "Unknown", NULL, "" },
    { "Text document", "text", "txt log csv ini cfg conf md json" },
    { "HTML document", "html", "htm html xhtml mht" },
    { "XML document", "xml", "xml xsl xsd" },
    { "Rich Text document", "rtf", "rtf" },
    { "PDF document", "pdf", "pdf" },
    { "Word document", "doc", "doc docx odt" },
    { "Spreadsheet", "xls", "xls xlsx ods" },
    { "Presentation", "ppt", "ppt pptx odp" },
    { "Picture", "picture", "jpg jpeg png gif bmp tif tiff ico webp" },
    { "Archive", "archive", "zip rar 7z gz tgz bz2 xz tar cab" },
    { "E-mail", "email", "msg mbox pst ost dbx nsf edb" },
    { "Disk image", "imagefile", "e01 dd img iso raw vmdk vhd dmg" },
    { "Executable", "exe", "exe dll so sys com" },
    { "Sound", "audio", "mp3 wav ogg flac wma" },
    { "Video", "video", "avi mp4 mkv mov wmv mpg" },
    { "Database", "database", "db sqlite mdb accdb" },
    { "E-mail message", "email", "eml" },
};
#define NTYPES (int)(sizeof types / sizeof *types)
/* A text document answers the id the text viewer names for plain text (TextViewerControl.cs, pureASCIItype);
 * every other type answers its place in the table. */
#define TEXT_ID 90000000
static int type_at(int32_t id) { return id == TEXT_ID ? 1 : id; }

int detect_ext(const char *name)
{
    const char *dot = strrchr(name, '.');
    size_t n = dot ? strlen(++dot) : 0;
    for (int i = 1; n && i < NTYPES; i++)
        for (const char *e = types[i].exts; *e; e += strcspn(e, " "), e += *e == ' ')
            if (strcspn(e, " ") == n && !strncasecmp(e, dot, n)) return i == 1 ? TEXT_ID : i;
    return 0;
}

/* The category (P2CTypes.DetectCategoryType) the index sorts a type into: Text, Html, Xml, Document (RTF, PDF,
 * Word, presentation), Spreadsheet, Image, Archive, Mail, DiskImages, Binary, Video (sound too), Database. */
int detect_category(int32_t id)
{
    static const unsigned char cat[] = { 0, 20, 7, 9, 6, 6, 6, 10, 6, 18, 15, 19, 4, 2, 21, 21, 3, 19 };
    id = type_at(id);
    return id >= 0 && id < NTYPES ? cat[id] : 0;
}

EXPORT const char *GetDetectDescriptionById(int32_t id) { id = type_at(id); return id >= 0 && id < NTYPES ? types[id].desc : NULL; }
EXPORT const char *GetIconNameById(int32_t id) { id = type_at(id); return id >= 0 && id < NTYPES ? types[id].icon : NULL; }

/* Its 32-bit pointer layout cannot hold here: an empty table lets every extension pass. */
EXPORT void *GetExtensionsDatabase(alloc_fn a) { (void)a; return NULL; }

EXPORT void *DetectStream_IStreamDetectorsManager(void *mgr, Stm *t, alloc_fn a)
{
    (void)mgr;
    const char *n = t->path ? t->path : t->name;
    int32_t r[3] = { 1, detect_ext(n), 0 };
    give(a, r, sizeof r, 1);
    return NULL;
}

EXPORT void *DetectEncoding_IStreamDetectorsManager(void *mgr, Stm *t, recv_fn r)
{
    (void)mgr;
    unsigned char b[65536];
    int64_t n = stm_pread(t, b, sizeof b, 0), i = 0;
    const char *enc = "";
    if (n >= 3 && !memcmp(b, "\xEF\xBB\xBF", 3)) enc = "utf-8";
    else if (n >= 2 && b[0] == 0xFF && b[1] == 0xFE) enc = "utf-16";
    else if (n >= 2 && b[0] == 0xFE && b[1] == 0xFF) enc = "utf-16BE";
    else {
        int high = 0, bad = 0;
        while (i < n && !bad) {
            int k = b[i] < 0x80 ? 0 : (b[i] & 0xE0) == 0xC0 ? 1 : (b[i] & 0xF0) == 0xE0 ? 2 : (b[i] & 0xF8) == 0xF0 ? 3 : -1;
            high |= k > 0;
            bad = k < 0;
            for (i++; k > 0 && i < n; k--, i++) bad |= (b[i] & 0xC0) != 0x80;
        }
        if (high && !bad) enc = "utf-8";
    }
    send_str(r, enc);
    return NULL;
}

/* The one detected type a plugin mounts: an .eml message, by the mail plugin (eml.c), on the folder that holds it
 * (mount level 0: no level up), not on the file itself (not a dual mount). */
EXPORT void *GetPluginMapData_IStreamDetectorsManager(void *mgr, alloc_fn a)
{
    (void)mgr;
    buf b = { 0 };
    b_i32(&b, 1);
    b_i32(&b, NTYPES - 1); b_wstr(&b, EML_PLUGIN); b_i32(&b, 0); b_i8(&b, 0);
    give(a, b.p, b.n, 1);
    free(b.p);
    return NULL;
}

/* Smart analysis managers, storages opened inside an agent's path and direct export read containers and
 * plugins the stand-in does not have: not supported. */
EXPORT void *CreateAdvancedSaManager_AgentInfoProcessor(void *self, void *ctx, const wch *source, int32_t mountSourceType,
    int32_t advancedSaType, void **manager, void *dllNameReceiver)
{
    (void)self; (void)ctx; (void)source; (void)mountSourceType; (void)advancedSaType; (void)manager; (void)dllNameReceiver;
    return NOT_SUPPORTED();
}

EXPORT void *OpenStorageByPath_AgentInfoProcessor(void *self, void *storage, int32_t storageType, const wch *path, void **result)
{
    (void)self; (void)storage; (void)storageType; (void)path; (void)result;
    return NOT_SUPPORTED();
}

EXPORT void *ExportByPathDirect_ExportProcessor(void *self, void *ctx, const wch *exportType, void **storages, int32_t n,
    const wch **paths, int32_t npaths, void *opts, const wch *to, void *obs, const wch **dbUrls, int32_t ndb)
{
    (void)self; (void)ctx; (void)exportType; (void)storages; (void)n; (void)paths; (void)npaths; (void)opts; (void)to;
    (void)obs; (void)dbUrls; (void)ndb;
    return NOT_SUPPORTED();
}
