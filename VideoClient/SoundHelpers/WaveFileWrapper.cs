/*
 * Wraps an unmanaged CWaveFile held in a block from Marshal.AllocHGlobal and forwards each call to
 * it. Open and OpenFromMemory pass their arguments straight through, and Open and Close turn a
 * negative HRESULT into a managed exception. GetSize, ResetFile and GetFormat return or ignore the
 * native result unchecked.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ConstrainedExecution;

namespace SoundHelpers {
  public partial class WaveFileWrapper {
    private unsafe CWaveFile* imp;


    public unsafe WaveFileWrapper() {
      // The struct is built in place in unmanaged memory, and imp is assigned only after
      // construction succeeds, so a failed constructor never leaves a half-built pointer behind.
      CWaveFile* newImp = (CWaveFile*)Marshal.AllocHGlobal(sizeof(CWaveFile));
      bool constructed = false;
      try {
        *newImp = new CWaveFile();
        constructed = true;
      }
      finally {
        // Freeing here when construction throws keeps the block from leaking.
        if (!constructed) {
          Marshal.FreeHGlobal((IntPtr)newImp);
        }
      }
      imp = newImp;
    }

    public unsafe void Open(string strFileName, tWAVEFORMATEX* pwfx, uint dwFlags) {
      // Native Open takes an ANSI char pointer, so the string is copied into COM task memory and
      // freed right after the call.
      IntPtr tempIntPtr = Marshal.StringToCoTaskMemAnsi(strFileName);
      sbyte* strFileName_ = (sbyte*)tempIntPtr.ToPointer();
      int hr = imp->Open(strFileName_, pwfx, dwFlags);
      Marshal.FreeCoTaskMem(tempIntPtr);
      // The buffer is already released before a failure throws.
      if (hr < 0) {
        Marshal.ThrowExceptionForHR(hr);
      }
    }

    public unsafe void OpenFromMemory(byte* pbData, uint ulDataSize, tWAVEFORMATEX* pwfx, uint dwFlags) {
      int hr = imp->OpenFromMemory(pbData, ulDataSize, pwfx, dwFlags);
      if (hr < 0) {
        Marshal.ThrowExceptionForHR(hr);
      }
    }

    public unsafe void Close() {
      int hr = imp->Close();
      if (hr < 0) {
        Marshal.ThrowExceptionForHR(hr);
      }
    }

    public unsafe uint GetSize() {
      return imp->GetSize();
    }

    public unsafe void ResetFile() {
      imp->ResetFile();
    }

    public unsafe tWAVEFORMATEX* GetFormat() {
      return imp->GetFormat();
    }

  }
}
