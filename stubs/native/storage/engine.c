/* Stands in for the archive engine of storage.dll / storage_x64.dll, the local storage library (033
 * vi.Storage.StorageInterop, called by Clients.StorageWriter, Clients.StorageReader/FolderStorageReader and, through
 * them, Clients.StoragePlayer). Own plain file format:
 *   <storage>/YYYY/MM/DD/<name>   a segment's data: "VCSTOR1\n", then one record a packet: time (u32), ms (u16),
 *                                 source (u8), 0 (u8), packet type (i32), packet header length, image header length,
 *                                 data length (u32 each), then the packet header, the image header and the data
 *   <storage>/YYYY/MM/DD/<name>_  its index file (a line of text: first and last second, frames, masks)
 * <name> is the segment's description packed by base64_fn_from_seg (storage.c), as the folder logic reads it.
 * The writer keeps a segment a writer (player, realtime) and closes it on a new day, after NewFileDelay seconds and
 * on destroy, then tells the file-created callback. The reader keeps the frames of the segments handed to it in
 * time order and plays them by filter, direction and rewind; day lists as StorageReader reads them.
 * The header sizes are those the program's packetParser.packetConsts holds at run time (read through the Mono
 * runtime's embedding functions), since these calls do not pass them. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "storage.h"

#define E_OUTOFMEMORY ((int)0x8007000e)
#define E_INVALIDARG ((int)0x80070057)
#define E_FAIL ((int)0x80004005)

#define FILE_MAGIC "VCSTOR1\n"
#define DEFAULT_SEGMENT_SECONDS 300
#define PT_GSM 6
#define PT_HW 7
#define PT_LOG 14

typedef struct { /* packetParser.StorageFilter_32 */
    uint32_t cammask, alarmmask, motionmask;
    uint8_t audiomask, direction;
    int32_t timepos, skipframes, skipsec;
    uint32_t ext_audio_mask;
} filter32;

typedef struct { uint32_t NewFileDelay, Version; } settings; /* vi.Storage.StorageSettings */

typedef void (*file_created_cb)(const uint16_t *fileName, int writer);


#pragma pack(push, 1)
typedef struct {
    uint32_t time;
    uint16_t ms;
    uint8_t source, zero;
    int32_t type;
    uint32_t phlen, pihlen, datalen;
} record;
#pragma pack(pop)

typedef struct {
    char *index_path, *data_path;
} segment;

typedef struct {
    segment *seg;
    long offset; /* of the packet header in the data file */
    uint64_t tms; /* time * 1000 + ms */
    uint32_t seq;
    uint8_t source;
    int32_t type;
    uint32_t phlen, pihlen, datalen;
} frame;

typedef struct {
    FILE *f;
    char dir[PATH_MAX], tmp[PATH_MAX];
    uint32_t start, last;
    int day, open;
    uint32_t recordmask, extaudiomask, frames;
    uint8_t audiomask;
} wsegment;

typedef struct {
    pthread_mutex_t lock;
    char path[PATH_MAX];
    settings settings;
    filter32 filter;
    int8_t direction;
    segment **segs;
    int nsegs;
    frame *frames;
    int nframes;
    uint32_t nextseq;
    /* the cursor: the key of the frame given last; inclusive after a rewind */
    uint64_t ctms;
    uint32_t cseq;
    int inclusive, rewind_pending, moment; /* moment: a step's moment has more frames to give */
    int32_t rewind_time;
    uint8_t *framebuf, *daysbuf, *daybuf;
    size_t framecap;
    wsegment writers[2];
    file_created_cb callback;
} handle;

/* ---------- packet types (packetParser.PacketTypeHelper) ---------- */

static int is_video(int t)
{
    return t == 4 || t == 13 || t == 20 || t == 21 || (t >= 27 && t <= 30) || (t >= 32 && t <= 36) || t == 39 ||
           t == 43 || (t >= 44 && t <= 49);
}

static int is_sound(int t)
{
    return t == PT_GSM || t == 22 || t == 26 || t == 31;
}

