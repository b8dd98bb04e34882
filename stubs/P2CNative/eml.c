/* Stand-in for P2CNative.dll: the mail store plugin "eml_plugin" over RFC 822 messages (.eml files),
 * its skip list and its "eml_export" export (NEMX node classes, NewEvidenceForm, SkipInfo.cs,
 * ExportProcessor.cs). A folder of .eml files (or one .eml file) mounts as "NEMX/Database" > "NEMX/Folder"
 * (its sub-folders nest as folders) > "NEMX/Message" > recipients, header, bodies, attachments. A message's
 * properties come from its headers; its one body is its text as the file holds it, as UTF-16: no MIME
 * decoding, no character sets, no attachments. Storages of the store are Stg whose eml field is their kind:
 * "d", "f", "m" or "m/" and the child ids below the message. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>
#include "p2c.h"

/* ---------- messages ---------- */
typedef struct { char *d; size_t n, hn; const char *body; } Msg; /* whole file; header is d[0..hn) */

static int msg_load(const char *path, Msg *m)
{
    int fd = open(path, O_RDONLY);
    struct stat st;
    if (fd < 0 || fstat(fd, &st)) { if (fd >= 0) close(fd); return -1; }
    m->d = malloc(st.st_size + 1);
    m->n = read(fd, m->d, st.st_size) == st.st_size ? (size_t)st.st_size : 0;
    m->d[m->n] = 0;
    close(fd);
    char *a = strstr(m->d, "\r\n\r\n"), *b = strstr(m->d, "\n\n");
    char *e = a && (!b || a < b) ? a + 2 : b ? b + 1 : m->d + m->n;
    m->hn = e - m->d;
    m->body = e + (*e == '\r') + (*e == '\r' || *e == '\n');
    return 0;
}

/* The first header of that name, its folded lines joined; NULL when there is none. */
static char *hdr(const Msg *m, const char *name)
{
    size_t k = strlen(name);
    for (const char *l = m->d; l < m->d + m->hn; l = strchr(l, '\n') + 1) {
        if (!strncasecmp(l, name, k) && l[k] == ':') {
            buf b = { 0 };
            for (const char *p = l + k + 1; p < m->d + m->hn; p++) {
                if (*p == '\r' || (*p == '\n' && (p[1] == ' ' || p[1] == '\t'))) continue;
                if (*p == '\n') break;
                char c = *p == '\t' ? ' ' : *p;
                if (c != ' ' || (b.n && b.p[b.n - 1] != ' ')) b_put(&b, &c, 1);
            }
            while (b.n && b.p[b.n - 1] == ' ') b.n--;
            b_put(&b, "", 1);
            return (char *)b.p;
        }
        if (!strchr(l, '\n')) break;
    }
    return NULL;
}

/* RFC 822 date ("Mon, 3 Mar 2025 10:15:00 +0100") as FILETIME; 0 when it does not read. */
static int64_t rfc_date(const char *v)
{
    struct tm tm = { 0 };
    const char *p = v ? strchr(v, ',') : NULL;
    if (!v || !strptime(p ? p + 1 : v, " %d %b %Y %H:%M:%S %z", &tm)) return 0;
    long off = tm.tm_gmtoff;
    return ((int64_t)timegm(&tm) - off) * 10000000 + 116444736000000000LL;
}

