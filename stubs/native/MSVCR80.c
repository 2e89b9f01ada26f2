/* Stand-in for the C and C++ runtime (MSVCR80.dll) that Module1 calls: pointer encoding,
   operator new and delete, _cexit and the wide-character helpers. Characters are 2-byte
   UTF-16, as on the host, not the C library's wchar_t. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

static uintptr_t pointer_cookie(void)
{
    static uintptr_t cookie;
    if (cookie == 0)
        cookie = ((uintptr_t)&cookie >> 3) ^ (uintptr_t)0x5bd1e9955bd1e995ULL;
    return cookie;
}

void *_encode_pointer(void *ptr) { return (void *)((uintptr_t)ptr ^ pointer_cookie()); }
void *_decode_pointer(void *ptr) { return (void *)((uintptr_t)ptr ^ pointer_cookie()); }
void *_encoded_null(void) { return _encode_pointer(NULL); }

void *AllocateMemory(unsigned size) { return malloc(size); }
void delete(void *ptr) { free(ptr); }

/* Runs the C library's own exit work without ending the process. */
void _cexit(void) { fflush(NULL); }

unsigned WideStringLength(const wchar16 *s)
{
    unsigned n = 0;
    while (s[n] != 0)
        n++;
    return n;
}

/* Copies count characters into a destination of size characters; never writes past it. */
wchar16 *MoveWideChars(wchar16 *dst, unsigned size, const wchar16 *src, unsigned count)
{
    memcpy(dst, src, (size_t)(count < size ? count : size) * sizeof(wchar16));
    return dst;
}

/* The same, for ranges that may overlap. */
wchar16 *CopyWideChars(wchar16 *dst, unsigned size, const wchar16 *src, unsigned count)
{
    memmove(dst, src, (size_t)(count < size ? count : size) * sizeof(wchar16));
    return dst;
}
