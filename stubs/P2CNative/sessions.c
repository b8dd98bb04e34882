/* Stand-in for P2CNative.dll: the session observer, the session manager and the find, index and
 * detect sessions (SessionObserver.cs, Sessions/SessionManager.cs, FindProcessor.cs,
 * IndexProcessor.cs, DetectProcessor.cs). A session runs on its own thread over this machine's
 * files and sends progress packets in the layouts SearchHelper, IndexTask and DetectSession read.
 * The data acquisition session (DataAcquisitionSession.cs) copies folders and files out in the
 * markers DataAcquisitionHelper reads. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <fnmatch.h>
#include <pthread.h>
#include <regex.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>
#include "p2c.h"

enum { sfsSuccess = 0, sfsStopped = 4 };
enum { FIND, INDEX, DETECT, DETECT2 };

/* ---------- session observer ---------- */
typedef struct {
    void (*progress)(const void *d, int32_t n);
    void (*started)(void), (*paused)(void), (*resumed)(void);
    void (*finished)(int32_t state, const void *d, int32_t n);
    int refs, alive;
} Obs;

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;

EXPORT void *ctor_CSessionObserver(Obs **self, void *progress, void *started, void *paused, void *resumed, void *finished)
{
    Obs *o = calloc(1, sizeof *o);
    o->progress = progress;
    o->started = started;
    o->paused = paused;
    o->resumed = resumed;
    o->finished = finished;
    o->refs = o->alive = 1;
    *self = o;
    return NULL;
}

static void obs_release(Obs *o)
{
    pthread_mutex_lock(&mx);
    int last = --o->refs == 0;
    pthread_mutex_unlock(&mx);
    if (last) free(o);
}

/* The managed delegates go with the observer: a running session stops calling them. */
EXPORT void *dtor_CSessionObserver(Obs *o)
{
    o->alive = 0;
    obs_release(o);
    return NULL;
}

/* A job run on the caller's thread (the mail store's export): started, then finished with its one progress packet
 * (state sfsSuccessWithLastProgress), which the task reads once it runs; a packet of its own, sent at once, would
 * reach the task before it heard of the start, and be dropped. */
void obs_report(void *obs, const void *d, int32_t n, int32_t state)
{
    Obs *o = obs;
    if (o && o->alive && o->started) o->started();
    if (o && o->alive && o->finished) o->finished(state, d, n);
}

/* ---------- sessions and the session manager ---------- */
typedef struct { char *path, *url, *upath, *name; int ev; } Root;
typedef struct { unsigned char *pat[2]; size_t len[2]; int np, icase, whole, regex, boolean, recursive, max; regex_t re; char *mask; } Finder;
typedef struct Sess {
    struct Sess *next;
    char *id;
    Obs *o;
    volatile int stop, paused;
    int kind, n, files, mails;
    Root *roots;
    char **eml; /* each root's kind in a mail store (eml.c), NULL for a file or folder */
    Finder f;
} Sess;

static Sess *sessions;

static Sess *sess_find(const wch *id)
{
    char *c = u8(id);
    Sess *s = sessions;
    while (s && strcmp(s->id, c)) s = s->next;
    free(c);
    return s;
}

static void *sess_set(const wch *id, int stop, int paused)
{
    pthread_mutex_lock(&mx);
    Sess *s = sess_find(id);
    Obs *o = s && s->o->alive && paused >= 0 && s->paused != paused ? s->o : NULL;
    if (s && stop) s->stop = 1;
    if (s && paused >= 0) s->paused = paused;
    pthread_cond_broadcast(&cv);
    pthread_mutex_unlock(&mx);
    if (o) (paused ? o->paused : o->resumed)();
    return NULL;
}
EXPORT void *StopSession_SessionManager(void *self, const wch *id) { (void)self; return sess_set(id, 1, -1); }
EXPORT void *PauseSession_SessionManager(void *self, const wch *id) { (void)self; return sess_set(id, 0, 1); }
EXPORT void *ResumeSession_SessionManager(void *self, const wch *id) { (void)self; return sess_set(id, 0, 0); }
EXPORT void *AbortSessions_SessionManager(void *self, const wch **ids, int32_t count)
{
    (void)self;
    for (int i = 0; i < count; i++) sess_set(ids[i], 1, -1);
    return NULL;
}