/* Addresses of a header split at commas outside quotes and angle brackets: name (quotes dropped) and address. */
static int addrs(const char *v, char ***names, char ***mails)
{
    int n = 0, q = 0, a = 0;
    *names = *mails = NULL;
    for (const char *s = v, *p = v; v && *s; p++) {
        q ^= *p == '"';
        a += !q && *p == '<' ? 1 : !q && *p == '>' && a ? -1 : 0;
        if (*p && (q || a || *p != ',')) continue;
        char *t = strndup(s, p - s), *lt = strchr(t, '<'), *nm = lt ? strndup(t, lt - t) : strdup("");
        char *ml = lt ? strndup(lt + 1, strcspn(lt + 1, ">")) : strdup(t);
        for (char *x = nm; *x; x++) if (*x == '"') *x = ' ';
        for (char **x = (char *[]){ nm, ml, NULL }; *x; x++) {
            char *b = *x + strspn(*x, " \t"), *e = b + strlen(b);
            while (e > b && (e[-1] == ' ' || e[-1] == '\t')) e--;
            memmove(*x, b, e - b);
            (*x)[e - b] = 0;
        }
        if (*ml) {
            *names = realloc(*names, (n + 1) * sizeof(char *));
            *mails = realloc(*mails, (n + 1) * sizeof(char *));
            (*names)[n] = nm;
            (*mails)[n++] = ml;
        } else { free(nm); free(ml); }
        free(t);
        if (!*p) break;
        s = p + 1;
    }
    return n;
}

/* ---------- the store's storages ---------- */
static const char *base(const char *p) { const char *b = strrchr(p, '/'); return b && b[1] ? b + 1 : p; }

static Stg *node(const char *path, const char *kind)
{
    Stg *s = stg_new(path, 0);
    s->eml = strdup(kind);
    return s;
}

static int is_dir(const char *path) { struct stat st; return !stat(path, &st) && S_ISDIR(st.st_mode); }

static char *folder_name(const char *path)
{
    char *d = is_dir(path) ? strdup(path) : strndup(path, base(path) - path - (base(path) > path));
    char *n = strdup(*d ? base(d) : "/");
    free(d);
    return n;
}

const char *eml_id(const Stg *s)
{
    static __thread char id[4096];
    char *f = s->eml[0] == 'f' ? folder_name(s->path) : NULL;
    snprintf(id, sizeof id, "%s%s", s->eml[0] == 'd' ? "" : f ? "folder:" : s->eml[1] ? "" : "message:",
             f ? f : s->eml[1] ? base(s->eml) : base(s->path));
    free(f);
    return id;
}

int eml_plugin(const wch *id)
{
    char *c = id ? u8(id) : strdup("");
    int r = !strcmp(c, EML_PLUGIN);
    free(c);
    return r;
}

static int is_eml(const char *name) { size_t n = strlen(name); return n > 4 && !strcasecmp(name + n - 4, ".eml"); }

void *eml_probe(const char *path, const struct stat *st)
{
    return S_ISDIR(st->st_mode) || (S_ISREG(st->st_mode) && is_eml(path)) ? NULL : NOT_SUPPORTED();
}

Stg *eml_of(const void *vdi)
{
    Stg *s = vdi ? ((const VDI *)vdi)->pData : NULL;
    return s && s->kind == K_STG && s->eml ? s : NULL;
}

/* ---------- the skip list (SkipInfoBuilder's items: evidence, then seven strings each) ---------- */
typedef struct { char *ev, *f[7]; } Skip; /* f as SkipItemInfo.WriteToWriter: evidence name, storage id, name, storage type, date, type, root id */
static Skip *skips;
static int nskips;
static pthread_mutex_t skmx = PTHREAD_MUTEX_INITIALIZER;

static int skipped(const char *type, const char *id, const char *root)
{
    int r = 0;
    pthread_mutex_lock(&skmx);
    for (int i = 0; i < nskips && !r; i++)
        r = !strcmp(skips[i].f[3], type) && !strcmp(skips[i].f[1], id) && !strcmp(skips[i].f[6], root);
    pthread_mutex_unlock(&skmx);
    return r;
}

/* A message of a folder is known by the folder id's part after its last ':' and the message id's
 * part from its last ':' on, as SkipInfoBuilder.AddToSkipInfo builds it from their URLs. */
static int msg_skipped(const char *folder, const char *msg)
{
    char *id;
    if (asprintf(&id, "%s%s", strrchr(folder, ':') + 1, strrchr(msg, ':')) < 0) return 0;
    int r = skipped("Message", id, folder);
    free(id);
    return r;
}

