/* Stand-in for P2CNative.dll: the MD5 that the engine's index session gives each file it indexes
 * (IndexTask reads it as an Int32 byte count and the 16 bytes). The digest of RFC 1321, computed
 * here over the file's bytes. */
#include <stdio.h>
#include <string.h>
#include "p2c.h"

static const uint32_t K[64] = {
    0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
    0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
    0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
    0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
    0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
    0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
    0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
    0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391 };
static const int S[16] = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };

static void block(uint32_t h[4], const unsigned char *p)
{
    uint32_t m[16], a = h[0], b = h[1], c = h[2], d = h[3];
    for (int i = 0; i < 16; i++)
        m[i] = p[i * 4] | p[i * 4 + 1] << 8 | p[i * 4 + 2] << 16 | (uint32_t)p[i * 4 + 3] << 24;
    for (int i = 0; i < 64; i++) {
        uint32_t f;
        int g;
        switch (i / 16) {
        case 0: f = (b & c) | (~b & d); g = i; break;
        case 1: f = (d & b) | (~d & c); g = (5 * i + 1) % 16; break;
        case 2: f = b ^ c ^ d; g = (3 * i + 5) % 16; break;
        default: f = c ^ (b | ~d); g = (7 * i) % 16; break;
        }
        f += a + K[i] + m[g];
        a = d; d = c; c = b;
        b += f << S[i / 16 * 4 + i % 4] | f >> (32 - S[i / 16 * 4 + i % 4]);
    }
    h[0] += a; h[1] += b; h[2] += c; h[3] += d;
}

/* The file's MD5 as IndexTask reads it: 16 and the digest, or 0 (no MD5) when it can't be read. */
void b_md5(buf *b, const char *path)
{
    uint32_t h[4] = { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
    unsigned char p[128];
    uint64_t total = 0;
    size_t n;
    FILE *f = fopen(path, "rb");
    if (!f) {
        b_i32(b, 0);
        return;
    }
    while ((n = fread(p, 1, 64, f)) == 64) {
        block(h, p);
        total += 64;
    }
    int failed = ferror(f);
    fclose(f);
    if (failed) {
        b_i32(b, 0);
        return;
    }
    total += n;
    memset(p + n, 0, sizeof p - n);
    p[n] = 0x80;
    size_t end = n < 56 ? 64 : 128;
    for (int i = 0; i < 8; i++) p[end - 8 + i] = (unsigned char)(total * 8 >> (8 * i));
    block(h, p);
    if (end == 128) block(h, p + 64);
    b_i32(b, 16);
    for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++) b_i8(b, (int)(h[i] >> (8 * j) & 0xff));
}
