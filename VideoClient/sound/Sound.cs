/*
 * Sound owns one unmanaged SoundImp at a time in an AllocHGlobal block. ChangeSegmentSize is the
 * only place that creates it, and it tears down any previous instance first. Until that first
 * succeeds, imp stays null: WriteWave, ClearBuffer and SetVolume do nothing and GetSegmentSize
 * returns 0. Dispose frees the instance and sets imp back to null, so calls after disposal are
 * ignored.
 */
using System;
using SoundHelpers;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;


namespace sound {
  public partial class Sound : IDisposable {
    private unsafe SoundImp* imp;
    private bool disposed;

    /// <summary>
    /// imp is cleared before the native Dispose and FreeHGlobal run, so no method can reach the
    /// freed block. disposed is set even when imp was already null.
    /// </summary>
    private unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (!this.disposed) {
        if (imp != null) {
          SoundImp* my_imp = imp;
          imp = null;
          if (my_imp != null) {
            my_imp->Dispose();
            Marshal.FreeHGlobal((IntPtr)my_imp);
          }
        }
      }
      disposed = true;
    }

    public virtual void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    public unsafe void WriteWave(void* data, int size, [MarshalAs(UnmanagedType.U1)] bool realTime) {
       if (imp != null) {
        imp->WriteWave(data, size, realTime);
       }
    }

    public unsafe void ClearBuffer() {
       if (imp != null) {
        imp->ClearBuffer();
       }
    }

    public unsafe void SetVolume(int volume) {
       if (imp != null) {
        imp->SetVolume(volume);
       }
    }

    public unsafe short GetSegmentSize() {
      if (imp == null) {
        return 0;
      }
      return (short)imp->_segmentSize;
    }

    public unsafe void ChangeSegmentSize(IntPtr hWnd, short segmentSize, short frequency, short numChanels) {
       if (imp != null) {
        SoundImp* oldImp;
        oldImp = imp;
        // The old instance is freed before the new one is built. If the new constructor throws,
        // imp stays null and the old settings are gone.
        imp = null;
        if (oldImp != null) {
          oldImp->Dispose();
          Marshal.FreeHGlobal((IntPtr)oldImp);
        }
       }

       SoundImp* newImp = (SoundImp*)Marshal.AllocHGlobal(sizeof(SoundImp));
       bool constructed = false;
       try {
         *newImp = new SoundImp(hWnd, segmentSize, frequency, numChanels);
         constructed = true;
       }
       finally {
         // On a failed construction only the raw block is released; imp is never assigned.
         if (!constructed) {
           Marshal.FreeHGlobal((IntPtr)newImp);
         }
       }
       imp = newImp;

    }

  }

}