/* append = 0 replaces the list by the items given, else adds them to it. */
void *eml_set_skip(int append, const uint8_t *d, int32_t n)
{
    rd r = { d, n > 0 ? n : 0, 0, 1 };
    pthread_mutex_lock(&skmx);
    for (int i = 0; !append && i < nskips; i++) {
        free(skips[i].ev);
        for (int j = 0; j < 7; j++) free(skips[i].f[j]);
    }
    nskips = append ? nskips : 0;
    for (int e = 0, ne = r_i32(&r); e < ne && r.ok; e++) {
        char *ev = r_wstr(&r);
        for (int i = 0, ni = r_i32(&r); i < ni && r.ok; i++) {
            skips = realloc(skips, (nskips + 1) * sizeof *skips);
            skips[nskips].ev = strdup(ev);
            for (int j = 0; j < 7; j++) skips[nskips].f[j] = r_wstr(&r);
            nskips++;
        }
        free(ev);
    }
    pthread_mutex_unlock(&skmx);
    return r.ok ? NULL : nerr(neWrongParams, "Wrong skip list");
}

/* The items of the evidences asked for, each as SkipItemInfo.ReadFromReader reads it. */
void *eml_get_skip(const uint8_t *ids, int32_t size, alloc_fn a)
{
    rd r = { ids, size > 0 ? size : 0, 0, 1 };
    buf b = { 0 }, l = { 0 };
    int ne = 0;
    pthread_mutex_lock(&skmx);
    for (int e = 0, n = r_i32(&r); e < n && r.ok; e++) {
        char *ev = r_wstr(&r);
        int k = 0;
        for (int i = 0; i < nskips; i++) k += !strcmp(skips[i].ev, ev);
        if (k) {
            b_wstr(&l, ev);
            b_i32(&l, k);
            for (int i = 0; i < nskips; i++)
                for (int j = 0; j < 7 && !strcmp(skips[i].ev, ev); j++) b_wstr(&l, skips[i].f[j < 2 ? !j : j]);
            ne++;
        }
        free(ev);
    }
    pthread_mutex_unlock(&skmx);
    b_i32(&b, ne);
    b_put(&b, l.p, l.n);
    give(a, b.p, b.n, 1);
    free(b.p);
    free(l.p);
    return r.ok ? NULL : nerr(neWrongParams, "Wrong evidence list");
}

/* ---------- children ---------- */
static void add(char ***l, int *n, char *id)
{
    *l = realloc(*l, (*n + 1) * sizeof(char *));
    (*l)[(*n)++] = id;
}

/* Child ids of s, as they are read; params is NEMX_MailboxNode's read method (1 folders, 2 messages, else all). */
int eml_children(const Stg *s, const void *params, int size, char ***out)
{
    int n = 0, how = params && size > 0 ? *(const uint8_t *)params : 0;
    char *id = strdup(eml_id(s)), *c;
    Msg m;
    *out = NULL;
    if (!strcmp(s->eml, "d")) {
        Stg f = { K_STG, s->path, 0, NULL, "f" };
        if (!skipped("Folder", eml_id(&f), id)) add(out, &n, strdup(eml_id(&f)));
    } else if (!strcmp(s->eml, "f") && !is_dir(s->path)) {
        if (how != 1 && asprintf(&c, "message:%s", base(s->path)) >= 0) msg_skipped(id, c) ? free(c) : add(out, &n, c);
    } else if (!strcmp(s->eml, "f")) {
        char **l;
        int k = ls_dir(s->path, &l, 1);
        for (int i = 0; i < k; i++) {
            char *p;
            int dir = asprintf(&p, "%s/%s", s->path, l[i]) >= 0 && is_dir(p);
            if ((dir ? how != 2 : how != 1 && is_eml(l[i])) && asprintf(&c, "%s:%s", dir ? "folder" : "message", l[i]) >= 0)
                (dir ? skipped("Folder", c, id) : msg_skipped(id, c)) ? free(c) : add(out, &n, c);
            free(p);
        }
        if (k >= 0) free_names(l, k);
    } else if (!strcmp(s->eml, "m")) {
        for (const char **k = (const char *[]){ "recipients", "header", "bodies", "attachments", NULL }; *k; k++) add(out, &n, strdup(*k));
    } else if (!strncmp(s->eml, "m/recipients", 12) && !msg_load(s->path, &m)) {
        for (const char **k = (const char *[]){ "To", "Cc", "Bcc", NULL }; *k; k++) {
            char *v = hdr(&m, *k), **nm, **ml;
            int a = addrs(v, &nm, &ml);
            if (a && !s->eml[12]) add(out, &n, strdup(*k));
            for (int i = 0; s->eml[12] && !strcmp(s->eml + 13, *k) && i < a; i++)
                if (asprintf(&c, "%d", i) >= 0) add(out, &n, c);
            free_names(nm, a);
            free_names(ml, a);
            free(v);
        }
        free(m.d);
    } else if (!strcmp(s->eml, "m/bodies")) {
        add(out, &n, strdup("unicode"));
    }
    free(id);
    return n;
}

