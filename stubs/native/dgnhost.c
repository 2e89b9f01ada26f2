/* Stand-in for the CAD host's native API (dgnhost.dll): model references with their cache and
   unit scale, file handles, the host's memory allocator and its wide-to-narrow conversion.
   The dgnHost_ functions let a caller make a model as the host would. */
#include <stdint.h>
#include <stdlib.h>

typedef uint16_t wchar16;
typedef struct { int modelId; } DgnCache;
typedef struct { DgnCache *cache; double unitsPerMeter; } DgnModelRef;

DgnModelRef *dgnHost_createModelRef(double unitsPerMeter)
{
    static int lastModelId;
    DgnModelRef *modelRef = calloc(1, sizeof *modelRef);
    modelRef->cache = calloc(1, sizeof *modelRef->cache);
    modelRef->cache->modelId = ++lastModelId;
    modelRef->unitsPerMeter = unitsPerMeter;
    return modelRef;
}

DgnCache *mdlModelRef_getCache(DgnModelRef *modelRef) { return modelRef->cache; }
double mdlModelRef_getUnitsPerMeter(DgnModelRef *modelRef) { return modelRef->unitsPerMeter; }

/* The handle sits 4 bytes into the file handle object; -1 is the state with no open handle.
   The stand-in opens no system files, so closing leaves the handle in that state. */
void CloseFileHandle(void *fileHandle) { *(intptr_t *)((char *)fileHandle + 4) = -1; }

void *memutil_malloc(unsigned size, int tag) { (void)tag; return malloc(size); }
void memutil_free(void *ptr) { free(ptr); }

/* UTF-16 to a 0-terminated UTF-8 string of at most maxOutLen bytes, terminator included. */
char *MSWCharToChar(char *out, const wchar16 *in, unsigned maxOutLen)
{
    unsigned n = 0;
    if (maxOutLen == 0)
        return out;
    for (; *in != 0; in++) {
        uint32_t c = *in;
        unsigned len;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (in[1] - 0xDC00);
            in++;
        }
        len = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (n + len + 1 > maxOutLen)
            break;
        if (len == 1) {
            out[n++] = (char)c;
            continue;
        }
        out[n++] = (char)((len == 2 ? 0xC0 : len == 3 ? 0xE0 : 0xF0) | (c >> (6 * (len - 1))));
        while (--len > 0)
            out[n++] = (char)(0x80 | ((c >> (6 * (len - 1))) & 0x3F));
    }
    out[n] = 0;
    return out;
}
