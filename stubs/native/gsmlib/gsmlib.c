/* Stands in for gsmlib.dll, the GSM 06.10 audio decoder (Codecs.TGSM: 33-byte frames into 160 16-bit samples).
 * Decoding hands on to libgsm (libgsm1), reached through the loader because its functions bear the same names as
 * these. The managed side keeps a decoder as an int, so libgsm's pointers stay here behind small handles. */
#include <dlfcn.h>
#include <stddef.h>

#define MAX_DECODERS 4096
static void *decoders[MAX_DECODERS];
static void *(*lib_create)(void);
static void (*lib_destroy)(void *);
static int (*lib_decode)(void *, unsigned char *, short *);

static int link_libgsm(void)
{
    if (lib_decode)
        return 1;
    void *lib = dlopen("libgsm.so.1", RTLD_NOW | RTLD_LOCAL);
    if (!lib)
        return 0;
    lib_create = (void *(*)(void))dlsym(lib, "gsm_create");
    lib_destroy = (void (*)(void *))dlsym(lib, "gsm_destroy");
    lib_decode = (int (*)(void *, unsigned char *, short *))dlsym(lib, "gsm_decode");
    return lib_create && lib_destroy && lib_decode;
}

static void *get(int handle)
{
    return handle > 0 && handle <= MAX_DECODERS ? decoders[handle - 1] : NULL;
}

/* 0 when no decoder could be made */
int gsm_create(void)
{
    if (!link_libgsm())
        return 0;
    for (int i = 0; i < MAX_DECODERS; i++)
        if (__sync_bool_compare_and_swap(&decoders[i], NULL, (void *)1)) {
            void *g = lib_create();
            decoders[i] = g;
            return g ? i + 1 : 0;
        }
    return 0;
}

void gsm_destroy(int handle)
{
    void *g = get(handle);
    if (g) {
        decoders[handle - 1] = NULL;
        lib_destroy(g);
    }
}

/* 0 when the frame was decoded, -1 otherwise */
int gsm_decode(int handle, unsigned char *data, unsigned short *output)
{
    void *g = get(handle);
    return g && data && output ? lib_decode(g, data, (short *)output) : -1;
}