/* The child of that id, or NULL when s has none (a skipped item has none either). */
Stg *eml_child(const Stg *s, const char *id)
{
    char **l, *k;
    int n = eml_children(s, NULL, 0, &l), found = 0;
    for (int i = 0; i < n; i++) found |= !strcmp(l[i], id);
    if (n > 0) free_names(l, n);
    if (!found) return NULL;
    if (!strcmp(s->eml, "d")) return node(s->path, "f");
    if (!strcmp(s->eml, "f") && !is_dir(s->path)) return node(s->path, "m");
    Stg *c;
    if (!strcmp(s->eml, "f")) {
        if (asprintf(&k, "%s/%s", s->path, strchr(id, ':') + 1) < 0) return NULL;
        c = node(k, strncmp(id, "folder:", 7) ? "m" : "f");
    } else {
        if (asprintf(&k, "%s/%s", s->eml, id) < 0) return NULL;
        c = node(s->path, k);
    }
    free(k);
    return c;
}

/* rel: one child id or several joined by '/'. */
void *eml_open(const Stg *s, const char *rel, Stg **out)
{
    char *r = strdup(rel), *save, *seg;
    Stg *cur = node(s->path, s->eml);
    for (seg = strtok_r(r, "/", &save); seg && cur; seg = strtok_r(NULL, "/", &save)) {
        Stg *c = eml_child(cur, seg);
        CloseResource(cur);
        cur = c;
    }
    free(r);
    *out = cur;
    return cur ? NULL : nerr(neNotFound, "No such storage");
}


/* ---------- named streams ---------- */
static void ms_i32(mstream **l, const char *name, int32_t v) { ms_add(l, name, fInt32, 1, &v, 4); }

/* A text property the node shows. */
static void ms_prop(mstream **l, const char *name, const char *v)
{
    int n;
    wch *w = u16(v, &n);
    ms_add(l, name, fUTF16, 1, w, n * 2);
    free(w);
}

/* Name and address of the recipient that s ("m/recipients/To/0") is; 0 when s is none. */
static int rcpt(const Stg *s, const Msg *m, char **name, char **mail)
{
    const char *k = s->eml + 13, *sl = strncmp(s->eml, "m/recipients/", 13) ? NULL : strchr(k, '/');
    if (!sl) return 0;
    char *h = strndup(k, sl - k), *v = hdr(m, h), **nm, **ml;
    int i = atoi(sl + 1), a = addrs(v, &nm, &ml), r = i < a;
    if (r) { *name = strdup(nm[i]); *mail = strdup(ml[i]); }
    free_names(nm, a);
    free_names(ml, a);
    free(v);
    free(h);
    return r;
}

