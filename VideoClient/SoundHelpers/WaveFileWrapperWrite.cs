/*
 * Passes the write to imp, sets pnSizeWrote to the reported byte count even when it fails, then
 * throws for a negative HRESULT.
 */
using System.Runtime.InteropServices;

namespace SoundHelpers {
  public partial class WaveFileWrapper {
    public unsafe void Write(uint nSizeToWrite, byte* pbData, ref uint pnSizeWrote) {
      uint wrote = 0;
      int hr = imp->Write(nSizeToWrite, pbData, &wrote);
      pnSizeWrote = wrote;
      if (hr < 0) {
        Marshal.ThrowExceptionForHR(hr);
      }
    }
  }
}
