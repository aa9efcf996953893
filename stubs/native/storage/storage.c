/* Stands in for storage.dll / storage_x64.dll, the local archive library, as far as its segment names go
 * (vi.StorageSegmentDescriptor, used by Clients.StorageIndexFileName for version-2 names): a segment's
 * description packed into a 27-character file name of 6-bit symbols and read back. Bits, first to last: index 32
 * (the segment's start as a time index, as the client's readers take it), timeoffset 32, duration 20 (a segment
 * never outlasts its day), recordmask 32, alarmmask 32, miscmask 4, audiomask 10 (channels 1-10): 162 bits.
 * The archive engine (storageCreate ... storageWrite) is in engine.c beside it. */
#include <stdint.h>
#include <string.h>
#include "storage.h"

#define NAME_LENGTH 27
static const char symbols[] = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ`abcdefghijklmnopqrstuvwxyz";

static const int widths[] = { 32, 32, 20, 32, 32, 4, 10 };

void base64_fn_from_seg(const description *desc, char *fileName)
{
    unsigned char bits[NAME_LENGTH * 6] = { 0 };
    uint32_t values[7] = { desc->index, (uint32_t)desc->timeoffset, desc->duration, desc->recordmask, desc->alarmmask,
                           desc->miscmask, desc->audiomask };
    int pos = 0;
    for (int i = 0; i < 7; i++)
        for (int b = widths[i] - 1; b >= 0; b--)
            bits[pos++] = (values[i] >> b) & 1;
    for (int c = 0; c < NAME_LENGTH; c++) {
        int v = 0;
        for (int b = 0; b < 6; b++)
            v = v << 1 | bits[c * 6 + b];
        fileName[c] = symbols[v];
    }
    fileName[NAME_LENGTH] = 0;
}

void base64_seginfo_from_fn(description *desc, const char *fileName)
{
    unsigned char bits[NAME_LENGTH * 6] = { 0 };
    for (int c = 0; c < NAME_LENGTH && fileName[c] && fileName[c] != '_'; c++) {
        const char *s = strchr(symbols, fileName[c]);
        int v = s ? (int)(s - symbols) : 0;
        for (int b = 0; b < 6; b++)
            bits[c * 6 + b] = (v >> (5 - b)) & 1;
    }
    uint32_t values[7] = { 0 };
    int pos = 0;
    for (int i = 0; i < 7; i++)
        for (int b = 0; b < widths[i]; b++)
            values[i] = values[i] << 1 | bits[pos++];
    memset(desc, 0, sizeof *desc);
    desc->index = values[0];
    desc->timeoffset = (int32_t)values[1];
    desc->duration = values[2];
    desc->recordmask = values[3];
    desc->alarmmask = values[4];
    desc->miscmask = (uint8_t)values[5];
    desc->audiomask = values[6];
}
