/* A segment's description, as storage.c packs it into a file name and engine.c keeps it (part of the storage.dll
 * stand-in). */
#include <stdint.h>

typedef struct {
    uint32_t recordmask, alarmmask, motionmask;
    uint8_t miscmask;
    uint32_t index;
    int32_t timeoffset;
    uint32_t duration, audiomask;
} description;

void base64_fn_from_seg(const description *desc, char *fileName);
