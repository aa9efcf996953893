/* Stands in for HikPlayM4.dll, the playback library of the HikVision stream (Decoders.ProPlay4Lib, used by the
 * MPEG4* decoders): the exports they call, on the shared stream player (../playm4), which decodes the video with
 * ffmpeg and hands pictures on as YV12, and the audio port's G.711 sound as 16 kHz PCM. The stream header given to
 * OpenStream is not needed to decode. */
#include "../playm4/playm4.h"

int Hik_PlayM4_OpenStream(unsigned port, unsigned char *header, int header_size, int buffer_size)
{
    (void)header, (void)header_size;
    return pm_open(port, buffer_size);
}
int Hik_PlayM4_CloseStream(unsigned port) { return pm_close(port); }
int Hik_PlayM4_InputData(unsigned port, unsigned char *data, int size) { return pm_input(port, data, size); }
int Hik_PlayM4_SetDecCallBack(unsigned port, pm_decode_cb cb) { return pm_set_decode_callback(port, cb); }
int Hik_PlayM4_Play(unsigned port, void *window) { (void)window; return pm_play(port, 1); }
int Hik_PlayM4_GetLastError(unsigned port) { return pm_last_error(port); }
int Hik_PlayM4_GetSourceBufferRemain(unsigned port) { return pm_source_remain(port); }
int Hik_PlayM4_ResetBuffer(unsigned port, int type) { return pm_reset_buffer(port, type); }