/* Waits while paused; true once the session is stopped. */
static int halt(Sess *s)
{
    pthread_mutex_lock(&mx);
    while (s->paused && !s->stop) pthread_cond_wait(&cv, &mx);
    int r = s->stop;
    pthread_mutex_unlock(&mx);
    return r;
}

static void emit(Sess *s, buf *b)
{
    if (b->n && s->o->alive && s->o->progress) s->o->progress(b->p, b->n);
    b->n = 0;
}

static char *cat(const char *a, const char *b)
{
    char *r = malloc(strlen(a) + strlen(b) + 2);
    sprintf(r, "%s/%s", a, b);
    return r;
}

/* ---------- find ---------- */
static int fold(int c) { return c >= 'A' && c <= 'Z' ? c + 32 : c; }
static int alnum(int c) { return (c >= '0' && c <= '9') || (fold(c) >= 'a' && fold(c) <= 'z') || c == '_'; }

static int match_at(const Finder *f, int p, const unsigned char *d, size_t n, size_t i)
{
    size_t L = f->len[p], step = p ? 2 : 1;
    if (i + L > n) return 0;
    for (size_t j = 0; j < L; j++)
        if (d[i + j] != f->pat[p][j] && !(f->icase && fold(d[i + j]) == fold(f->pat[p][j]))) return 0;
    return !f->whole || ((i < step || !alnum(d[i - step])) && (i + L >= n || !alnum(d[i + L])));
}

static int hits(const Finder *f, const unsigned char *d, size_t n, int64_t *pos, int32_t *len);

/* Boolean text (BooleanSearchTextBox, LoadWordsParser): words and "phrases" joined by AND (or a
 * space), OR and NOT, with brackets. A file matches when the expression holds; its hits are where
 * the terms outside a NOT stand. */
typedef struct { const Finder *f; const unsigned char *d; size_t n; const char *p; int64_t *pos; int32_t *len; int k; } Ev;

static int ev_kw(Ev *e, const char *w, int eat)
{
    size_t l = strlen(w);
    while (*e->p == ' ') e->p++;
    if (strncmp(e->p, w, l) || (e->p[l] && !strchr(" (\"", e->p[l]))) return 0;
    if (eat) e->p += l;
    return 1;
}

static int ev_or(Ev *e, int neg);

static int ev_term(Ev *e, int neg)
{
    if (ev_kw(e, "NOT", 1)) return !ev_term(e, !neg);
    if (*e->p == '(') {
        e->p++;
        int r = ev_or(e, neg);
        if (*e->p == ')') e->p++;
        return r;
    }
    const char *a = e->p, *b = a;
    if (*a == '"') for (b = ++a; *b && *b != '"'; b++) b += *b == '\\' && b[1];
    else while (*b && !strchr(" ()\"", *b)) b++;
    e->p = *b == '"' ? b + 1 : b;
    char *t = strndup(a, b - a), *o = t;
    for (const char *c = t; *c; c++) *o++ = *c == '\\' && c[1] ? *++c : *c; /* the quotes and backslashes GetData escaped */
    *o = 0;
    int wl, room = neg ? 0 : e->f->max - e->k, c = 1;
    int64_t p1;
    int32_t l1;
    Finder g = *e->f;
    g.regex = g.boolean = 0;
    g.pat[0] = (unsigned char *)t;
    g.len[0] = strlen(t);
    g.pat[1] = (unsigned char *)u16(t, &wl);
    g.len[1] = wl * 2;
    g.max = room > 0 ? room : 1;
    if (*t) c = hits(&g, e->d, e->n, room > 0 ? e->pos + e->k : &p1, room > 0 ? e->len + e->k : &l1);
    if (*t && room > 0) e->k += c;
    free(t);
    free(g.pat[1]);
    return c > 0;
}

static int ev_and(Ev *e, int neg)
{
    int r = ev_term(e, neg);
    while (*e->p && *e->p != ')' && !ev_kw(e, "OR", 0)) {
        ev_kw(e, "AND", 1);
        r = ev_term(e, neg) & r;
    }
    return r;
}

static int ev_or(Ev *e, int neg)
{
    int r = ev_and(e, neg);
    while (ev_kw(e, "OR", 1)) r = ev_and(e, neg) | r;
    return r;
}

