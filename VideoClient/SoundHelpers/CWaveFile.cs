/*
 * Reads and writes RIFF WAVE files through pointer-based calls and returns HRESULT-style codes,
 * with 0 for success. Open picks a created or read-only FileStream, and OpenFromMemory reads from
 * a copy of a byte buffer; both go through the private Open. In write mode that Open writes a
 * header with zero sizes; in read mode it walks the chunks to the data chunk. Write appends
 * samples and counts them, Close patches the sizes and releases the stream, and ResetFile rewinds
 * to the first sample. The stream lives behind a GCHandle, so the struct holds only unmanaged
 * fields.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SoundHelpers {
  /// <summary>WAVEFORMATEX as the wave file keeps it (18 bytes).</summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2)]
  public struct tWAVEFORMATEX {
    public ushort wFormatTag;
    public ushort nChannels;
    public uint nSamplesPerSec;
    public uint nAvgBytesPerSec;
    public ushort nBlockAlign;
    public ushort wBitsPerSample;
    /// <summary>
    /// Reading always sets this to 0, and writing never stores it, because the fmt chunk written is
    /// 16 bytes.
    /// </summary>
    public ushort cbSize;
  }

  /// <summary>
  /// A RIFF WAVE file: with WAVEFILE_WRITE (OF_CREATE) it writes the header with the given format and
  /// the data chunk, whose sizes Close fills in; else it reads the file (or memory) and keeps its format.
  /// Lives in unmanaged memory (WaveFileWrapper holds it), so the stream is held through a GCHandle.
  /// </summary>
  public unsafe struct CWaveFile {
    const uint WAVEFILE_WRITE = 2;
    /// <summary>
    /// GCHandle of the Stream as an IntPtr; IntPtr.Zero marks the file as closed.
    /// </summary>
    IntPtr stream;
    tWAVEFORMATEX* pwfx;
    /// <summary>
    /// Offset of the first sample byte, just after the data chunk's size field; Close and ResetFile
    /// depend on it.
    /// </summary>
    long dataStart;
    uint dataSize;
    bool writing;

    Stream File { get { return (Stream)GCHandle.FromIntPtr(stream).Target; } }

    public int Open(sbyte* strFileName, tWAVEFORMATEX* format, uint dwFlags) {
      string name = new string(strFileName);
      try {
        writing = (dwFlags & WAVEFILE_WRITE) != 0;
        // Write mode uses FileMode.Create, which truncates an existing file, and ReadWrite so that
        // Close can seek back and patch sizes.
        return Open(writing ? new FileStream(name, FileMode.Create, FileAccess.ReadWrite) : (Stream)new FileStream(name, FileMode.Open, FileAccess.Read), format);
      } catch (IOException) {
        return unchecked((int)0x80004005); // E_FAIL
      } catch (UnauthorizedAccessException) {
        return unchecked((int)0x80070005); // E_ACCESSDENIED
      }
    }

    public int OpenFromMemory(byte* pbData, uint ulDataSize, tWAVEFORMATEX* format, uint dwFlags) {
      // Copying the bytes lets the caller release its buffer after the call; the format argument
      // and dwFlags are not used here.
      byte[] copy = new byte[ulDataSize];
      Marshal.Copy((IntPtr)pbData, copy, 0, copy.Length);
      writing = false;
      return Open(new MemoryStream(copy), format);
    }

    int Open(Stream s, tWAVEFORMATEX* format) {
      // The GCHandle keeps the stream alive while only an IntPtr refers to it.
      stream = GCHandle.ToIntPtr(GCHandle.Alloc(s));
      pwfx = (tWAVEFORMATEX*)Marshal.AllocHGlobal(sizeof(tWAVEFORMATEX));
      if (writing) {
        *pwfx = *format;
        var w = new BinaryWriter(s, Encoding.ASCII);
        // The RIFF size is a placeholder 0 until Close writes it.
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(0u); w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16u);
        w.Write(pwfx->wFormatTag); w.Write(pwfx->nChannels); w.Write(pwfx->nSamplesPerSec);
        w.Write(pwfx->nAvgBytesPerSec); w.Write(pwfx->nBlockAlign); w.Write(pwfx->wBitsPerSample);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(0u);
        w.Flush();
        // 12 bytes of RIFF header, 24 of fmt chunk and 8 of data header put the first sample at
        // offset 44.
        dataStart = s.Position;
        dataSize = 0;
        return 0;
      }
      var r = new BinaryReader(s, Encoding.ASCII);
      if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") return unchecked((int)0x80004005);
      r.ReadUInt32();
      if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return unchecked((int)0x80004005);
      // Each chunk needs 8 bytes for its id and size; a file that ends before a data chunk falls
      // through to failure.
      while (s.Position + 8 <= s.Length) {
        string id = Encoding.ASCII.GetString(r.ReadBytes(4));
        uint size = r.ReadUInt32();
        if (id == "fmt ") {
          pwfx->wFormatTag = r.ReadUInt16(); pwfx->nChannels = r.ReadUInt16(); pwfx->nSamplesPerSec = r.ReadUInt32();
          pwfx->nAvgBytesPerSec = r.ReadUInt32(); pwfx->nBlockAlign = r.ReadUInt16(); pwfx->wBitsPerSample = r.ReadUInt16();
          pwfx->cbSize = 0;
          // Skips any fmt bytes beyond 16 plus the pad byte of an odd size: an 18-byte fmt chunk
          // skips 2.
          s.Position += size - 16 + (size & 1);
        } else if (id == "data") {
          dataStart = s.Position;
          dataSize = size;
          return 0;
        } else {
          // Other chunks are skipped, padded to even length: a 5-byte chunk skips 6 bytes.
          s.Position += size + (size & 1);
        }
      }
      return unchecked((int)0x80004005);
    }

    public int Write(uint nSizeToWrite, byte* pbData, uint* pnSizeWrote) {
      var buf = new byte[nSizeToWrite];
      Marshal.Copy((IntPtr)pbData, buf, 0, buf.Length);
      File.Write(buf, 0, buf.Length);
      dataSize += nSizeToWrite;
      *pnSizeWrote = nSizeToWrite;
      return 0;
    }

    /// <summary>Writing: fills in the RIFF and data sizes. Then the file is let go.</summary>
    public int Close() {
      if (stream == IntPtr.Zero) return 0;
      Stream s = File;
      if (writing) {
        var w = new BinaryWriter(s);
        // The RIFF size is the file length minus 8: 44 - 8 + 1000 data bytes gives 1036.
        s.Position = 4; w.Write((uint)(dataStart - 8 + dataSize));
        s.Position = dataStart - 4; w.Write(dataSize);
        w.Flush();
      }
      s.Dispose();
      GCHandle.FromIntPtr(stream).Free();
      // Zeroing the handle makes a second Close return at once.
      stream = IntPtr.Zero;
      return 0;
    }

    public uint GetSize() { return dataSize; }

    public int ResetFile() {
      File.Position = dataStart;
      // In write mode this also drops the samples written so far, so writing restarts at the first
      // sample.
      if (writing) { File.SetLength(dataStart); dataSize = 0; }
      return 0;
    }

    public tWAVEFORMATEX* GetFormat() { return pwfx; }
  }
}
