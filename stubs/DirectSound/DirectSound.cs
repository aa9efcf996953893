// Stand-in for DirectSound 8 (the sound device under 023's sound.Sound): a streaming buffer that
// takes the PCM written to it and plays it out at its byte rate on a clock, with no sound card.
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

    public DirectSoundBuffer(int bytesPerSec, int size) { this.bytesPerSec = bytesPerSec; Size = size; }

    public int Size { get; }
    public int Volume { get; set; }
    public long Played { get { return Math.Min(written, playedBefore + clock.ElapsedMilliseconds * bytesPerSec / 1000); } }
    public int Queued { get { return (int)(written - Played); } }

    public unsafe void Write(byte* data, int size) {
      if (Queued == 0) { playedBefore = written; clock.Reset(); }
      written += size;
    }

    public void Play() { clock.Start(); }
    public void Stop() { playedBefore = Played; clock.Reset(); }
    public void Clear() { written = Played; playedBefore = written; clock.Reset(); }
  }
}
