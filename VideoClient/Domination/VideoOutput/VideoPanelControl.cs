/*
 * Base for Windows Forms controls that expose the video cells they display.
 */
using System.Collections;
using System.Collections.Generic;
using vi;
using Control = System.Windows.Forms.Control;

namespace Domination.VideoOutput {
  public abstract class VideoPanelControl : Control {

    public abstract IEnumerable<IVideoCell> VideoCells { get; }
    
 }
}