/* ---------- the header sizes the program holds (packetParser.packetConsts) ---------- */

static int managed_header_sizes(int *ph, int *pih)
{
    void *(*domain_get)(void) = dlsym(RTLD_DEFAULT, "mono_domain_get");
    void *(*assembly_open)(void *, const char *) = dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
    void *(*assembly_image)(void *) = dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
    void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*field_from_name)(void *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_get_field_from_name");
    void *(*class_vtable)(void *, void *) = dlsym(RTLD_DEFAULT, "mono_class_vtable");
    void (*static_get_value)(void *, void *, void *) = dlsym(RTLD_DEFAULT, "mono_field_static_get_value");
    if (!domain_get || !assembly_open || !assembly_image || !class_from_name || !field_from_name || !class_vtable ||
        !static_get_value)
        return 0;
    /* the program's library as the calling thread's application domain has it loaded */
    void *domain = domain_get();
    void *assembly = domain ? assembly_open(domain, "VideoClient") : NULL;
    void *image = assembly ? assembly_image(assembly) : NULL;
    void *klass = image ? class_from_name(image, "packetParser", "packetConsts") : NULL;
    void *fph = klass ? field_from_name(klass, "PHEADERSIZE") : NULL;
    void *fpih = klass ? field_from_name(klass, "PIMAGEHEADERSIZE") : NULL;
    void *vtable = fph && fpih ? class_vtable(domain, klass) : NULL;
    if (!vtable)
        return 0;
    int32_t a = 0, b = 0;
    static_get_value(vtable, fph, &a);
    static_get_value(vtable, fpih, &b);
    *ph = a;
    *pih = b;
    return a > 0 && b > 0;
}

/* ---------- strings and time ---------- */

static void utf16_to_utf8(const uint16_t *s, char *out, size_t cap)
{
    size_t n = 0;
    for (; s && *s && n + 4 < cap; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
            s++;
        }
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800) {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static uint16_t *utf8_to_utf16(const char *s)
{
    size_t len = strlen(s);
    uint16_t *out = malloc((len + 1) * 2 * sizeof(uint16_t)), *o = out;
    if (!out)
        return NULL;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            *o++ = (uint16_t)(0xD800 + (c >> 10));
            *o++ = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else
            *o++ = (uint16_t)c;
    }
    *o = 0;
    return out;
}

/* Utils.TimeConverter: a time index is seconds from 1970 taken as is; day index (year - 1900) * 366 + day of year */
static int day_index(uint32_t t)
{
    time_t tt = (time_t)t;
    struct tm tm;
    gmtime_r(&tt, &tm);
    return tm.tm_year * 366 + tm.tm_yday;
}

static int mkdirs(const char *path)
{
    char buf[PATH_MAX];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++)
        if (*p == '/') {
            *p = 0;
            if (mkdir(buf, 0777) != 0 && errno != EEXIST)
                return -1;
            *p = '/';
        }
    return mkdir(buf, 0777) != 0 && errno != EEXIST ? -1 : 0;
}

/* ---------- handle ---------- */

int storageCreate(const uint16_t *path, handle **out)
{
    handle *h = calloc(1, sizeof *h);
    if (!h)
        return E_OUTOFMEMORY;
    pthread_mutexattr_t attr; /* recursive: the file-created callback may call back into its writer */
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&h->lock, &attr);
    pthread_mutexattr_destroy(&attr);
    utf16_to_utf8(path, h->path, sizeof h->path);
    size_t n = strlen(h->path);
    while (n > 1 && h->path[n - 1] == '/')
        h->path[--n] = 0;
    mkdirs(h->path);
    h->rewind_pending = 1;
    *out = h;
    return 0;
}

