/* The H.264 encoder of the video server stand-in's PRO mode (stubs/VideoServer, PRO.cs): the server's PRO capture
 * boards compress their cameras' pictures to H.264; here libavcodec's libx264 does it (Debian's ffmpeg libraries).
 * A picture comes in as 24-bit BGR rows (a System.Drawing bitmap), goes to 4:2:0 (BT.601) and comes out as one
 * access unit in Annex B form (one slice), with SPS and PPS before each key frame (IDR), which the caller asks for. */
#include <stdlib.h>
#include <string.h>
#include <libavcodec/avcodec.h>
#include <libavutil/opt.h>

typedef struct {
    AVCodecContext *codec;
    AVFrame *frame;
    AVPacket *packet;
} h264enc;

void h264enc_close(h264enc *e)
{
    if (!e)
        return;
    avcodec_free_context(&e->codec);
    av_frame_free(&e->frame);
    av_packet_free(&e->packet);
    free(e);
}

/* NULL when libx264 is not there or does not open */
h264enc *h264enc_open(int width, int height, int fps)
{
    const AVCodec *x264 = avcodec_find_encoder_by_name("libx264");
    h264enc *e = calloc(1, sizeof *e);
    if (!x264 || !e || !(e->codec = avcodec_alloc_context3(x264)) || !(e->frame = av_frame_alloc()) || !(e->packet = av_packet_alloc())) {
        h264enc_close(e);
        return NULL;
    }
    AVCodecContext *c = e->codec;
    c->width = width;
    c->height = height;
    c->pix_fmt = AV_PIX_FMT_YUV420P;
    c->time_base = (AVRational){ 1, fps };
    c->framerate = (AVRational){ fps, 1 };
    c->max_b_frames = 0;
    c->gop_size = 250; /* the caller places the key frames */
    c->thread_count = 1; /* a picture in one slice */
    av_opt_set(c->priv_data, "preset", "ultrafast", 0);
    av_opt_set(c->priv_data, "tune", "zerolatency", 0);
    av_opt_set(c->priv_data, "forced-idr", "1", 0);
    av_opt_set(c->priv_data, "x264-params", "scenecut=0", 0);
    e->frame->format = c->pix_fmt;
    e->frame->width = width;
    e->frame->height = height;
    if (avcodec_open2(c, x264, NULL) < 0 || av_frame_get_buffer(e->frame, 0) < 0) {
        h264enc_close(e);
        return NULL;
    }
    return e;
}

/* Encodes one picture (key: an IDR); its access unit goes to out. Its size, or -1. */
int h264enc_encode(h264enc *e, const unsigned char *bgr, int stride, int key, unsigned char *out, int capacity)
{
    AVFrame *f = e->frame;
    if (av_frame_make_writable(f) < 0)
        return -1;
    for (int y = 0; y < f->height; y++) {
        const unsigned char *p = bgr + y * stride;
        unsigned char *luma = f->data[0] + y * f->linesize[0];
        for (int x = 0; x < f->width; x++, p += 3)
            luma[x] = (unsigned char)((66 * p[2] + 129 * p[1] + 25 * p[0] + 128) / 256 + 16);
        if (y % 2)
            continue;
        unsigned char *cb = f->data[1] + y / 2 * f->linesize[1], *cr = f->data[2] + y / 2 * f->linesize[2];
        p = bgr + y * stride;
        for (int x = 0; x < f->width / 2; x++, p += 6) {
            cb[x] = (unsigned char)((-38 * p[2] - 74 * p[1] + 112 * p[0] + 128) / 256 + 128);
            cr[x] = (unsigned char)((112 * p[2] - 94 * p[1] - 18 * p[0] + 128) / 256 + 128);
        }
    }
    f->pict_type = key ? AV_PICTURE_TYPE_I : AV_PICTURE_TYPE_NONE;
    f->pts++;
    if (avcodec_send_frame(e->codec, f) < 0 || avcodec_receive_packet(e->codec, e->packet) < 0)
        return -1;
    int size = e->packet->size <= capacity ? e->packet->size : -1;
    if (size > 0)
        memcpy(out, e->packet->data, size);
    av_packet_unref(e->packet);
    return size;
}
