/* Stand-in for P2CNative.dll: the MD5 that the engine's index session gives each file it indexes
 * (IndexTask reads it as an Int32 byte count and the 16 bytes), computed over the file's bytes by
 * libmd. */
#include <stdio.h>
#include <md5.h>
#include "p2c.h"

/* The file's MD5 as IndexTask reads it: 16 and the digest, or 0 (no MD5) when it can't be read. */
void b_md5(buf *b, const char *path)
{
    MD5_CTX ctx;
    unsigned char p[65536], digest[MD5_DIGEST_LENGTH];
    size_t n;
    FILE *f = fopen(path, "rb");
    if (!f) {
        b_i32(b, 0);
        return;
    }
    MD5Init(&ctx);
    while ((n = fread(p, 1, sizeof p, f)) > 0)
        MD5Update(&ctx, p, n);
    int failed = ferror(f);
    fclose(f);
    if (failed) {
        b_i32(b, 0);
        return;
    }
    MD5Final(digest, &ctx);
    b_i32(b, 16);
    b_put(b, digest, sizeof digest);
}
