/* Stands in for jpeglib.dll, the native JPEG decoder and plane copier of the video decoders (Codecs.TJpeg,
 * commonUtils.MemCopy). JPEG decoding hands on to libjpeg-turbo. Frames are written as YV12 (Y, Cr, Cb planes,
 * chroma halved both ways) or as grey; the converters write 32-bit B, G, R, A pixels. */
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <setjmp.h>
#include <jpeglib.h>

enum { JS_UNKNOWN, JS_GRAYSCALE, JS_RGB, JS_YUVH2V2, JS_YUVH2V1, JS_IYUV };
#define MOTION_GRAPH_WIDTH 24
#define MOTION_GRAPH_WIDTH_PRO 22
#define MOTION_GRAPH_HEIGHT 18

#pragma pack(push, 1)
typedef struct {
    int cinfo; /* a small handle: the managed side keeps it in an int, which Mono passes as 4 bytes */
    unsigned char *input_buf;
    int datasize;
    unsigned char *output_buf;
    int image_width, image_height;
    int jpeg_color_space, out_color_space;
    double output_gamma;
    signed char brightness, contrast;
    int output_width, output_height;
    unsigned char smooth;
    int *gistogram;
    unsigned char *motionGraph;
} decompress_struct;
#pragma pack(pop)

typedef struct {
    struct jpeg_decompress_struct d;
    struct jpeg_error_mgr err;
    jmp_buf fail;
    int hasMotion;
    unsigned char motion[MOTION_GRAPH_WIDTH * MOTION_GRAPH_HEIGHT];
} context;

#define MAX_CONTEXTS 4096
static context *contexts[MAX_CONTEXTS];

static context *get(decompress_struct *info)
{
    return info->cinfo > 0 && info->cinfo <= MAX_CONTEXTS ? contexts[info->cinfo - 1] : NULL;
}

static void on_error(j_common_ptr d)
{
    longjmp(((context *)d)->fail, 1);
}

static void no_message(j_common_ptr d) { (void)d; }

int j_create(decompress_struct *info)
{
    for (int i = 0; i < MAX_CONTEXTS; i++)
        if (__sync_bool_compare_and_swap(&contexts[i], NULL, (context *)1)) {
            context *c = calloc(1, sizeof *c);
            c->d.err = jpeg_std_error(&c->err);
            c->err.error_exit = on_error;
            c->err.output_message = no_message;
            jpeg_create_decompress(&c->d);
            contexts[i] = c;
            info->cinfo = i + 1;
            return 0;
        }
    return -1;
}

int j_free(decompress_struct *info)
{
    context *c = get(info);
    if (!c)
        return -1;
    jpeg_destroy_decompress(&c->d);
    contexts[info->cinfo - 1] = NULL;
    info->cinfo = 0;
    free(c);
    return 0;
}

int j_header(decompress_struct *info)
{
    context *c = get(info);
    if (!c || !info->input_buf || info->datasize <= 0)
        return -1;
    jpeg_abort_decompress(&c->d); /* a header read before and never decoded */
    if (setjmp(c->fail)) {
        jpeg_abort_decompress(&c->d);
        return -1;
    }
    jpeg_mem_src(&c->d, info->input_buf, (unsigned long)info->datasize);
    if (jpeg_read_header(&c->d, TRUE) != JPEG_HEADER_OK)
        return -1;
    info->image_width = c->d.image_width;
    info->image_height = c->d.image_height;
    info->jpeg_color_space = c->d.num_components == 1 ? JS_GRAYSCALE : JS_YUVH2V2;
    return 0;
}

int j_motionGraph(decompress_struct *info)
{
    context *c = get(info);
    if (!c || !info->motionGraph)
        return -1;
    memcpy(c->motion, info->motionGraph, sizeof c->motion);
    c->hasMotion = 1;
    return 0;
}

/* brightness and contrast as an offset and a percent gain, then gamma on the 0..1 scale (0 means not set) */
static void make_lut(decompress_struct *info, unsigned char *lut)
{
    double k = (info->contrast + 100.0) / 100.0;
    double gamma = info->output_gamma == 0 ? 1 : info->output_gamma;
    for (int i = 0; i < 256; i++) {
        int j = (int)(i * k + info->brightness);
        j = j < 0 ? 0 : j > 255 ? 255 : j;
        lut[i] = gamma == 1 ? j : (unsigned char)(255 * pow(j / 255.0, gamma));
    }
}