/* Display name: the subject for a message (its file name without one), the name or address for a recipient. */
static char *eml_name(const Stg *s, const Msg *m)
{
    char *v = !strcmp(s->eml, "m") ? hdr(m, "Subject") : NULL, *ml;
    if (rcpt(s, m, &v, &ml)) {
        if (!*v) { free(v); v = ml; } else free(ml);
    }
    if (v && !*v) { free(v); v = NULL; }
    return v ? v : s->eml[0] == 'f' ? folder_name(s->path) : strdup(eml_id(s) + (!strcmp(s->eml, "m") ? 8 : 0));
}

mstream *eml_streams(const Stg *s)
{
    static const char *types[][2] = { { "d", "NEMX/Database" }, { "f", "NEMX/Folder" }, { "m", "NEMX/Message" },
        { "m/recipients", "NEMX/Recipients" }, { "m/header", "NEMX/Header" }, { "m/bodies", "NEMX/Bodies" },
        { "m/bodies/unicode", "NEMX/Body/Unicode" }, { "m/attachments", "NEMX/Attachments" } };
    static const char *props[][2] = { { "from", "From" }, { "to", "To" }, { "cc", "Cc" }, { "bcc", "Bcc" },
        { "subject", "Subject" }, { "internet_message_id", "Message-ID" } };
    mstream *l = NULL;
    Msg m = { 0 };
    struct stat st;
    char type[64] = "", *name, *v, *ml0, **nm, **ml;
    if (stat(s->path, &st) || (s->eml[0] == 'm' && msg_load(s->path, &m))) return NULL;
    for (size_t i = 0; i < sizeof types / sizeof *types; i++)
        if (!strcmp(s->eml, types[i][0])) strcpy(type, types[i][1]);
    if (!*type) snprintf(type, sizeof type, "NEMX/%s/%.*s", strchr(s->eml + 13, '/') ? "Recipient" : "Recipients",
                         (int)strcspn(s->eml + 13, "/"), s->eml + 13);
    ms_str(&l, "storage_type", type);
    ms_str(&l, "p2c_gui_node", name = eml_name(s, &m));
    ms_str(&l, "p2c_id", eml_id(s));
    ms_str(&l, "plugin_id", EML_PLUGIN);
    if (!strcmp(s->eml, "f")) {
        char **c;
        int n = eml_children(s, NULL, 0, &c), all = !is_dir(s->path), msgs = 0;
        for (int i = 0; i < n; i++) msgs += !strncmp(c[i], "message:", 8);
        if (n > 0) free_names(c, n);
        if (!all && (n = ls_dir(s->path, &c, 1)) >= 0) {
            for (int i = 0; i < n; i++) all += is_eml(c[i]);
            free_names(c, n);
        }
        ms_i32(&l, "messages_count", msgs);
        ms_i32(&l, "skip_items_count", all - msgs);
    } else if (!strcmp(s->eml, "m")) {
        for (size_t i = 0; i < sizeof props / sizeof *props; i++)
            if ((v = hdr(&m, props[i][1]))) { ms_prop(&l, props[i][0], v); free(v); }
        int a = addrs(v = hdr(&m, "From"), &nm, &ml);
        ms_prop(&l, "sender_name", a ? nm[0] : "");
        ms_prop(&l, "sender_email", a ? ml[0] : "");
        ms_prop(&l, "sender_addr_type", "SMTP");
        free_names(nm, a);
        free_names(ml, a);
        free(v);
        int64_t t[2] = { rfc_date(v = hdr(&m, "Date")), 0 };
        free(v);
        v = hdr(&m, "Received");
        t[1] = rfc_date(v && strrchr(v, ';') ? strrchr(v, ';') + 1 : NULL);
        free(v);
        if (t[0]) ms_add(&l, "send_date", fDate, 1, &t[0], 8);
        if (t[1]) ms_add(&l, "received_date", fDate, 1, &t[1], 8);
        ms_i32(&l, "message_size", (int32_t)st.st_size);
        unsigned char no = 0;
        ms_add(&l, "has_attachments", fBool, 1, &no, 1);
        ms_i32(&l, "attachments_count", 0);
        ms_prop(&l, "message_class", "IPM.Note");
    } else if (rcpt(s, &m, &v, &ml0)) {
        ms_prop(&l, "name", v);
        ms_prop(&l, "e-mail_address", ml0);
        free(v);
        free(ml0);
    }
    Stm *t = eml_text(s);
    if (t) { uint64_t z = t->n; ms_add(&l, "size", fUInt64, 1, &z, 8); CloseResource(t); }
    free(name);
    free(m.d);
    return l;
}

