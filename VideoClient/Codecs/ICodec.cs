/*
 * Declares a disposable codec that decodes raw bytes into a bitmap buffer.
 */
using System;

namespace Codecs
{
    public interface ICodec : IDisposable
    {
        void Decode(byte[] data, int datasize, Buffers.TBitmapBuffer InBmp);
    }
}