/* marks the motion grid on the first chroma plane, a cell painted dark for 1 and light above 1 */
static void paint_motion(context *c, unsigned char *out, int width, int height)
{
    unsigned char *plane = out + width * height;
    int cellW = width / MOTION_GRAPH_WIDTH_PRO / 2 / 4 * 4, cellH = height / MOTION_GRAPH_HEIGHT / 2;
    for (int y = 0; y < MOTION_GRAPH_HEIGHT; y++)
        for (int x = 0; x < MOTION_GRAPH_WIDTH_PRO; x++) {
            unsigned char mg = c->motion[y * MOTION_GRAPH_WIDTH + x];
            if (!mg)
                continue;
            for (int i = 0; i < cellH; i++)
                memset(plane + (y * cellH + i) * (width / 2) + x * (width / MOTION_GRAPH_WIDTH_PRO / 2), mg <= 1 ? 0 : 0xFF, cellW);
        }
}

/* decodes the image whose header j_header read; plain = no picture settings, histogram or motion grid */
static int output(decompress_struct *info, int plain)
{
    context *c = get(info);
    if (!c || !info->output_buf)
        return -1;
    int width = c->d.image_width, height = c->d.image_height;
    unsigned char lut[256];
    unsigned char *row = malloc((size_t)width * 3);
    if (setjmp(c->fail)) {
        free(row);
        jpeg_abort_decompress(&c->d);
        return -1;
    }
    int grey = c->d.num_components == 1;
    c->d.out_color_space = grey ? JCS_GRAYSCALE : JCS_YCbCr;
    c->d.dct_method = JDCT_ISLOW;
    jpeg_start_decompress(&c->d);
    make_lut(info, lut);
    unsigned char *Y = info->output_buf, *Cr = Y + width * height, *Cb = Cr + (width / 2) * (height / 2);
    while (c->d.output_scanline < c->d.output_height) {
        int y = c->d.output_scanline;
        jpeg_read_scanlines(&c->d, &row, 1);
        for (int x = 0; x < width; x++)
            Y[y * width + x] = plain ? row[x * (grey ? 1 : 3)] : lut[row[x * (grey ? 1 : 3)]];
        if (!grey && y % 2 == 0 && y / 2 < height / 2)
            for (int x = 0; x < width / 2; x++) {
                Cb[y / 2 * (width / 2) + x] = row[x * 6 + 1];
                Cr[y / 2 * (width / 2) + x] = row[x * 6 + 2];
            }
    }
    jpeg_finish_decompress(&c->d);
    free(row);
    info->output_width = width;
    info->output_height = height;
    if (plain)
        return 0;
    if (info->gistogram) {
        memset(info->gistogram, 0, 256 * sizeof(int));
        for (int i = 0; i < width * height; i++)
            info->gistogram[Y[i]]++;
    }
    if (c->hasMotion && !grey)
        paint_motion(c, info->output_buf, width, height);
    return 0;
}

int j_output(decompress_struct *info) { return output(info, 0); }

/* for J.dll's stand-in, built together with this file */
int j_output_plain(decompress_struct *info) { return output(info, 1); }

/* copies rows; scalefactor 2 writes each row twice (line doubling) */
int j_copy(unsigned char *out, const unsigned char *in, int bytes_in_row, int rows, int pitch_out, int pitch_in, int scalefactor)
{
    if (scalefactor < 1)
        scalefactor = 1;
    for (int y = 0; y < rows; y++)
        for (int s = 0; s < scalefactor; s++)
            memcpy(out + (y * scalefactor + s) * pitch_out, in + y * pitch_in, bytes_in_row);
    return 0;
}

int j_fill(unsigned char *destBase, int destOffset, int count, unsigned char value)
{
    memset(destBase + destOffset, value, count);
    return 0;
}

static unsigned char clip(int v) { return v < 0 ? 0 : v > 255 ? 255 : v; }