static void close_segment(handle *h, int writer)
{
    wsegment *w = &h->writers[writer];
    if (!w->open)
        return;
    fclose(w->f);
    w->open = 0;
    time_t tt = (time_t)w->start;
    struct tm tm;
    gmtime_r(&tt, &tm);
    uint32_t day_start = w->start - (uint32_t)(tm.tm_hour * 3600 + tm.tm_min * 60 + tm.tm_sec);
    uint32_t year_start = day_start - (uint32_t)tm.tm_yday * 86400u;
    description d = { 0 };
    d.index = w->start;
    d.timeoffset = (int32_t)(w->start - year_start + 300);
    d.duration = w->last - w->start;
    d.recordmask = w->recordmask;
    d.audiomask = w->extaudiomask & 0x3FF;
    char name[32], data[PATH_MAX], index[PATH_MAX + 1];
    for (;; d.index++) {
        base64_fn_from_seg(&d, name);
        snprintf(data, sizeof data, "%s/%s", w->dir, name);
        snprintf(index, sizeof index, "%s_", data);
        if (access(data, F_OK) != 0 && access(index, F_OK) != 0)
            break;
    }
    if (rename(w->tmp, data) != 0)
        return;
    FILE *f = fopen(index, "w");
    if (f) {
        fprintf(f, "first=%u last=%u frames=%u record=%08x audio=%02x extaudio=%08x\n", w->start, w->last, w->frames,
                w->recordmask, w->audiomask, w->extaudiomask);
        fclose(f);
    }
    if (h->callback) {
        uint16_t *wide = utf8_to_utf16(data);
        if (wide) {
            h->callback(wide, writer);
            free(wide);
        }
    }
}

static void free_segment(segment *s)
{
    free(s->index_path);
    free(s->data_path);
    free(s);
}

int storageDestroy(handle *h)
{
    if (!h)
        return E_INVALIDARG;
    pthread_mutex_lock(&h->lock);
    close_segment(h, 0);
    close_segment(h, 1);
    for (int i = 0; i < h->nsegs; i++)
        free_segment(h->segs[i]);
    free(h->segs);
    free(h->frames);
    free(h->framebuf);
    free(h->daysbuf);
    free(h->daybuf);
    pthread_mutex_unlock(&h->lock);
    pthread_mutex_destroy(&h->lock);
    free(h);
    return 0;
}

int changeSettings(handle *h, const settings *s)
{
    pthread_mutex_lock(&h->lock);
    if (s->NewFileDelay)
        h->settings.NewFileDelay = s->NewFileDelay;
    if (s->Version)
        h->settings.Version = s->Version;
    pthread_mutex_unlock(&h->lock);
    return 0;
}

int setFileCreatedCallback(handle *h, file_created_cb callback)
{
    pthread_mutex_lock(&h->lock);
    h->callback = callback;
    pthread_mutex_unlock(&h->lock);
    return 0;
}

/* ---------- writer ---------- */

