/*
 * Decodes short streams stored in the class through the ffmpeg wrapper, which is linked once and
 * shared by every test through a Lazy. Packets splits a stored stream into packets, and Decode
 * pins each one for the native call and returns the filled frame. The tests check the frame size
 * and sample luma and chroma within tolerances. They cover a key frame followed by a delta frame
 * for H.264 and HEVC, a 4:2:2 MJPEG frame that comes out as 4:2:0, and a restart that drops the
 * decoder's reference frame.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The ffmpeg wrapper (Domination) decoding through Debian's ffmpeg libraries. The streams are two 64x48 frames
    /// made with libavcodec's libx264/libx265 encoders (qp 4, no B-frames, SEI dropped), kept here as
    /// [int32 length][Annex B packet] records: Y is 200 left of the edge (x = 32, then 40) and 50 right of it,
    /// Cb 90, Cr 160.
    /// </summary>
    public class CodecFfmpegTests
    {
        const string H264 = "RgAAAAAAAAFnQsAK2hHoQAAAAwBAAAAMo8SJqAAAAAFozgFvIAAAAWWIhDoRigADntHAAE0mOAAJXknJFCgAD2/JF111111114AQAAAAAAAAAUGaIpwIP9n8/Z/P4A==";
        const string H265 = "5gAAAAAAAAFAAQwB//8BYAAAAwCQAAADAAADAB66AkAAAAABQgEBAWAAAAMAkAAAAwAAAwAeoCCDFlukpMLmgIAAAAMAgAAADIQAAAABRAHAcYESAAABKAGsGeDskUP/CUX///LQ/yH0/wkBcv/d+g27pw8kx+b+4POCO0Lim1JUp+5zJmDtpaqW1jvzLs1Eq1wjcxGndc9HXYqndTH4d6/fPZpjYguEWc0NG3ooX4uLy2cEh/r4FLhtgSH/roP9aOJb27RsI92dv/kRzzg88oa6UhxNgEC6pqfwNI1qx1HNw7q61207YbfAEgAAAAAAAAECAdAJeIC3+ciq8bb74A==";
        /// <summary>A 32x16 JPEG with 4:2:2 chroma (made with libjpeg): red and blue above, green and white below.</summary>
        const string Jpeg422 = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAIBAQEBAQIBAQECAgICAgQDAgICAgUEBAMEBgUGBgYFBgYGBwkIBgcJBwYGCAsICQoKCgoKBggLDAsKDAkKCgr/2wBDAQICAgICAgUDAwUKBwYHCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgr/wAARCAAQACADASEAAhEBAxEB/8QAFgABAQEAAAAAAAAAAAAAAAAAAAgJ/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/EABYBAQEBAAAAAAAAAAAAAAAAAAkKCP/EABQRAQAAAAAAAAAAAAAAAAAAAAD/2gAMAwEAAhEDEQA/AIvGUz+JDFVCa9vIIsxTtpAqBrH/2Q==";
        internal const int AV_CODEC_ID_MJPEG = 7, AV_CODEC_ID_H264 = 27, AV_CODEC_ID_HEVC = 173;

        /// <summary>
        /// Link runs once, on the first use of Value, and every test then uses the same linked
        /// library.
        /// </summary>
        internal static readonly Lazy<Domination.CodecDll> Dll = new Lazy<Domination.CodecDll>(() =>
        {
            var dll = new Domination.CodecDll();
            dll.Link();
            return dll;
        });

        /// <summary>
        /// Each record is a 4-byte length, read in the machine's byte order, followed by that many
        /// bytes. A record of length 5 takes 9 bytes, so i moves on by 9. A cut-off record makes
        /// Array.Copy throw.
        /// </summary>
        static List<byte[]> Packets(string base64)
        {
            var all = Convert.FromBase64String(base64);
            var packets = new List<byte[]>();
            for (int i = 0; i < all.Length;)
            {
                int length = BitConverter.ToInt32(all, i);
                var packet = new byte[length];
                Array.Copy(all, i + 4, packet, 0, length);
                packets.Add(packet);
                i += 4 + length;
            }
            return packets;
        }

        /// <summary>
        /// The fixed block keeps the array from moving while the native decoder reads it through
        /// the pointer.
        /// </summary>
        internal static unsafe Domination.Frame Decode(Domination.VideoDecoder decoder, byte[] packet)
        {
            var frame = new Domination.Frame();
            fixed (byte* p = packet)
                decoder.Decode(p, packet.Length, frame);
            return frame;
        }

        /// <summary>
        /// Rows are strideY bytes apart, and that can be more than the width. The sample at (4, 20)
        /// is byte 20 * strideY + 4.
        /// </summary>
        static unsafe int Y(Domination.Frame f, int x, int y) { return f.Y[y * f.strideY + x]; }

        [Theory]
        [InlineData(AV_CODEC_ID_H264, H264)]
        [InlineData(AV_CODEC_ID_HEVC, H265)]
        public unsafe void DecodesKeyAndDeltaFrames(int codecId, string stream)
        {
            var packets = Packets(stream);
            using (var decoder = new Domination.VideoDecoder(Dll.Value, codecId))
            {
                // The first packet is the key frame, with the edge at x = 32.
                var frame = Decode(decoder, packets[0]);
                Assert.Equal(64, frame.width);
                Assert.Equal(48, frame.height);
                Assert.InRange(Y(frame, 4, 20), 190, 210);
                Assert.InRange(Y(frame, 60, 20), 40, 60);
                // x = 36 lies just right of the edge at 32, so it carries the dark value.
                Assert.InRange(Y(frame, 36, 20), 40, 60);
                // In a 4:2:0 plane the chroma sample (5, 5) covers luma pixels (10..11, 10..11);
                // it is checked within ±10 of Cb 90 and Cr 160.
                Assert.InRange(frame.U[5 * frame.strideCRCB + 5], 80, 100);
                Assert.InRange(frame.V[5 * frame.strideCRCB + 5], 150, 170);

                // The delta frame moves the edge to x = 40, so x = 36 turns bright. This only
                // decodes correctly if the decoder kept the key frame as its reference.
                frame = Decode(decoder, packets[1]);
                Assert.InRange(Y(frame, 36, 20), 190, 210);
                Assert.InRange(Y(frame, 60, 20), 40, 60);
            }
        }

        /// <summary>Chroma that is not 4:2:0 is converted, so the callers' 2x2 chroma reading holds.</summary>
        [Fact]
        public unsafe void MjpegWith422ChromaComesOutAs420()
        {
            using (var decoder = new Domination.VideoDecoder(Dll.Value, AV_CODEC_ID_MJPEG))
            {
                var frame = Decode(decoder, Convert.FromBase64String(Jpeg422));
                Assert.Equal(32, frame.width);
                Assert.Equal(16, frame.height);
                // The 16 luma rows become 8 chroma rows at 4:2:0, so row 1 is in the top half and
                // row 6 in the bottom half. Of the 16 chroma columns, 2 is in the left half and 13
                // in the right.
                int top = 1 * frame.strideCRCB, bottom = 6 * frame.strideCRCB;
                // Top left is red: Cr is near its top and Cb is low. Top right is blue, with Cb
                // high. Bottom left is green, with Cr low. Bottom right is white, with Cb near
                // 128.
                Assert.InRange(frame.U[top + 2], 70, 100);
                Assert.InRange(frame.V[top + 2], 235, 255);
                Assert.InRange(frame.U[top + 13], 235, 255);
                Assert.InRange(frame.V[bottom + 2], 10, 35);
                Assert.InRange(frame.U[bottom + 13], 118, 138);
            }
        }

        /// <summary>
        /// After Restart the delta packet has no reference frame and must throw, while the key
        /// packet still decodes to its full width.
        /// </summary>
        [Fact]
        public void RestartForgetsTheKeyFrame()
        {
            var packets = Packets(H264);
            using (var decoder = new Domination.VideoDecoder(Dll.Value, AV_CODEC_ID_H264))
            {
                Decode(decoder, packets[0]);
                decoder.Restart();
                Assert.ThrowsAny<Exception>(() => Decode(decoder, packets[1]));
                Assert.Equal(64, Decode(decoder, packets[0]).width);
            }
        }
    }
}
