/* The stream player shared by the stand-ins of HikPlayM4.dll and dhplay.dll (see playm4.c). */
typedef struct { int nWidth, nHeight, nStamp, nType, nFrameRate; } pm_frame_info;
typedef void (*pm_decode_cb)(unsigned port, unsigned char *buf, int size, pm_frame_info *info, int reserved1, int reserved2);
typedef void (*pm_source_cb)(unsigned port, unsigned size, unsigned user, int reserved);
enum { PM_BUF_VIDEO_SRC = 1, PM_BUF_AUDIO_SRC = 2, PM_T_IYUV = 3, PM_T_YV12 = 3, PM_T_AUDIO16 = 101 }; /* frame types as the callers read them */

int pm_open(unsigned port, int buffer_size);
int pm_close(unsigned port);
int pm_set_decode_callback(unsigned port, pm_decode_cb cb);
int pm_set_source_callback(unsigned port, unsigned threshold, pm_source_cb cb, unsigned user);
int pm_set_audio_only(unsigned port, int audio_only);
int pm_play(unsigned port, int yv12);
int pm_input(unsigned port, const unsigned char *data, int size);
int pm_source_remain(unsigned port);
int pm_reset_buffer(unsigned port, int type);
int pm_reset_source_flag(unsigned port);
int pm_last_error(unsigned port);