int storageWrite(handle *h, int writer, const uint8_t *ph, const uint8_t *pih, int source, int time_, int ms,
                 const uint8_t *data, int datasize)
{
    int phlen, pihlen;
    if (!h || !ph || !pih || datasize < 0)
        return E_INVALIDARG;
    if (!managed_header_sizes(&phlen, &pihlen) || phlen < 16 || pihlen < 12)
        return E_FAIL;
    int32_t type;
    memcpy(&type, ph + 8, 4);
    if (!is_video(type) && !is_sound(type) && type != PT_HW && type != PT_LOG)
        return 1;

    uint8_t *imageheader = malloc((size_t)pihlen);
    if (!imageheader)
        return E_OUTOFMEMORY;
    memcpy(imageheader, pih, (size_t)pihlen);
    uint32_t t;
    if (source == -1) { /* from the image header: source at 4, speed (ms / 40) at 6, time at 8 */
        source = imageheader[4];
        memcpy(&t, imageheader + 8, 4);
        ms = imageheader[6] * 40;
    } else {
        t = (uint32_t)time_;
        imageheader[4] = (uint8_t)source;
        imageheader[6] = (uint8_t)(ms / 40);
        memcpy(imageheader + 8, &t, 4);
    }

    pthread_mutex_lock(&h->lock);
    int result = 0;
    wsegment *w = &h->writers[writer & 1];
    uint32_t length = h->settings.NewFileDelay ? h->settings.NewFileDelay : DEFAULT_SEGMENT_SECONDS;
    if (w->open && (w->day != day_index(t) || t < w->start || t - w->start >= length))
        close_segment(h, writer & 1);
    if (!w->open) {
        time_t tt = (time_t)t;
        struct tm tm;
        gmtime_r(&tt, &tm);
        char dir[PATH_MAX + 16];
        snprintf(dir, sizeof dir, "%s/%04d/%02d/%02d", h->path, (tm.tm_year + 1900) % 10000, (tm.tm_mon + 1) % 100,
                 tm.tm_mday % 100);
        snprintf(w->dir, sizeof w->dir, "%.*s", (int)sizeof w->dir - 1, dir);
        snprintf(w->tmp, sizeof w->tmp, "%.*s/.writing%lx.%d", (int)sizeof w->tmp - 32, dir,
                 (unsigned long)(uintptr_t)h, writer & 1);
        if (mkdirs(w->dir) != 0 || !(w->f = fopen(w->tmp, "wb")) || fwrite(FILE_MAGIC, 8, 1, w->f) != 1) {
            result = E_FAIL;
            goto out;
        }
        w->open = 1;
        w->day = day_index(t);
        w->start = w->last = t;
        w->recordmask = w->extaudiomask = w->frames = 0;
        w->audiomask = 0;
    }
    record r = { t, (uint16_t)ms, (uint8_t)source, 0, type, (uint32_t)phlen, (uint32_t)pihlen, (uint32_t)datasize };
    if (fwrite(&r, sizeof r, 1, w->f) != 1 || fwrite(ph, (size_t)phlen, 1, w->f) != 1 ||
        fwrite(imageheader, (size_t)pihlen, 1, w->f) != 1 ||
        (datasize > 0 && fwrite(data, (size_t)datasize, 1, w->f) != 1)) {
        result = E_FAIL;
        goto out;
    }
    if (t > w->last)
        w->last = t;
    w->frames++;
    if (is_video(type) && source < 32)
        w->recordmask |= 1u << source;
    else if (type == PT_GSM)
        w->audiomask |= (uint8_t)(1u << (source % 2));
    else if (is_sound(type) && source < 32)
        w->extaudiomask |= 1u << source;
out:
    pthread_mutex_unlock(&h->lock);
    free(imageheader);
    return result;
}

/* ---------- reader: segments ---------- */

static int frame_cmp(const void *a, const void *b)
{
    const frame *x = a, *y = b;
    if (x->tms != y->tms)
        return x->tms < y->tms ? -1 : 1;
    return x->seq < y->seq ? -1 : x->seq > y->seq;
}

int storageAddSegmentToList(handle *h, const uint16_t *full_name, const char *filename, int version)
{
    (void)filename;
    (void)version;
    char index[PATH_MAX];
    utf16_to_utf8(full_name, index, sizeof index);
    size_t n = strlen(index);
    if (n < 2 || index[n - 1] != '_')
        return E_INVALIDARG;
    pthread_mutex_lock(&h->lock);
    int result = 0;
    FILE *f = NULL;
    for (int i = 0; i < h->nsegs; i++)
        if (strcmp(h->segs[i]->index_path, index) == 0)
            goto out;
    char data[PATH_MAX];
    snprintf(data, sizeof data, "%.*s", (int)(n - 1), index);
    char magic[8];
    f = fopen(data, "rb");
    if (!f || fread(magic, 8, 1, f) != 1 || memcmp(magic, FILE_MAGIC, 8) != 0) {
        result = E_INVALIDARG;
        goto out;
    }
    segment *s = calloc(1, sizeof *s), **segs = realloc(h->segs, sizeof *segs * (size_t)(h->nsegs + 1));
    if (!s || !segs) {
        free(s);
        result = E_OUTOFMEMORY;
        goto out;
    }
    h->segs = segs;
    s->index_path = strdup(index);
    s->data_path = strdup(data);
    h->segs[h->nsegs++] = s;
    record r;
    while (fread(&r, sizeof r, 1, f) == 1) {
        long offset = ftell(f);
        long length = (long)r.phlen + r.pihlen + r.datalen;
        if (fseek(f, length, SEEK_CUR) != 0 || ftell(f) != offset + length)
            break;
        fseek(f, 0, SEEK_END);
        if (ftell(f) < offset + length)
            break;
        fseek(f, offset + length, SEEK_SET);
        frame *frames = realloc(h->frames, sizeof *frames * (size_t)(h->nframes + 1));
        if (!frames) {
            result = E_OUTOFMEMORY;
            break;
        }
        h->frames = frames;
        h->frames[h->nframes++] = (frame){ s, offset, (uint64_t)r.time * 1000 + r.ms, h->nextseq++, r.source, r.type,
                                           r.phlen, r.pihlen, r.datalen };
    }
    qsort(h->frames, (size_t)h->nframes, sizeof *h->frames, frame_cmp);
out:
    if (f)
        fclose(f);
    pthread_mutex_unlock(&h->lock);
    return result;
}

