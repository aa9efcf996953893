using System;

namespace sound {
  public partial class Sound {
    /// <summary>
    /// The sound output of a window: the engine is built as ChangeSegmentSize builds it.
    /// </summary>
    public Sound(IntPtr hWnd, short segmentSize, short frequency, short numChanels) {
      ChangeSegmentSize(hWnd, segmentSize, frequency, numChanels);
    }
  }
}
