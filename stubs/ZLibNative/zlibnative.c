/* Stand-in for ZLibNative.dll (dorlafen.Framework/src/Compressor/ZLibCompressor.cs): DoDecompress
 * hands the data on to the system zlib (zlib or gzip stream). 0 is success, as the caller checks. */
#include <zlib.h>

__attribute__((visibility("default")))
int DoDecompress(const unsigned char *in, int inLen, unsigned char *out, int outLen)
{
    z_stream z = { 0 };
    if (inflateInit2(&z, 15 + 32) != Z_OK)
        return -1;
    z.next_in = (unsigned char *)in;
    z.avail_in = inLen;
    z.next_out = out;
    z.avail_out = outLen;
    int r = inflate(&z, Z_FINISH);
    inflateEnd(&z);
    return r == Z_STREAM_END || (r == Z_BUF_ERROR && z.avail_out == 0) ? 0 : r ? r : -1;
}