static int hits(const Finder *f, const unsigned char *d, size_t n, int64_t *pos, int32_t *len)
{
    int k = 0;
    if (f->boolean) {
        Ev e = { f, d, n, (const char *)f->pat[0], pos, len, 0 };
        return ev_or(&e, 0) ? e.k : 0;
    }
    if (f->regex) {
        for (size_t a = 0; a < n && k < f->max; a++) {
            size_t e = a;
            while (e < n && d[e] != '\n' && d[e]) e++;
            regmatch_t m = { (regoff_t)a, (regoff_t)e };
            while (k < f->max && !regexec(&f->re, (const char *)d, 1, &m, REG_STARTEND | ((size_t)m.rm_so > a ? REG_NOTBOL : 0))) {
                pos[k] = m.rm_so;
                len[k++] = m.rm_eo - m.rm_so;
                m.rm_so = m.rm_eo > m.rm_so ? m.rm_eo : m.rm_so + 1;
                m.rm_eo = e;
                if ((size_t)m.rm_so > e) break;
            }
            a = e;
        }
        return k;
    }
    for (size_t i = 0; i < n && k < f->max; i++)
        for (int p = 0; p < f->np; p++)
            if (match_at(f, p, d, n, i)) { pos[k] = i; len[k++] = f->len[p]; break; }
    return k;
}

static int mask_ok(const Finder *f, const char *name)
{
    if (!f->mask || !*f->mask) return 1;
    char *m = strdup(f->mask), *save, *t;
    int ok = 0;
    for (t = strtok_r(m, ";, ", &save); t && !ok; t = strtok_r(NULL, ";, ", &save))
        ok = !fnmatch(t, name, FNM_CASEFOLD);
    free(m);
    return ok;
}

/* One SearchHelper record of executor ex, when d holds the text: the item, its one sub-item with the hits, then
 * the results-limit flag; *count is that executor's results so far. */
static void find_in(Sess *s, int ex, int *count, const char *item[4], const char *sub[4], const unsigned char *d, size_t n)
{
    int64_t *pos = malloc(s->f.max * sizeof *pos);
    int32_t *len = malloc(s->f.max * sizeof *len);
    int k = hits(&s->f, d, n, pos, len);
    if (k) {
        buf b = { 0 };
        b_i32(&b, 1); b_i32(&b, ex); b_i32(&b, 0); b_i32(&b, k); b_i32(&b, ++*count); b_i32(&b, 1);
        for (int i = 0; i < 4; i++) b_wstr(&b, item[i]);
        b_i64(&b, 1);
        for (int i = 0; i < 4; i++) { b_i8(&b, 1); b_wstr(&b, sub[i]); }
        b_i64(&b, k);
        for (int i = 0; i < k; i++) { b_i64(&b, pos[i]); b_i32(&b, len[i]); }
        b_i8(&b, 0);
        emit(s, &b);
        free(b.p);
    }
    free(pos);
    free(len);
}

/* A file of executor exIdFS (3). */
static void find_file(Sess *s, const char *path, const char *url, const char *up, const char *name)
{
    int fd = open(path, O_RDONLY);
    struct stat st;
    if (fd < 0) return;
    void *d = !fstat(fd, &st) && st.st_size > 0 ? mmap(NULL, st.st_size, PROT_READ, MAP_PRIVATE, fd, 0) : MAP_FAILED;
    close(fd);
    if (d == MAP_FAILED) return;
    const char *item[4] = { url, "NFS/File", name, up }, *sub[4] = { url, "binary_file", "NFS/File", name };
    find_in(s, 3, &s->files, item, sub, d, st.st_size);
    munmap(d, st.st_size);
}

/* A message of a mail store (eml.c) of executor exIdNEMX (1): its body's text. */
static void find_msg(void *ctx, const char *url, const char *up, const char *name, const unsigned char *d, size_t n)
{
    Sess *s = ctx;
    char *body = cat(url, "bodies/unicode");
    const char *item[4] = { url, "NEMX/Message", name, up }, *sub[4] = { body, "text_file", "NEMX/Body/Unicode", "unicode" };
    if (!halt(s)) find_in(s, 1, &s->mails, item, sub, d, n);
    free(body);
}

static void find_walk(Sess *s, const char *path, const char *url, const char *up, const char *name, int depth)
{
    struct stat st;
    char **l;
    if (halt(s) || lstat(path, &st)) return;
    if (S_ISREG(st.st_mode) && mask_ok(&s->f, name)) find_file(s, path, url, up, name);
    if (!S_ISDIR(st.st_mode) || (depth && !s->f.recursive)) return;
    int n = ls_dir(path, &l, 0);
    for (int i = 0; i < n; i++) {
        char *p = cat(path, l[i]), *u = cat(url, l[i]), *q = cat(up, l[i]);
        find_walk(s, p, u, q, l[i], depth + 1);
        free(p); free(u); free(q);
    }
    if (n >= 0) free_names(l, n);
}

