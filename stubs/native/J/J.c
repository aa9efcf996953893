/* Stands in for J.dll, the second JPEG decoder (Codecs.MSJpegCodec). It is built together with jpeglib.dll's
 * stand-in (../jpeglib/jpeglib.c) and decodes the same way through libjpeg-turbo, into YV12 or grey, without the
 * picture settings, histogram and motion grid that jpeglib's j_output applies. */
int j_create(void *info);
int j_free(void *info);
int j_header(void *info);
int j_output_plain(void *info);

int J_create(void *info) { return j_create(info); }
int J_free(void *info) { return j_free(info); }
int J_header(void *info) { return j_header(info); }
int J_output(void *info) { return j_output_plain(info); }