/* The random "text_file" stream of a header (its bytes) or of the Unicode body (the text as UTF-16). */
Stm *eml_text(const Stg *s)
{
    Msg m;
    int h = !strcmp(s->eml, "m/header"), n;
    if ((!h && strcmp(s->eml, "m/bodies/unicode")) || msg_load(s->path, &m)) return NULL;
    Stm *t = calloc(1, sizeof *t);
    t->kind = K_STM;
    t->name = strdup("text_file");
    t->fmt = fBinary;
    t->rnd = 1;
    t->fd = -1;
    if (h) { t->d = (unsigned char *)strndup(m.d, m.hn); t->n = m.hn; }
    else { t->d = (unsigned char *)u16(m.body, &n); t->n = n * 2; }
    free(m.d);
    return t;
}

/* ---------- find and export ---------- */
/* Calls fn for each message at or below the storage (path, kind) whose URL and path are url and upath. */
void eml_each(const char *path, const char *kind, const char *url, const char *upath, eml_fn fn, void *ctx)
{
    Stg s = { K_STG, (char *)path, 0, NULL, (char *)kind };
    char **l, *u, *p, *name;
    Msg m;
    if (!strcmp(kind, "m") && !msg_load(path, &m)) {
        int n;
        wch *w = u16(m.body, &n);
        name = eml_name(&s, &m);
        fn(ctx, url, upath, name, (unsigned char *)w, n * 2);
        free(name);
        free(w);
        free(m.d);
    }
    int n = strcmp(kind, "d") && strcmp(kind, "f") ? 0 : eml_children(&s, NULL, 0, &l);
    for (int i = 0; i < n; i++) {
        Stg *c = eml_child(&s, l[i]);
        Msg cm = { 0 };
        if (c && (strcmp(c->eml, "m") || !msg_load(c->path, &cm))) {
            name = eml_name(c, &cm);
            if (asprintf(&u, "%s/%s", url, l[i]) >= 0 && asprintf(&p, "%s/%s", upath, name) >= 0) {
                eml_each(c->path, c->eml, u, p, fn, ctx);
                free(p);
            }
            free(u);
            free(name);
            free(cm.d);
        }
        if (c) CloseResource(c);
    }
    if (n > 0) free_names(l, n);
}

/* Makes the folder d and those above it. */
static void *mkdirs(char *d)
{
    for (char *c = d + 1;; c++)
        if (*c == '/' || !*c) {
            char k = *c;
            *c = 0;
            int r = mkdir(d, 0755) && errno != EEXIST;
            *c = k;
            if (r || !k) return r ? errno_err() : NULL;
        }
}

/* The export's destination (eml_export), for its thread: the store's items in it are not copied into it again. */
static __thread const char *top;
static int inside(const char *path, const char *dir) { size_t k = strlen(dir); return !strncmp(path, dir, k) && (!path[k] || path[k] == '/'); }

/* Writes each message at or below s into dir (a folder below it for each folder) as an .eml file of its own bytes;
 * with filters (flt), only the messages whose body, as the file holds it, holds their find criteria. */
