/*
 * Decodes one compressed video buffer per call into a 32-bit ARGB Bitmap through a native codec
 * library shared by all instances. Each call pins the input, decodes into a reused frame, converts
 * its Y, U and V planes into the bitmap's locked pixels and scales results wider than 600 pixels
 * down to that width. Any exception yields null.
 */
namespace vi.Decoders {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;

    using Buffers;

    using Codecs;

    using global::Decoders;

    public class FFMPEGSyncDecoder : IDisposable {
        /// <summary>
        /// Created on first use; ExecutionAndPublication runs the factory once even under
        /// concurrent first calls, so Link happens a single time for the process.
        /// </summary>
        private static readonly Lazy<Domination.CodecDll> Dll = new Lazy<Domination.CodecDll>(() => {
                                                                                                   var d = new Domination.CodecDll();
                                                                                                   d.Link();
                                                                                                   return d;
                                                                                               },
                                                                                               LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Owned by this instance and set to null by Dispose; the frame field below is reused by
        /// every Decode call, and its plane pointers and sizes are overwritten each time.
        /// </summary>
        private Domination.VideoDecoder decoder;

        // ReSharper disable once InconsistentNaming
        private readonly Domination.Frame frame = new Domination.Frame();

        public FFMPEGSyncDecoder(FFMPEG_CodecID codecId) {
            this.decoder = new Domination.VideoDecoder(Dll.Value, (Int32)codecId);
        }

        /// <summary>
        /// A second call finds the decoder already null and does nothing.
        /// </summary>
        public void Dispose() {
            this.decoder?.Dispose();
            this.decoder = null;
        }

        public unsafe Bitmap Decode(TBuffer buffer) {
            try {
                // fixed pins the managed array only for the duration of the native call.
                fixed (Byte* p = buffer.buffer) {
                    this.decoder.Decode(p, buffer.DataSize, this.frame);
                }
                // Width and height come from the frame the decoder just filled.
                var newBmp = new Bitmap(this.frame.width, this.frame.height, PixelFormat.Format32bppArgb);
                var bmpData = newBmp.LockBits(new Rectangle(0, 0, newBmp.Width, newBmp.Height),
                                              ImageLockMode.WriteOnly,
                                              newBmp.PixelFormat);
                try {
                    YUV2ColorConverter.ConvertH2V2Safe(new IntPtr(frame.Y),
                                                       new IntPtr(frame.U),
                                                       new IntPtr(frame.V),
                                                       bmpData.Width,
                                                       bmpData.Height,
                                                       frame.strideY,
                                                       bmpData.Scan0,
                                                       bmpData.Stride,
                                                       255);
                }
                finally {
                    // Unlocking in finally releases the pixel lock even when the conversion
                    // throws.
                    newBmp.UnlockBits(bmpData);
                }
                if (newBmp.Width <= 600) {
                    return newBmp;
                }
                // Example: a 1920x1080 frame gives ratio 1.777..., newHeight = (int)(600 /
                // 1.777...) = 337, so a 600x337 copy is returned; the using disposes only the
                // full-size bitmap.
                using (var image = newBmp) {
                    var ratio = (Double)image.Width / (Double)image.Height;
                    const Int32 newWidth = 600;
                    var newHeight = (Int32)(600 / ratio);
                    return new Bitmap(image, newWidth, newHeight);
                }
            }
            catch (Exception) {
                // Callers must check for null; a Decode after Dispose also lands here, because the
                // cleared decoder throws inside the try.
                return null;
            }
        }
    }
}