int storageRemoveSegmentFromList(handle *h, const uint16_t *full_name)
{
    char index[PATH_MAX];
    utf16_to_utf8(full_name, index, sizeof index);
    pthread_mutex_lock(&h->lock);
    for (int i = 0; i < h->nsegs; i++) {
        segment *s = h->segs[i];
        if (strcmp(s->index_path, index) != 0)
            continue;
        int k = 0;
        for (int j = 0; j < h->nframes; j++)
            if (h->frames[j].seg != s)
                h->frames[k++] = h->frames[j];
        h->nframes = k;
        free_segment(s);
        h->segs[i] = h->segs[--h->nsegs];
        break;
    }
    pthread_mutex_unlock(&h->lock);
    return 0;
}

/* ---------- reader: player ---------- */

void storagePlayerSetFilter(handle *h, const filter32 *filter)
{
    pthread_mutex_lock(&h->lock);
    h->filter = *filter;
    pthread_mutex_unlock(&h->lock);
}

/* The per-camera record/motion/alarm masks: the frames of this format carry no motion or alarm marks, so the
 * cameras chosen by SetFilter's mask are played as they are. */
void storagePlayerSetFilter2(handle *h, uint8_t **filter)
{
    (void)h;
    (void)filter;
}

void storagePlayerSetDirection(handle *h, int8_t direction)
{
    pthread_mutex_lock(&h->lock);
    h->direction = direction;
    pthread_mutex_unlock(&h->lock);
}

uint32_t storagePlayerRewind(handle *h, int32_t timepos)
{
    pthread_mutex_lock(&h->lock);
    h->rewind_pending = 1;
    h->rewind_time = timepos;
    pthread_mutex_unlock(&h->lock);
    return 0;
}

static int selected(const handle *h, const frame *f)
{
    const filter32 *fl = &h->filter;
    if (is_video(f->type))
        return f->source < 32 && (fl->cammask >> f->source & 1);
    if (f->type == PT_GSM)
        return fl->audiomask >> (f->source % 2) & 1;
    if (is_sound(f->type))
        return f->source < 32 && (fl->ext_audio_mask >> f->source & 1);
    if (f->type == PT_HW)
        return (fl->audiomask & 0x04) != 0;
    if (f->type == PT_LOG)
        return (fl->audiomask & 0x08) != 0;
    return 0;
}

/* the frame after (forward) or before the cursor that the filter lets through: the next one of the cursor's own moment,
 * else the first of a moment at least skip ms on; -1 at the end */
