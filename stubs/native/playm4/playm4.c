/* The stream player shared by the stand-ins of HikPlayM4.dll and dhplay.dll (the camera makers' playback
 * libraries behind VideoClient's MPEG4* and Dahua* decoders). A port takes stream bytes into a source buffer of the size
 * it was opened with; its own thread cuts the video elementary stream (H.264, H.265 or MPEG-4, told by the first
 * start code) into frames with ffmpeg's parser, decodes them with libavcodec and hands each picture to the decode
 * callback as one 4:2:0 block (YV12 or I420), then calls the source-buffer callback once the buffer has drained to
 * its threshold. A stream with no start code is sound, G.711 u-law at 8 kHz (HikPlayM4's audio port): it is handed on
 * as 16-bit PCM at 16 kHz (T_AUDIO16), 40 ms a callback, played as it is handed on while no more waits. A callback's
 * stamp is the stream's time since the port opened or was reset, by which a player's list paces: the pictures' by the
 * stream's frame rate, the sound's by its length, moved on over a pause in the sound (as at a rewind, where the client
 * takes the stream's time anew). An audio-only port (dhplay's) takes its bytes and gives no callback. */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <libavcodec/avcodec.h>
#include "playm4.h"

#define MAX_PORTS 512
enum { ERR_PARA = 1, ERR_ORDER = 2, ERR_DEC_VIDEO = 4, ERR_ALLOC = 6, ERR_BUF_OVER = 11 };

typedef struct {
    pthread_mutex_t lock;
    pthread_cond_t wake;
    pthread_t thread;
    int open, running, stop, audio, ulaw;
    long stamp; /* the stream's time (ms) handed on since the port opened or was reset: the next stamp */
    long heard; /* when sound was handed on last (ms since the port opened), 0: not since the port opened or was reset */
    unsigned char *buf;
    int size, capacity;
    pm_decode_cb decoded;
    pm_source_cb drained;
    unsigned threshold, user;
    int drained_told;
    int error;
    struct timespec started;
    AVCodecParserContext *parser;
    AVCodecContext *codec;
    AVFrame *frame;
    AVPacket *packet;
    unsigned char *picture;
    int picture_size;
} port_t;

static port_t ports[MAX_PORTS];
static pthread_once_t once = PTHREAD_ONCE_INIT;

static void init_ports(void)
{
    for (int i = 0; i < MAX_PORTS; i++) {
        pthread_mutex_init(&ports[i].lock, NULL);
        pthread_cond_init(&ports[i].wake, NULL);
    }
}

static port_t *get(unsigned n)
{
    pthread_once(&once, init_ports);
    return n < MAX_PORTS ? &ports[n] : NULL;
}

int pm_last_error(unsigned n)
{
    port_t *p = get(n);
    return p ? p->error : ERR_PARA;
}

static int fail(port_t *p, int error)
{
    if (p)
        p->error = error;
    return 0;
}

int pm_open(unsigned n, int buffer_size)
{
    port_t *p = get(n);
    if (!p || p->open)
        return fail(p, p ? ERR_ORDER : ERR_PARA);
    pthread_mutex_lock(&p->lock);
    p->capacity = buffer_size > 0 ? buffer_size : 1024 * 1024;
    p->buf = malloc(p->capacity);
    p->size = 0;
    p->open = p->buf != NULL;
    p->error = p->open ? 0 : ERR_ALLOC;
    p->decoded = NULL;
    p->drained = NULL;
    p->drained_told = 0;
    p->audio = p->ulaw = 0;
    p->stamp = p->heard = 0;
    clock_gettime(CLOCK_MONOTONIC, &p->started);
    pthread_mutex_unlock(&p->lock);
    return p->open;
}

int pm_set_decode_callback(unsigned n, pm_decode_cb cb)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    p->decoded = cb;
    return 1;
}

int pm_set_source_callback(unsigned n, unsigned threshold, pm_source_cb cb, unsigned user)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    p->threshold = threshold;
    p->drained = cb;
    p->user = user;
    return 1;
}

int pm_set_audio_only(unsigned n, int audio_only)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    p->audio = audio_only;
    return 1;
}

static void close_codec(port_t *p)
{
    if (p->parser)
        av_parser_close(p->parser);
    p->parser = NULL;
    avcodec_free_context(&p->codec);
    av_frame_free(&p->frame);
    av_packet_free(&p->packet);
}

/* the codec of the stream, told by the byte after its first start code (H.264 may open with an SEI or an access unit
 * delimiter, 06 or 09); with none the stream is sound */