static void *put(const Stg *s, const char *dir, const mstream *flt, int64_t *count)
{
    char *to, **l;
    void *e = NULL;
    if (!strcmp(s->eml, "m")) {
        Msg m = { 0 };
        int keep = !flt || (!msg_load(s->path, &m) && find_holds(flt->d, flt->n, (const unsigned char *)m.body, m.d + m.n - m.body));
        free(m.d);
        if (!keep) return NULL;
        int in = open(s->path, O_RDONLY), out = -1;
        char b[65536];
        ssize_t k = 0;
        if (in >= 0 && asprintf(&to, "%s/%s", dir, base(s->path)) >= 0) {
            out = open(to, O_WRONLY | O_CREAT | O_TRUNC, 0644);
            while (out >= 0 && (k = read(in, b, sizeof b)) > 0 && write(out, b, k) == k) {}
            free(to);
        }
        e = in < 0 || out < 0 || k ? errno_err() : NULL;
        if (in >= 0) close(in);
        if (out >= 0) close(out);
        *count += !e;
        return e;
    }
    if (s->eml[0] != 'd' && s->eml[0] != 'f') return NULL;
    char *name = folder_name(s->path);
    if (asprintf(&to, "%s/%s", dir, name) < 0) to = NULL;
    free(name);
    if (s->eml[0] == 'f') e = mkdirs(to);
    int n = e ? 0 : eml_children(s, NULL, 0, &l);
    for (int i = 0; i < n && !e; i++) {
        Stg *c = eml_child(s, l[i]);
        if (c && !inside(c->path, top)) e = put(c, s->eml[0] == 'f' ? to : dir, flt, count);
        if (c) CloseResource(c);
    }
    if (n > 0) free_names(l, n);
    free(to);
    return e;
}

/* The storage at url below root: url is relative to root, or a whole URL (emx://case/evidence/...) that names
 * the root on its way. */
static void *open_url(const Stg *root, const char *url, Stg **out)
{
    char *id = strdup(eml_id(root));
    size_t k = strlen(id);
    void *e = eml_open(root, url, out);
    for (const char *p = url; e && (p = strstr(p, id)); p++)
        if ((p == url || p[-1] == '/') && (p[k] == '/' || !p[k])) {
            free(e);
            e = eml_open(root, p + k, out);
        }
    free(id);
    return e;
}

/* The "eml_export" plugin: the items (or the storages at urls below root) go to "to", each into the
 * folder its path names below it, the messages that the options' "filters" hold only; the session observer
 * hears started, then finished with the count. */
void *eml_export(const wch *plugin, const VDI *root, const wch **urls, void **items, int32_t n, const wch **paths,
                 int32_t npaths, const Stg *opts, const wch *to, void *obs)
{
    char *pl = u8(plugin), *dir = u8(to);
    void *e = strcmp(pl, "eml_export") ? NOT_SUPPORTED() : NULL;
    int64_t count = 0;
    const mstream *flt = opts ? opts->mem : NULL;
    while (flt && strcmp(flt->name, "filters")) flt = flt->next;
    if (!e && flt && find_holds(flt->d, flt->n, NULL, 0) < 0) e = nerr(neWrongParams, "Wrong regular expression");
    for (char *c = dir; *c; c++) if (*c == '\\') *c = '/';
    top = dir;
    for (int32_t i = 0; i < n && !e; i++) {
        char *rel = i < npaths && paths[i] ? u8(paths[i]) : strdup(""), *d;
        Stg *s = NULL;
        for (char *c = rel; *c; c++) if (*c == '\\') *c = '/';
        e = asprintf(&d, "%s/%s", dir, rel) < 0 ? (d = NULL, errno_err()) : mkdirs(d);
        if (!e && urls) {
            char *u = u8(urls[i]);
            e = open_url(eml_of(root), u, &s);
            free(u);
        }
        if (!e) e = put(urls ? s : eml_of(items[i]), d, flt, &count);
        if (s) CloseResource(s);
        free(d);
        free(rel);
    }
    if (!e) obs_report(obs, &count, sizeof count, 2); /* sfsSuccessWithLastProgress */
    free(pl);
    free(dir);
    return e;
}