static int next_frame(handle *h, int forward, uint64_t skip)
{
    frame key = { 0 };
    key.tms = h->ctms;
    key.seq = h->cseq;
    int lo = 0, hi = h->nframes; /* the first frame not before the key */
    while (lo < hi) {
        int mid = (lo + hi) / 2;
        if (frame_cmp(&h->frames[mid], &key) < 0)
            lo = mid + 1;
        else
            hi = mid;
    }
    int at_key = lo < h->nframes && frame_cmp(&h->frames[lo], &key) == 0;
    int from = forward ? (at_key && !h->inclusive ? lo + 1 : lo) : (at_key && h->inclusive ? lo : lo - 1);
    if (forward) {
        for (int i = from; i < h->nframes; i++)
            if ((h->frames[i].tms == h->ctms || h->frames[i].tms >= h->ctms + skip) && selected(h, &h->frames[i]))
                return i;
    } else {
        for (int i = from; i >= 0; i--)
            if ((h->frames[i].tms == h->ctms || h->frames[i].tms + skip <= h->ctms) && selected(h, &h->frames[i]))
                return i;
    }
    return -1;
}

/* Direction 3 (-3 back) plays the frames in time order, or with the filter's skipsec set a moment that many seconds
 * on each time; 2 (-2) steps skipsec seconds (1 when none), 1 (-1) one frame: a step gives the frames of one moment, the
 * last with *stop set (the reader stops after it). After a rewind play starts at the time set, a step from it. */
int storagePlayerGetNewFrame(handle *h, uint8_t *header, uint8_t **buffer, uint8_t *stop, int32_t *timepos)
{
    int phlen = 0, pihlen = 0;
    if (header && !managed_header_sizes(&phlen, &pihlen))
        return E_FAIL;
    pthread_mutex_lock(&h->lock);
    int forward = h->direction >= 0, step = h->direction > -3 && h->direction < 3, result;
    if (h->rewind_pending) {
        h->rewind_pending = h->moment = 0;
        h->inclusive = !step;
        h->ctms = (uint64_t)(uint32_t)h->rewind_time * 1000 + (forward || step ? 0 : 999);
        h->cseq = forward ? 0 : UINT32_MAX;
    }
    if (step && !h->moment) /* a step starts past the cursor's moment */
        h->cseq = forward ? UINT32_MAX : 0;
    /* the seconds to the next moment: the filter's skipsec in play and in a seconds' step (there 1 at least), none a frame */
    int32_t seconds = h->filter.skipsec > 0 ? h->filter.skipsec : 0;
    if (h->direction == 2 || h->direction == -2)
        seconds = seconds ? seconds : 1;
    else if (step)
        seconds = 0;
    uint64_t skip = h->inclusive ? 0 : (uint64_t)seconds * 1000;
    int i = next_frame(h, forward, skip);
    if (i < 0) { /* nothing more this way: the player stops */
        *timepos = 0;
        result = 0;
        goto out;
    }
    frame *f = &h->frames[i];
    size_t total = (size_t)f->phlen + f->pihlen + f->datalen;
    if (total > h->framecap) {
        uint8_t *b = realloc(h->framebuf, total);
        if (!b) {
            result = E_OUTOFMEMORY;
            goto out;
        }
        h->framebuf = b;
        h->framecap = total;
    }
    FILE *file = fopen(f->seg->data_path, "rb");
    int ok = file && fseek(file, f->offset, SEEK_SET) == 0 && fread(h->framebuf, total, 1, file) == 1;
    if (file)
        fclose(file);
    if (!ok) {
        result = E_FAIL;
        goto out;
    }
    h->ctms = f->tms;
    h->cseq = f->seq;
    h->inclusive = 0;
    *timepos = (int32_t)(f->tms / 1000);
    if (step) { /* the moment's last frame ends the step */
        int next = next_frame(h, forward, 0);
        h->moment = next >= 0 && h->frames[next].tms == f->tms;
        *stop = !h->moment;
    }
    if (header) { /* packet header and image header into the caller's buffer, the data stays here */
        memset(header, 0, (size_t)(phlen + pihlen));
        memcpy(header, h->framebuf, f->phlen < (uint32_t)phlen ? f->phlen : (size_t)phlen);
        memcpy(header + phlen, h->framebuf + f->phlen, f->pihlen < (uint32_t)pihlen ? f->pihlen : (size_t)pihlen);
        *buffer = h->framebuf + f->phlen + f->pihlen;
        result = (int)f->datalen;
    } else { /* the whole packet as it came */
        *buffer = h->framebuf;
        result = (int)total;
    }
out:
    pthread_mutex_unlock(&h->lock);
    return result;
}