/* SearchInfo.CreateBuffer: URL/path pairs, recursion, search data, type, text options, limits, mask. */
static int parse_find(Sess *s, const unsigned char *p, size_t n)
{
    rd r = { p, n, 0, 1 };
    Finder *f = &s->f;
    int cnt = r_i32(&r);
    for (int i = 0; i < cnt && r.ok; i++) {
        char *u = r_wstr(&r), *q = r_wstr(&r);
        if (i < s->n) { s->roots[i].url = u; s->roots[i].upath = q; } else { free(u); free(q); }
    }
    f->recursive = r_u8(&r);
    int dlen = r_i32(&r);
    const unsigned char *d = r_bytes(&r, dlen > 0 ? dlen : 0);
    int type = r_i32(&r);
    if (!r.ok || cnt < 0 || f->recursive > 1 || dlen <= 0 || type < 0 || type > 2) return 0;
    if (type != 2) {
        f->whole = r_u8(&r);
        f->icase = !r_u8(&r);
        for (int i = 0; i < 2; i++) r_bytes(&r, r_i32(&r));
    }
    r_u8(&r);
    f->max = r_i32(&r);
    r_i32(&r);
    r_i32(&r);
    int ml = r_i32(&r);
    const unsigned char *m = r_bytes(&r, ml > 0 ? ml : 0);
    if (!r.ok || (dlen & 1 && type != 2)) return 0;
    wch *w = calloc(ml / 2 + 1, sizeof *w);
    if (m) memcpy(w, m, ml & ~1);
    f->mask = u8(w);
    free(w);
    if (f->max <= 0 || f->max > 100000) f->max = 1000;
    f->pat[0] = malloc(dlen + 1);
    memcpy(f->pat[0], d, dlen);
    f->len[0] = dlen;
    f->np = 1;
    if (type != 2) { /* the text goes as UTF-16 (as given) and as UTF-8 */
        w = calloc(dlen / 2 + 1, sizeof *w);
        memcpy(w, d, dlen);
        f->pat[1] = f->pat[0];
        f->len[1] = dlen;
        f->pat[0] = (unsigned char *)u8(w);
        f->len[0] = strlen((char *)f->pat[0]);
        f->np = 2;
        free(w);
        f->boolean = type == 0;
        if (type == 1) {
            f->regex = 1;
            if (regcomp(&f->re, (char *)f->pat[0], REG_EXTENDED | REG_NEWLINE | (f->icase ? REG_ICASE : 0))) return -1;
        }
    }
    return 1;
}

/* A picture's thumbnail is its file's own bytes, which the managed side decodes as a Bitmap: an Int32 length, then
 * the bytes (0 and none for any other type). */
static void thumbnail(buf *b, const char *path, int type, int64_t size)
{
    unsigned char *d = detect_category(type) == 18 && size > 0 && size < INT32_MAX ? malloc(size) : NULL; /* Image */
    int fd = d ? open(path, O_RDONLY) : -1;
    int32_t n = fd >= 0 && pread(fd, d, size, 0) == size ? (int32_t)size : 0;
    b_i32(b, n);
    if (n) b_put(b, d, n);
    if (fd >= 0) close(fd);
    free(d);
}

/* ---------- index: IndexTask's marker records, one file per packet ---------- */
void b_md5(buf *b, const char *path); /* md5.c */

static void index_file(buf *r, const char *path, const char *url, const char *up, const char *name, const struct stat *st)
{
    char *u = cat(url, name), *q = cat(up, name);
    int type = detect_ext(name);
    b_wstr(r, name); b_wstr(r, "NFS/File"); b_wstr(r, u); b_wstr(r, q);
    b_i64(r, st->st_size);
    b_i64(r, btime(path)); b_i64(r, filetime(st->st_atim)); b_i64(r, filetime(st->st_mtim));
    b_i32(r, attrs(name, st));
    b_i32(r, 1); b_i8(r, detect_category(type)); /* types to add: the file's category */
    b_md5(r, path); b_i32(r, 0); /* MD5, SHA-1 */
    thumbnail(r, path, type, st->st_size);
    b_i8(r, 1);
    free(u);
    free(q);
}

