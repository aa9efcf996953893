// Stand-in for DirectSound 8 (the sound device under SoundHelpers' sound.Sound): a streaming buffer that
// takes the PCM written to it into its memory (a ring of Size bytes) and plays it out at its byte
// rate on a clock, with no sound card.
using System;
using System.Diagnostics;

namespace DirectSound {
  public class DirectSoundDevice {
    public DirectSoundDevice(IntPtr hWnd) { }

    public DirectSoundBuffer CreateBuffer(int samplesPerSec, int channels, int bitsPerSample, int size) {
      return new DirectSoundBuffer(samplesPerSec * channels * bitsPerSample / 8, size);
    }
  }

  public class DirectSoundBuffer {
    readonly int bytesPerSec;
    readonly Stopwatch clock = new Stopwatch();
    long written, playedBefore;

    public DirectSoundBuffer(int bytesPerSec, int size) { this.bytesPerSec = bytesPerSec; Size = size; Memory = new byte[size]; }

    public int Size { get; }
    /// <summary>The buffer's memory: byte n of the stream written is at n % Size.</summary>
    public byte[] Memory { get; }
    public long Written { get { return written; } }
    public int Volume { get; set; }
    public long Played { get { return Math.Min(written, playedBefore + clock.ElapsedMilliseconds * bytesPerSec / 1000); } }
    public int Queued { get { return (int)(written - Played); } }

    public unsafe void Write(byte* data, int size) {
      if (Queued == 0) { playedBefore = written; clock.Reset(); }
      for (int i = 0; i < size; i++) Memory[(written + i) % Size] = data[i];
      written += size;
    }

    public void Play() { clock.Start(); }
    public void Stop() { playedBefore = Played; clock.Reset(); }
    public void Clear() { written = Played; playedBefore = written; clock.Reset(); }
  }
}
