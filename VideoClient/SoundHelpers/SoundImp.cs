using System;
using System.Runtime.InteropServices;
using DirectSound;

namespace SoundHelpers {
  /// <summary>
  /// The engine under sound.Sound: one streaming secondary buffer of the sound device, written in
  /// segments of _segmentSize bytes of 16-bit PCM. The device itself is DirectSound (stubs/DirectSound).
  /// Lives in unmanaged memory, so it holds the device buffer through a GCHandle.
  /// </summary>
  public unsafe struct SoundImp {
    public int _segmentSize;
    IntPtr buffer;

    public SoundImp(IntPtr hWnd, short segmentSize, short frequency, short numChanels) {
      _segmentSize = segmentSize;
      var device = new DirectSoundDevice(hWnd);
      // Room for sixteen segments: an archive view's sound is put out a picture's time (five segments) at a time.
      buffer = GCHandle.ToIntPtr(GCHandle.Alloc(device.CreateBuffer(frequency, numChanels, 16, segmentSize * 16)));
    }

    DirectSoundBuffer Buffer { get { return (DirectSoundBuffer)GCHandle.FromIntPtr(buffer).Target; } }

    public void Dispose() {
      if (buffer != IntPtr.Zero) {
        Buffer.Stop();
        GCHandle.FromIntPtr(buffer).Free();
        buffer = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Queues the samples; in real time the oldest queued sound is dropped so the output does not lag.
    /// </summary>
    public void WriteWave(void* data, int size, bool realTime) {
      DirectSoundBuffer b = Buffer;
      if (realTime && b.Queued + size > b.Size) b.Clear();
      b.Write((byte*)data, size);
      b.Play();
    }

    public void ClearBuffer() { Buffer.Clear(); }

    /// <summary>Volume in hundredths of a decibel (0 full, -10000 silent), as DirectSound takes it.</summary>
    public void SetVolume(int volume) { Buffer.Volume = volume; }
  }
}
