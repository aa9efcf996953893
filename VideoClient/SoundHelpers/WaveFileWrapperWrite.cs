using System.Runtime.InteropServices;

namespace SoundHelpers {
  public partial class WaveFileWrapper {
    public unsafe void Write(uint nSizeToWrite, byte* pbData, ref uint pnSizeWrote) {
      uint wrote = 0;
      int __ret = imp->Write(nSizeToWrite, pbData, &wrote);
      pnSizeWrote = wrote;
      if (__ret < 0) {
        Marshal.ThrowExceptionForHR(__ret);
      }
    }
  }
}