static void index_dir(Sess *s, const char *path, const char *url, const char *up, const char *name, int ev, int64_t tot[2])
{
    buf b = { 0 }, r = { 0 };
    char **l;
    struct stat st;
    int n = ls_dir(path, &l, 0);
    int64_t own[2] = { 0, n > 0 ? n : 0 };
    b_i8(&b, 1); b_wstr(&b, url); b_wstr(&b, name); b_i32(&b, ev);
    /* Each file goes in a packet of its own, so a pause or a stop takes hold between the files of a
     * folder, while the task still has them to store. */
    for (int i = 0; i < n && !halt(s); i++) {
        char *p = cat(path, l[i]);
        if (!lstat(p, &st) && S_ISREG(st.st_mode)) {
            index_file(&r, p, url, up, l[i], &st);
            own[0] += st.st_size;
            b_i8(&b, 0); b_i32(&b, 1); b_put(&b, r.p, r.n);
            emit(s, &b);
            r.n = 0;
        }
        free(p);
    }
    emit(s, &b);
    for (int i = 0; i < n && !halt(s); i++) {
        char *p = cat(path, l[i]), *u = cat(url, l[i]), *q = cat(up, l[i]);
        int64_t sub[2] = { 0, 0 };
        if (!lstat(p, &st) && S_ISDIR(st.st_mode)) index_dir(s, p, u, q, l[i], ev, sub);
        own[0] += sub[0];
        own[1] += sub[1];
        free(p); free(u); free(q);
    }
    if (!s->stop) {
        b_i8(&b, 2); b_wstr(&b, url); b_wstr(&b, name); b_i32(&b, ev);
        b_i64(&b, own[0]); b_i64(&b, n > 0 ? n : 0); b_i64(&b, own[1]); b_i64(&b, 0);
        emit(s, &b);
    }
    tot[0] += own[0];
    tot[1] += own[1];
    if (n >= 0) free_names(l, n);
    free(b.p);
    free(r.p);
}

/* IndexTask: evidences with folder hashes, then ParentURL, ParentPath, EvidenceId, PartialURL and
 * RootStorageNumber per source; the options after them are not needed here. */
static int parse_index(Sess *s, const unsigned char *p, size_t n)
{
    rd r = { p, n, 0, 1 };
    int ne = r_i32(&r);
    for (int i = 0; i < ne && r.ok; i++) {
        r_i32(&r);
        int h = r_i32(&r);
        for (int j = 0; j < h && r.ok; j++) r_bytes(&r, r_i32(&r));
    }
    int ns = r_i32(&r);
    for (int i = 0; i < ns && r.ok; i++) {
        char *u = r_wstr(&r), *q = r_wstr(&r);
        int ev = r_i32(&r);
        char *part = r_wstr(&r);
        r_i32(&r);
        if (i < s->n) {
            Root *o = &s->roots[i];
            o->url = cat(u, *part ? part : o->name);
            o->upath = cat(q, o->name);
            o->ev = ev;
        }
        free(u); free(q); free(part);
    }
    return r.ok && ne >= 0 && ns >= 0;
}

/* ---------- detect: DetectSession packet, types by extension ---------- */
static void detect_item(buf *b, const char *path, const char *name, int *count)
{
    struct stat st;
    if (stat(path, &st) || !S_ISREG(st.st_mode)) return;
    int type = detect_ext(name);
    b_wstr(b, name);
    b_i32(b, 1);
    b_i32(b, type);
    b_i16(b, detect_category(type) == 18); /* thumbnail type: a picture's follows */
    if (detect_category(type) == 18) thumbnail(b, path, type, st.st_size);
    b_i64(b, st.st_size);
    ++*count;
}

static void detect(Sess *s)
{
    buf b = { 0 };
    int count = 0;
    b_i32(&b, 0);
    for (int i = 0; i < s->n && !halt(s); i++) {
        Root *o = &s->roots[i];
        char **l;
        int n = s->kind == DETECT ? ls_dir(o->path, &l, 1) : -1;
        if (s->kind == DETECT2) detect_item(&b, o->path, o->name, &count);
        for (int j = 0; j < n; j++) {
            char *p = cat(o->path, l[j]);
            detect_item(&b, p, l[j], &count);
            free(p);
        }
        if (n >= 0) free_names(l, n);
    }
    memcpy(b.p, &count, 4);
    if (count) emit(s, &b);
    free(b.p);
}