/* ---------- reader: day lists (the records StorageReader.GetDaysList / GetSpecificDayList read) ---------- */

static void put32(uint8_t *p, uint32_t v)
{
    memcpy(p, &v, 4);
}

static uint32_t get32(const uint8_t *p)
{
    uint32_t v;
    memcpy(&v, p, 4);
    return v;
}

static void add_masks(const frame *f, uint32_t *record, uint8_t *audio, uint32_t *extaudio)
{
    if (is_video(f->type) && f->source < 32)
        *record |= 1u << f->source;
    else if (f->type == PT_GSM)
        *audio |= (uint8_t)(1u << (f->source % 2));
    else if (is_sound(f->type) && f->source < 32)
        *extaudio |= 1u << f->source;
}

/* 21 bytes a day: day index, alarm mask, motion mask, record mask, audio mask (byte), extended audio mask */
int storageGetDaysList(handle *h, uint8_t **bufptr, int *size)
{
    enum { SIZE = 21 };
    pthread_mutex_lock(&h->lock);
    free(h->daysbuf);
    h->daysbuf = malloc((size_t)h->nframes * SIZE + 1);
    if (!h->daysbuf) {
        pthread_mutex_unlock(&h->lock);
        return E_OUTOFMEMORY;
    }
    int count = 0;
    for (int i = 0; i < h->nframes; i++) {
        const frame *f = &h->frames[i];
        int day = day_index((uint32_t)(f->tms / 1000)), k;
        for (k = 0; k < count && (int)get32(h->daysbuf + k * SIZE) != day; k++)
            ;
        uint8_t *r = h->daysbuf + k * SIZE;
        if (k == count) {
            memset(r, 0, SIZE);
            put32(r, (uint32_t)day);
            count++;
        }
        uint32_t record = get32(r + 12), extaudio = get32(r + 17);
        add_masks(f, &record, r + 16, &extaudio);
        put32(r + 12, record);
        put32(r + 17, extaudio);
    }
    *bufptr = h->daysbuf;
    *size = count * SIZE;
    pthread_mutex_unlock(&h->lock);
    return 0;
}

/* 25 bytes a segment of the day: start, duration (seconds), alarm mask, motion mask, record mask, extended audio
 * mask, audio mask (byte) */
int storageGetDayList(handle *h, uint8_t **bufptr, int day, int *size)
{
    enum { SIZE = 25 };
    pthread_mutex_lock(&h->lock);
    free(h->daybuf);
    h->daybuf = malloc((size_t)h->nsegs * SIZE + 1);
    if (!h->daybuf) {
        pthread_mutex_unlock(&h->lock);
        return E_OUTOFMEMORY;
    }
    int count = 0;
    for (int s = 0; s < h->nsegs; s++) {
        uint32_t first = UINT32_MAX, last = 0, record = 0, extaudio = 0;
        uint8_t audio = 0;
        for (int i = 0; i < h->nframes; i++) {
            const frame *f = &h->frames[i];
            uint32_t t = (uint32_t)(f->tms / 1000);
            if (f->seg != h->segs[s] || day_index(t) != day)
                continue;
            if (t < first)
                first = t;
            if (t > last)
                last = t;
            add_masks(f, &record, &audio, &extaudio);
        }
        if (first == UINT32_MAX)
            continue;
        int k = count++; /* kept in order of start */
        while (k > 0 && get32(h->daybuf + (k - 1) * SIZE) > first) {
            memcpy(h->daybuf + k * SIZE, h->daybuf + (k - 1) * SIZE, SIZE);
            k--;
        }
        uint8_t *r = h->daybuf + k * SIZE;
        memset(r, 0, SIZE);
        put32(r, first);
        put32(r + 4, last - first + 1);
        put32(r + 16, record);
        put32(r + 20, extaudio);
        r[24] = audio;
    }
    *bufptr = h->daybuf;
    *size = count * SIZE;
    pthread_mutex_unlock(&h->lock);
    return 0;
}
