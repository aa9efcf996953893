/*
 * Writes an AVI file in one pass. The constructor writes every header and leaves zero placeholders
 * for sizes and counts, remembering where they sit. WriteFrame and WriteWave then append chunks
 * inside the movi list, and each chunk records an idx1 entry. Close fills the placeholders and
 * appends the index. Calls must run in order: constructor, any mix of frames and sound, then Close
 * once; without Close the sizes stay zero and the file has no index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DominationFilter
{
    /// <summary>
    /// An AVI 1.0 file (RIFF 'AVI '): a video stream of uncompressed 32-bit frames at 25 frames a
    /// second and a sound stream of 16-bit mono PCM at 16000 Hz, with the idx1 index.
    /// </summary>
    internal class AviWriter
    {
        /// <summary>
        /// BlockAlign is the bytes in one mono 16-bit sample.
        /// </summary>
        const int FramesPerSecond = 25, SamplesPerSec = 16000, BlockAlign = 2;
        readonly FileStream file;
        readonly BinaryWriter w;
        readonly int width, height;
        readonly byte[] frame;
        readonly List<uint[]> index = new List<uint[]> ();
        /// <summary>
        /// These are file positions of placeholder fields, patched in Close; moviStart also anchors
        /// the index offsets.
        /// </summary>
        long moviStart, avihFrames, vidsLength, audsLength;
        uint frames, waveBytes;

        public AviWriter (string name, int width, int height)
        {
            this.width = width;
            this.height = height;
            // Four bytes per pixel, so 640x480 gives 1,228,800 bytes, reused for every frame.
            frame = new byte[width * height * 4];
            file = new FileStream (name, FileMode.Create, FileAccess.ReadWrite);
            w = new BinaryWriter (file, Encoding.ASCII);
            Fourcc ("RIFF"); w.Write (0u); Fourcc ("AVI ");
            long hdrl = List ("hdrl");
            Fourcc ("avih"); w.Write (56u);
            // The maximum bytes per second is the frame size times 25 plus 32,000 sound bytes;
            // 640x480 gives 30,752,000.
            w.Write ((uint)(1000000 / FramesPerSecond)); w.Write ((uint)(frame.Length * FramesPerSecond + SamplesPerSec * BlockAlign));
            w.Write (0u); w.Write (0x10u); // AVIF_HASINDEX
            avihFrames = file.Position; w.Write (0u);
            w.Write (0u); w.Write (2u); w.Write ((uint)frame.Length); w.Write ((uint)width); w.Write ((uint)height);
            w.Write (new byte[16]);
            long strl = List ("strl");
            vidsLength = StreamHeader ("vids", "DIB ", 1, FramesPerSecond, (uint)frame.Length, 0);
            Fourcc ("strf"); w.Write (40u);
            w.Write (40u); w.Write (width); w.Write (height); w.Write ((ushort)1); w.Write ((ushort)32);
            w.Write (0u); w.Write ((uint)frame.Length); w.Write (0); w.Write (0); w.Write (0u); w.Write (0u);
            EndList (strl);
            strl = List ("strl");
            audsLength = StreamHeader ("auds", "\0\0\0\0", BlockAlign, SamplesPerSec * BlockAlign, SamplesPerSec * BlockAlign, BlockAlign);
            Fourcc ("strf"); w.Write (18u);
            w.Write ((ushort)1); w.Write ((ushort)1); w.Write ((uint)SamplesPerSec); w.Write ((uint)(SamplesPerSec * BlockAlign));
            w.Write ((ushort)BlockAlign); w.Write ((ushort)16); w.Write ((ushort)0);
            EndList (strl);
            EndList (hdrl);
            moviStart = List ("movi");
        }

        void Fourcc (string id) { w.Write (Encoding.ASCII.GetBytes (id)); }

        long List (string type)
        {
            // The returned position is the list's size field, which EndList fills in later.
            Fourcc ("LIST"); long at = file.Position; w.Write (0u); Fourcc (type);
            return at;
        }

        void EndList (long sizeAt)
        {
            long end = file.Position;
            // The size counts everything after the size field, including the list type.
            file.Position = sizeAt; w.Write ((uint)(end - sizeAt - 4));
            file.Position = end;
        }

        long StreamHeader (string type, string handler, uint scale, uint rate, uint bufferSize, uint sampleSize)
        {
            Fourcc ("strh"); w.Write (56u);
            Fourcc (type); Fourcc (handler); w.Write (0u); w.Write (0u); w.Write (0u);
            w.Write (scale); w.Write (rate); w.Write (0u);
            // This stream-length field is patched in Close with the frame or sample count.
            long length = file.Position; w.Write (0u);
            w.Write (bufferSize); w.Write (-1); w.Write (sampleSize);
            w.Write ((short)0); w.Write ((short)0); w.Write ((short)width); w.Write ((short)height);
            return length;
        }

        void Chunk (string id, byte[] data, int size, uint flags)
        {
            // The index offset is measured from the 'movi' type code, which sits 4 bytes after
            // moviStart.
            index.Add (new uint[] { BitConverter.ToUInt32 (Encoding.ASCII.GetBytes (id), 0), flags, (uint)(file.Position - moviStart - 4), (uint)size });
            Fourcc (id); w.Write ((uint)size); w.Write (data, 0, size);
            // Odd-sized chunks get one pad byte, but the index keeps the unpadded size.
            if ((size & 1) != 0) w.Write ((byte)0);
        }

        /// <summary>Rows come top first; the DIB keeps them bottom first.</summary>
        public void WriteFrame (IntPtr data, int pitch)
        {
            int row = width * 4;
            for (int y = 0; y < height; y++) {
                // Only width*4 bytes of each source row are copied, because pitch may be larger;
                // source row y lands at row height-1-y.
                Marshal.Copy (data + y * pitch, frame, (height - 1 - y) * row, row);
            }
            Chunk ("00db", frame, frame.Length, 0x10); // AVIIF_KEYFRAME
            frames++;
        }

        public void WriteWave (IntPtr data, int size)
        {
            byte[] buf = new byte[size];
            Marshal.Copy (data, buf, 0, size);
            Chunk ("01wb", buf, size, 0x10);
            waveBytes += (uint)size;
        }

        public void Close ()
        {
            EndList (moviStart);
            // Each index entry is four uints, so it takes 16 bytes.
            Fourcc ("idx1"); w.Write ((uint)(index.Count * 16));
            foreach (uint[] e in index) {
                foreach (uint v in e) w.Write (v);
            }
            long end = file.Position;
            // The RIFF size excludes the 8 bytes of 'RIFF' and the size field itself.
            file.Position = 4; w.Write ((uint)(end - 8));
            file.Position = avihFrames; w.Write (frames);
            file.Position = vidsLength; w.Write (frames);
            // The sound length is in samples: 32,000 bytes give 16,000 samples, one second.
            file.Position = audsLength; w.Write (waveBytes / BlockAlign);
            w.Flush ();
            file.Dispose ();
        }
    }
}