/* ---------- running ---------- */
static void sess_free(Sess *s)
{
    for (int i = 0; i < s->n; i++) {
        free(s->roots[i].path); free(s->roots[i].url); free(s->roots[i].upath); free(s->roots[i].name); free(s->eml[i]);
    }
    free(s->roots);
    free(s->eml);
    if (s->f.np > 1) free(s->f.pat[1]);
    free(s->f.pat[0]);
    if (s->f.regex) regfree(&s->f.re);
    free(s->f.mask);
    free(s->id);
    free(s);
}

/* Takes the session off the list, tells the observer it finished, and frees it. */
static void sess_end(Sess *s)
{
    pthread_mutex_lock(&mx);
    Sess **e = &sessions;
    while (*e != s) e = &(*e)->next;
    *e = s->next;
    pthread_mutex_unlock(&mx);
    if (s->o->alive && s->o->finished) s->o->finished(s->stop ? sfsStopped : sfsSuccess, NULL, 0);
    obs_release(s->o);
    sess_free(s);
}

static void *run(void *arg)
{
    Sess *s = arg;
    buf b = { 0 };
    if (s->o->alive && s->o->started) s->o->started();
    for (int i = 0; i < s->n && s->kind <= INDEX && !halt(s); i++) {
        Root *o = &s->roots[i];
        struct stat st;
        if (s->kind == FIND) {
            if (s->eml[i]) eml_each(o->path, s->eml[i], o->url, o->upath, find_msg, s); else
            find_walk(s, o->path, o->url, o->upath, o->name, 0);
            continue;
        }
        b_i8(&b, 6);
        if (!lstat(o->path, &st) && S_ISDIR(st.st_mode)) {
            int64_t tot[2] = { 0, 0 };
            emit(s, &b);
            index_dir(s, o->path, o->url, o->upath, o->name, o->ev, tot);
        } else if (!lstat(o->path, &st) && S_ISREG(st.st_mode)) {
            char *u = strdup(o->url), *q = strdup(o->upath), *cu = strrchr(u, '/'), *cq = strrchr(q, '/');
            if (cu) *cu = 0;
            if (cq) *cq = 0;
            b_i8(&b, 0); b_i32(&b, 1);
            index_file(&b, o->path, u, q, o->name, &st);
            emit(s, &b);
            free(u); free(q);
        }
    }
    if (s->kind == FIND && !s->stop) { /* last record: executor done */
        b_i32(&b, 1); b_i32(&b, 3); b_i32(&b, 1); b_i32(&b, 0); b_i32(&b, s->files); b_i32(&b, 0); b_i8(&b, 0);
        emit(s, &b);
    }
    if (s->kind >= DETECT) detect(s);
    free(b.p);
    sess_end(s);
    return NULL;
}

/* The descriptors are pinned only during the call: their storages' paths are copied here. */
static Sess *sess_new(int kind, const wch *id, Obs *o, VDI **items, int n)
{
    Sess *s = calloc(1, sizeof *s);
    s->kind = kind;
    s->id = u8(id);
    s->o = o;
    s->roots = calloc(n > 0 ? n : 1, sizeof(Root));
    s->eml = calloc(n > 0 ? n : 1, sizeof(char *));
    for (int i = 0; i < n; i++) {
        Stg *g = items[i] ? items[i]->pData : NULL;
        if (!g || g->kind != K_STG || !g->path) continue;
        Root *r = &s->roots[s->n++];
        r->path = strdup(g->path);
        r->name = strdup(stg_id(g));
        s->eml[s->n - 1] = g->eml ? strdup(g->eml) : NULL;
    }
    return s;
}

/* Lists the session and runs fn(arg) on a thread of its own. */
static void *sess_spawn(Sess *s, void *(*fn)(void *), void *arg)
{
    pthread_t t;
    pthread_attr_t a;
    pthread_mutex_lock(&mx);
    s->o->refs++;
    s->next = sessions;
    sessions = s;
    pthread_mutex_unlock(&mx);
    pthread_attr_init(&a);
    pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
    pthread_create(&t, &a, fn, arg);
    pthread_attr_destroy(&a);
    return NULL;
}

static void *sess_start(Sess *s)
{
    return sess_spawn(s, run, s);
}