static void put_pixel(unsigned char *out, int Y, int U, int V)
{
    int C = Y - 16, D = U - 128, E = V - 128;
    out[0] = clip((298 * C + 516 * D + 128) >> 8);
    out[1] = clip((298 * C - 100 * D - 208 * E + 128) >> 8);
    out[2] = clip((298 * C + 409 * E + 128) >> 8);
    out[3] = 0;
}

/* planar YUV to 32-bit pixels; the chroma planes follow Y (Cr first), their rows chromaPitch apart,
 * chromaRows = 1 for halved height, 0 for full height; invert = chroma stored as 255 - value */
static void yuv_to_rgb(const unsigned char *Y, const unsigned char *Cr, const unsigned char *Cb, int chromaPitch, int halfRows,
                       int width, int height, int inpitch, unsigned char *out, int outpitch, int scalefactor, int invert)
{
    if (scalefactor < 1)
        scalefactor = 1;
    for (int y = 0; y < height; y++) {
        int cy = halfRows ? y / 2 : y;
        for (int s = 0; s < scalefactor; s++) {
            unsigned char *o = out + (y * scalefactor + s) * outpitch;
            for (int x = 0; x < width; x++) {
                int u = Cb[cy * chromaPitch + x / 2], v = Cr[cy * chromaPitch + x / 2];
                if (invert) {
                    u = 255 - u;
                    v = 255 - v;
                }
                put_pixel(o + x * 4, Y[y * inpitch + x], u, v);
            }
        }
    }
}

int j_yuv_output(const unsigned char *in, unsigned char *out, int use_width, int use_height, int real_height, int inpitch, int outpitch,
                 int scalefactor)
{
    const unsigned char *Cr = in + real_height * inpitch, *Cb = Cr + real_height * inpitch / 4;
    yuv_to_rgb(in, Cr, Cb, inpitch / 2, 1, use_width, use_height, inpitch, out, outpitch, scalefactor, 0);
    return 0;
}

int j_yuv_output_invC(const unsigned char *in, unsigned char *out, int width, int height, int inpitch, int outpitch, int scalefactor)
{
    const unsigned char *Cr = in + height * inpitch, *Cb = Cr + height * inpitch / 4;
    yuv_to_rgb(in, Cr, Cb, inpitch / 2, 1, width, height, inpitch, out, outpitch, scalefactor, 1);
    return 0;
}

int j_yuv_output_h2v1(const unsigned char *in, unsigned char *out, int width, int height, int inpitch, int outpitch)
{
    const unsigned char *Cr = in + height * inpitch, *Cb = Cr + height * inpitch / 2;
    yuv_to_rgb(in, Cr, Cb, inpitch / 2, 0, width, height, inpitch, out, outpitch, 1, 0);
    return 0;
}

int j_gray_output(const unsigned char *in, unsigned char *out, int width, int height, int inpitch, int outpitch)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            put_pixel(out + y * outpitch + x * 4, in[y * inpitch + x], 128, 128);
    return 0;
}

/* turns inverted chroma (255 - value) of a 4:2:0 frame back in place */
int j_yuv_invert(unsigned char *in, int width, int height, int inpitch)
{
    unsigned char *chroma = in + height * inpitch;
    for (int y = 0; y < height; y++) /* both quarter planes: height/2 rows each of inpitch/2 */
        for (int x = 0; x < width / 2; x++)
            chroma[y * (inpitch / 2) + x] = 255 - chroma[y * (inpitch / 2) + x];
    return 0;
}

/* I420 (Y, Cb, Cr; chroma rows pitch_in/2 apart) into YV12 (Y, Cr, Cb; chroma rows pitch_out/2 apart) */
void j_copy_h2v2_and_swap_CrCb(unsigned char *out, const unsigned char *in, int width, int height, int pitch_out, int pitch_in)
{
    const unsigned char *inCb = in + height * pitch_in, *inCr = inCb + (height / 2) * (pitch_in / 2);
    unsigned char *outCr = out + height * pitch_out, *outCb = outCr + (height / 2) * (pitch_out / 2);
    j_copy(out, in, width, height, pitch_out, pitch_in, 1);
    j_copy(outCr, inCr, width / 2, height / 2, pitch_out / 2, pitch_in / 2, 1);
    j_copy(outCb, inCb, width / 2, height / 2, pitch_out / 2, pitch_in / 2, 1);
}
