/* Stands in for dhplay.dll, the playback library of the Dahua stream (Decoders.DahuaLib, used by the Dahua*
 * decoders): the exports they call, on the shared stream player (../playm4), which decodes the video with ffmpeg and
 * hands pictures on as I420. An audio-only port (SetDecCBStream AUDIO) takes its bytes without decoding them;
 * PlaySound has no sound device to start. */
#include "../playm4/playm4.h"

enum { STREAM_AUDIO = 2 };

int PLAY_OpenStream(unsigned port, unsigned char *header, int header_size, int buffer_size)
{
    (void)header, (void)header_size;
    return pm_open(port, buffer_size);
}
int PLAY_CloseStream(unsigned port) { return pm_close(port); }
int PLAY_InputData(unsigned port, unsigned char *data, int size) { return pm_input(port, data, size); }
int PLAY_SetDecCallBack(unsigned port, pm_decode_cb cb) { return pm_set_decode_callback(port, cb); }
int PLAY_SetSourceBufCallBack(unsigned port, unsigned threshold, pm_source_cb cb, int user, int reserved)
{
    (void)reserved;
    return pm_set_source_callback(port, threshold, cb, (unsigned)user);
}
int PLAY_SetStreamOpenMode(unsigned port, unsigned mode) { (void)port, (void)mode; return 1; } /* live and file play alike */
int PLAY_Play(unsigned port, void *window) { (void)window; return pm_play(port, 0); }
int PLAY_SetDecCBStream(unsigned port, unsigned stream) { return pm_set_audio_only(port, stream == STREAM_AUDIO); }
int PLAY_PlaySound(unsigned port) { (void)port; return 1; }
int PLAY_GetLastError(unsigned port) { return pm_last_error(port); }
int PLAY_GetSourceBufferRemain(unsigned port) { return pm_source_remain(port); }
int PLAY_ResetBuffer(unsigned port, int type) { return pm_reset_buffer(port, type); }
int PLAY_ResetSourceBufFlag(unsigned port) { return pm_reset_source_flag(port); }