static int open_codec(port_t *p, const unsigned char *data, int size)
{
    enum AVCodecID id = AV_CODEC_ID_NONE;
    for (int i = 0; i + 3 < size; i++)
        if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1) {
            id = AV_CODEC_ID_H264;
            unsigned char b = data[i + 3];
            if ((b <= 0x2F && b != 0x06 && b != 0x09) || (b >= 0xB0 && b <= 0xB6))
                id = AV_CODEC_ID_MPEG4;
            else if (b == 0x40 || b == 0x42 || b == 0x44 || b == 0x26)
                id = AV_CODEC_ID_HEVC;
            break;
        }
    if (id == AV_CODEC_ID_NONE)
        return p->ulaw = 1;
    const AVCodec *codec = avcodec_find_decoder(id);
    p->parser = av_parser_init(id);
    p->codec = avcodec_alloc_context3(codec);
    p->frame = av_frame_alloc();
    p->packet = av_packet_alloc();
    if (!p->parser || !p->codec || !p->frame || !p->packet || avcodec_open2(p->codec, codec, NULL) < 0) {
        close_codec(p);
        return 0;
    }
    return 1;
}

/* hands a decoded picture on as width*height*3/2 bytes: Y, then Cr and Cb (YV12) or Cb and Cr (I420) */
static void deliver(port_t *p, unsigned n, int yv12)
{
    AVFrame *f = p->frame;
    int w = f->width, h = f->height, need = w * h * 3 / 2;
    if (f->format != AV_PIX_FMT_YUV420P && f->format != AV_PIX_FMT_YUVJ420P) {
        p->error = ERR_DEC_VIDEO;
        return;
    }
    if (p->picture_size < need) {
        free(p->picture);
        p->picture = malloc(need);
        p->picture_size = p->picture ? need : 0;
        if (!p->picture)
            return;
    }
    unsigned char *out = p->picture;
    for (int y = 0; y < h; y++)
        memcpy(out + y * w, f->data[0] + y * f->linesize[0], w);
    unsigned char *first = out + w * h, *second = first + (w / 2) * (h / 2);
    for (int y = 0; y < h / 2; y++) {
        memcpy((yv12 ? second : first) + y * (w / 2), f->data[1] + y * f->linesize[1], w / 2);
        memcpy((yv12 ? first : second) + y * (w / 2), f->data[2] + y * f->linesize[2], w / 2);
    }
    AVRational rate = p->codec->framerate; /* the stream's (the SPS's timing), else 25 pictures a second */
    pm_frame_info info = { w, h, (int)p->stamp, yv12 ? PM_T_YV12 : PM_T_IYUV, 25 };
    p->stamp += rate.num > 0 ? 1000 * rate.den / rate.num : 40;
    pm_decode_cb cb = p->decoded;
    if (cb)
        cb(n, out, need, &info, 0, 0);
}

/* G.711 u-law into 16-bit PCM, each sample twice (16 kHz, the rate of the client's sound buffer), 640 samples a callback */
static void decode_sound(port_t *p, unsigned n, const unsigned char *data, int size)
{
    short pcm[640];
    for (int i = 0; i < size; i += 320) {
        if (i && !p->size)
            usleep(40000);
        int k = 0;
        for (int j = i; j < size && j < i + 320; j++, k += 2) {
            int u = ~data[j], t = (((u & 0x0F) << 3) + 0x84) << ((u & 0x70) >> 4);
            pcm[k] = pcm[k + 1] = u & 0x80 ? 0x84 - t : t - 0x84;
        }
        struct timespec now;
        clock_gettime(CLOCK_MONOTONIC, &now);
        long ms = (now.tv_sec - p->started.tv_sec) * 1000 + (now.tv_nsec - p->started.tv_nsec) / 1000000;
        if (p->heard && ms - p->heard > 1500)
            p->stamp += ms - p->heard;
        p->heard = ms;
        pm_frame_info info = { 0, 0, (int)p->stamp, PM_T_AUDIO16, 25 };
        p->stamp += k / 16;
        pm_decode_cb cb = p->decoded;
        if (cb)
            cb(n, (unsigned char *)pcm, k * 2, &info, 0, 0);
    }
}