/* Root URL and path: the parent's sent by the caller joined with the root's own name (find), or
 * as the caller gave them (index); the root's name alone where none was sent. */
static void *sess_start_at(Sess *s, int join)
{
    for (int i = 0; i < s->n; i++) {
        Root *r = &s->roots[i];
        char *u = !r->url ? strdup(r->name) : join ? cat(r->url, r->name) : strdup(r->url);
        char *q = !r->upath ? strdup(r->name) : join ? cat(r->upath, r->name) : strdup(r->upath);
        free(r->url);
        free(r->upath);
        r->url = u;
        r->upath = q;
    }
    return sess_start(s);
}

EXPORT void *find_processor_start(void *self, const wch *id, const wch *desc, const unsigned char *params, int32_t size,
    VDI **items, void **ctxs, int32_t count, Obs *o)
{
    (void)self; (void)desc; (void)ctxs;
    Sess *s = sess_new(FIND, id, o, items, count);
    int ok = params ? parse_find(s, params, size) : 0;
    if (ok <= 0) {
        sess_free(s);
        return nerr(ok < 0 ? neWrongParams : neStdException, ok < 0 ? "Wrong regular expression" : "Wrong search parameters");
    }
    return sess_start_at(s, 1);
}

/* Whether the text d holds the find criteria p (SearchInfo.CreateBuffer) as a find session finds them: 1 when it
 * does or when p gives no search data, 0 when not, -1 for a wrong regular expression. The .eml export (eml.c)
 * asks it of each message with the "filters" of its options. */
int find_holds(const unsigned char *p, size_t n, const unsigned char *d, size_t dn)
{
    Sess *s = calloc(1, sizeof *s);
    int ok = parse_find(s, p, n), k = 1;
    if (ok > 0) {
        int64_t *pos = malloc(s->f.max * sizeof *pos);
        int32_t *len = malloc(s->f.max * sizeof *len);
        k = hits(&s->f, d, dn, pos, len) > 0;
        free(pos);
        free(len);
    }
    sess_free(s);
    return ok < 0 ? -1 : k;
}

EXPORT void *IndexByStorages_IndexProcessor(void *self, const wch *id, const wch *desc, void **ctxs, VDI **items, int32_t count,
    const unsigned char *opts, int32_t size, Obs *o)
{
    (void)self; (void)desc; (void)ctxs;
    Sess *s = sess_new(INDEX, id, o, items, count);
    if (opts) parse_index(s, opts, size);
    return sess_start_at(s, 0);
}

EXPORT void *StartDetectSession_DetectProcessor(void *self, Obs *o, const wch *id, const wch *desc, VDI *owner)
{
    (void)self; (void)desc;
    return sess_start(sess_new(DETECT, id, o, &owner, 1));
}

EXPORT void *StartDetectSession_DetectProcessor2(void *self, Obs *o, const wch *id, const wch *desc, VDI **items, int32_t count)
{
    (void)self; (void)desc;
    return sess_start(sess_new(DETECT2, id, o, items, count));
}

/* ---------- data acquisition: DataAcquisitionHelper's markers (AcquisitionMarker) ---------- */
enum { acBeginFolder, acBeginStreamAcquiring, acAddStreamBlock, acEndStreamAcquiring, acEndFolder };
typedef struct { Sess *s; int recursive, n; char *base, *url, **items; } Acq;

/* Creation (0 where the file system keeps none), last access, last modification, change. */
static void acq_dates(buf *b, const char *path, const struct stat *st)
{
    b_i64(b, btime(path)); b_i64(b, filetime(st->st_atim)); b_i64(b, filetime(st->st_mtim)); b_i64(b, filetime(st->st_ctim));
}

/* Begin stream (name, URL, size), its blocks one packet each, end stream with the dates. */
static void acq_file(Acq *a, const char *path, const char *url, const char *name, const struct stat *st)
{
    unsigned char blk[65536];
    buf b = { 0 };
    ssize_t k = 0;
    int fd = open(path, O_RDONLY);
    if (fd < 0) return;
    b_i8(&b, acBeginStreamAcquiring); b_wstr(&b, name); b_wstr(&b, url); b_i64(&b, st->st_size);
    emit(a->s, &b);
    while (!halt(a->s) && (k = read(fd, blk, sizeof blk)) > 0) {
        b_i8(&b, acAddStreamBlock); b_i32(&b, (int32_t)k); b_put(&b, blk, k);
        emit(a->s, &b);
    }
    close(fd);
    if (!a->s->stop) {
        b_i8(&b, acEndStreamAcquiring); acq_dates(&b, path, st);
        emit(a->s, &b);
    }
    free(b.p);
}

