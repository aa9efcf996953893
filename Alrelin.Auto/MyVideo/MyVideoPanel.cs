/*
 * Video panel whose cells are MyCell instances. Each cell's recognition results are routed to the
 * matching info control, and a pause or flush is passed on to every running cell. Entering working
 * mode also triggers sending of alert messages.
 */
using System.Windows.Forms;
using Alrelin.BL.BD;
using Alrelin.Common.Video;
using Alrelin.Auto.Controls;
using Alrelin.Auto.Core;

namespace Alrelin.Auto.MyVideo
{
  public class MyVideoPanel : VideoPanelBase
  {
    private const int INT_CODE_FLASH = 0;
    private const int INT_CODE_PAUSE = 1;

    public MyVideoPanel(VideoPanelType panelType)
      : base(panelType)
    {
    }

    public override void OnWorkingModeChanged(bool workingMode)
    {
      if (workingMode)
      {
        AlertDispather.Instance.SendMessages();
      }
    }

    protected override CellBase CreateCell(ref CellParam param)
    {
      MyCell cell = new MyCell(ref param);
      cell.Message += res_Message;
      return cell;
    }

    private void res_Message(ref RecogResult result)
    {
      // On a Common panel every result goes to info control 0 and is gated by cell 0; other panel
      // types use the result's channel index for both.
      int index = _videoPanelType == VideoPanelType.Common ? 0 : result.ChannelIndex;

      if (this[index].IsRun)
      {
        _infoControls[index].AddCarInfo(result);
      }
    }

    public void FlushDatabase()
    {
      DoEventInternal(INT_CODE_FLASH);
    }

    protected override void OnPause()
    {
      base.OnPause();
      DoEventInternal(INT_CODE_PAUSE);
    }

    private void DoEventInternal(int code)
    {
      // Cells that are not running are skipped; any code other than flush stops recording.
      for (int i = 0; i < Count; i++)
      {
        MyCell cell = (MyCell)base[i];
        if (cell.IsRun)
        {
          if (code == INT_CODE_FLASH)
            cell.FlushDatabase();
          else
            cell.RecStop();
        }
      }
    }

    public new MyCell this[int index]
    {
      get
      {
        return (MyCell)base[index];
      }
    }

    public new MyCell FocusedCell
    {
      get
      {
        return (MyCell)base.FocusedCell;
      }
    }

    protected override RecogResControlBase CreateRecogResControls(int id)
    {
      return new RecogResControl(id);
    }
  }
}