static void decode(port_t *p, unsigned n, const unsigned char *data, int size, int yv12)
{
    if (!p->parser && !p->ulaw && !open_codec(p, data, size)) {
        p->error = ERR_DEC_VIDEO;
        return;
    }
    if (p->ulaw) {
        decode_sound(p, n, data, size);
        return;
    }
    /* the callers put whole frames in at a time, so the parser is told the end of each input (size 0) to hand
     * its last frame on at once */
    for (int end = 0; !end;) {
        uint8_t *frame;
        int frame_size;
        int used = av_parser_parse2(p->parser, p->codec, &frame, &frame_size, data, size, AV_NOPTS_VALUE, AV_NOPTS_VALUE, 0);
        end = size == 0;
        data += used;
        size -= used;
        if (!frame_size)
            continue;
        p->packet->data = frame;
        p->packet->size = frame_size;
        if (avcodec_send_packet(p->codec, p->packet) < 0)
            p->error = ERR_DEC_VIDEO;
        while (avcodec_receive_frame(p->codec, p->frame) == 0)
            deliver(p, n, yv12);
    }
}

typedef struct { unsigned n; int yv12; } thread_arg;

static void *run(void *arg)
{
    unsigned n = ((thread_arg *)arg)->n;
    int yv12 = ((thread_arg *)arg)->yv12;
    free(arg);
    port_t *p = &ports[n];
    unsigned char *chunk = NULL;
    int chunk_capacity = 0;
    pthread_mutex_lock(&p->lock);
    while (!p->stop) {
        if (p->size == 0) {
            pm_source_cb drained = p->drained;
            int tell = drained && !p->drained_told && p->size <= (int)p->threshold;
            if (tell)
                p->drained_told = 1;
            if (tell) {
                pthread_mutex_unlock(&p->lock);
                drained(n, 0, p->user, 0);
                pthread_mutex_lock(&p->lock);
                continue;
            }
            pthread_cond_wait(&p->wake, &p->lock);
            continue;
        }
        if (chunk_capacity < p->size) {
            free(chunk);
            chunk = malloc(chunk_capacity = p->capacity);
        }
        int size = p->size;
        memcpy(chunk, p->buf, size);
        p->size = 0;
        int audio = p->audio;
        pthread_mutex_unlock(&p->lock);
        if (!audio)
            decode(p, n, chunk, size, yv12);
        pthread_mutex_lock(&p->lock);
    }
    pthread_mutex_unlock(&p->lock);
    free(chunk);
    return NULL;
}

int pm_play(unsigned n, int yv12)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    if (p->running)
        return 1;
    thread_arg *arg = malloc(sizeof *arg);
    arg->n = n;
    arg->yv12 = yv12;
    p->stop = 0;
    if (pthread_create(&p->thread, NULL, run, arg)) {
        free(arg);
        return fail(p, ERR_ALLOC);
    }
    p->running = 1;
    return 1;
}

static int pm_stop(unsigned n)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    if (!p->running)
        return 1;
    pthread_mutex_lock(&p->lock);
    p->stop = 1;
    pthread_cond_signal(&p->wake);
    pthread_mutex_unlock(&p->lock);
    if (pthread_equal(pthread_self(), p->thread))
        pthread_detach(p->thread); /* stopped from its own callback */
    else
        pthread_join(p->thread, NULL);
    p->running = 0;
    return 1;
}

int pm_close(unsigned n)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    pm_stop(n);
    pthread_mutex_lock(&p->lock);
    close_codec(p);
    free(p->buf);
    p->buf = NULL;
    free(p->picture);
    p->picture = NULL;
    p->picture_size = 0;
    p->open = 0;
    pthread_mutex_unlock(&p->lock);
    return 1;
}

int pm_input(unsigned n, const unsigned char *data, int size)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    if (!data || size < 0)
        return fail(p, ERR_PARA);
    pthread_mutex_lock(&p->lock);
    int fits = p->size + size <= p->capacity;
    if (fits) {
        memcpy(p->buf + p->size, data, size);
        p->size += size;
        p->error = 0;
        pthread_cond_signal(&p->wake);
    } else
        p->error = ERR_BUF_OVER;
    pthread_mutex_unlock(&p->lock);
    return fits;
}

int pm_source_remain(unsigned n)
{
    port_t *p = get(n);
    return p && p->open ? p->size : 0;
}

int pm_reset_buffer(unsigned n, int type)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    if (type == PM_BUF_VIDEO_SRC || type == PM_BUF_AUDIO_SRC) {
        pthread_mutex_lock(&p->lock);
        p->size = 0;
        p->stamp = p->heard = 0;
        pthread_mutex_unlock(&p->lock);
    }
    return 1;
}

int pm_reset_source_flag(unsigned n)
{
    port_t *p = get(n);
    if (!p || !p->open)
        return fail(p, ERR_ORDER);
    pthread_mutex_lock(&p->lock);
    p->drained_told = 0;
    pthread_cond_signal(&p->wake);
    pthread_mutex_unlock(&p->lock);
    return 1;
}