/* A folder with its files, and its sub-folders when recursive; its dates are taken before it is read. */
static void acq_item(Acq *a, const char *path, const char *url, const char *name, int top)
{
    struct stat st;
    char **l;
    if (halt(a->s) || lstat(path, &st)) return;
    if (S_ISREG(st.st_mode)) acq_file(a, path, url, name, &st);
    if (!S_ISDIR(st.st_mode) || (!top && !a->recursive)) return;
    buf b = { 0 };
    b_i8(&b, acBeginFolder); b_wstr(&b, name); b_wstr(&b, url);
    emit(a->s, &b);
    int n = ls_dir(path, &l, 0);
    for (int i = 0; i < n; i++) {
        char *p = cat(path, l[i]), *u = cat(url, l[i]);
        acq_item(a, p, u, l[i], 0);
        free(p); free(u);
    }
    if (n >= 0) free_names(l, n);
    if (!a->s->stop) {
        b_i8(&b, acEndFolder); acq_dates(&b, path, &st);
        emit(a->s, &b);
    }
    free(b.p);
}

static void acq_free(Acq *a)
{
    for (int i = 0; i < a->n; i++) free(a->items[i]);
    free(a->items); free(a->base); free(a->url); free(a);
}

/* The items of the evidence path's folder, or that folder itself when none are named. */
static void *acq_run(void *arg)
{
    Acq *a = arg;
    Sess *s = a->s;
    if (s->o->alive && s->o->started) s->o->started();
    const char *name = strrchr(a->base, '/') ? strrchr(a->base, '/') + 1 : a->base;
    if (!a->n) acq_item(a, a->base, *a->url ? a->url : name, name, 1);
    for (int i = 0; i < a->n; i++) {
        char *p = cat(a->base, a->items[i]), *u = *a->url ? cat(a->url, a->items[i]) : strdup(a->items[i]);
        acq_item(a, p, u, a->items[i], 1);
        free(p); free(u);
    }
    acq_free(a);
    sess_end(s);
    return NULL;
}

/* DataAcquisitionHelper.GetStartBuffer: recursive flag, evidence path, parent URL and path, the
 * item names. The evidence path is the parent folder's path inside the storage; the callers send
 * an address (emx://...) instead when the parent is the storage itself or the evidence above it,
 * and that stands for the storage's own folder. */
static Acq *acq_new(Sess *s, const unsigned char *p, size_t n)
{
    rd r = { p, n, 0, 1 };
    Acq *a = calloc(1, sizeof *a);
    a->s = s;
    a->recursive = r_u8(&r);
    char *ev = r_wstr(&r);
    a->url = r_wstr(&r);
    free(r_wstr(&r));
    int cnt = r_i32(&r);
    a->items = calloc(cnt > 0 && r.ok ? cnt : 1, sizeof(char *));
    for (int i = 0; i < cnt && r.ok; i++) a->items[a->n++] = r_wstr(&r);
    a->base = s->n && (!*ev || strstr(ev, "://")) ? strdup(s->roots[0].path) : s->n ? cat(s->roots[0].path, ev) : NULL;
    free(ev);
    if (!r.ok || cnt < 0 || !a->base) {
        acq_free(a);
        return NULL;
    }
    size_t k = strlen(a->url);
    while (k && a->url[k - 1] == '/') a->url[--k] = 0;
    return a;
}

EXPORT void *DataAcquisition_IndexProcessor(void *self, void *ctx, const wch *id, const wch *desc, VDI *storage,
    const void *opts, int32_t size, Obs *o)
{
    (void)self; (void)ctx; (void)desc;
    Sess *s = sess_new(INDEX, id, o, &storage, 1);
    Acq *a = opts ? acq_new(s, opts, size) : NULL;
    if (!a) {
        sess_free(s);
        return nerr(neWrongParams, "Wrong acquisition parameters");
    }
    return sess_spawn(s, acq_run, a);
}

/* Converting documents to text is not rebuilt. */

EXPORT void *find_processor_GetConvertedText(void *self, VDI *storage, const wch *url, void **result)
{
    (void)self; (void)storage; (void)url; (void)result;
    return NOT_SUPPORTED();
}
