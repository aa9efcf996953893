/*
 * Video panel for SDK channels, where each cell is a VideoCellSDK fed by a per-channel interface
 * control. Car records enter the database in two ways. A channel control's GenerateMessage event
 * carries a number, a direction and image file paths; a result control's Accept event carries a
 * number the operator accepted. Both build a CarDescription, attach the group found for the number
 * and hand it to the channel's cell. The panel also registers itself as an application-wide
 * message filter, so clicks on its nested child controls reach its own window procedure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.BL.BD;
using Alrelin.Common.Video;
using Alrelin.Auto.Controls;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net.SDK;

namespace Alrelin.Auto.MyVideo
{
  public class VideoPanelSDK : VideoPanelBase, IMessageFilter
  {
    private const int INT_CODE_FLASH = 0;
    private const int INT_CODE_PAUSE = 1;

    public VideoPanelSDK(VideoPanelType panelType)
      : base(panelType)
    {
      Application.AddMessageFilter(this);
    }

    protected override CellBase CreateCell(ref CellParam param)
    {
      return new VideoCellSDK(ref param);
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
      VideoCellSDK cell;
      for (int i = 0; i < Count; i++)
      {
        cell = (VideoCellSDK)base[i];
        if (cell.IsRun)
        {
          if (code == INT_CODE_FLASH)
            cell.FlushDatabase();
          else
            cell.RecStop();
        }
      }
    }

    public new VideoCellSDK this[int index]
    {
      get
      {
        return (VideoCellSDK)base[index];
      }
    }

    public new VideoCellSDK FocusedCell
    {
      get
      {
        return (VideoCellSDK)base.FocusedCell;
      }
    }

    protected override RecogResControlBase CreateRecogResControls(int id)
    {
      RecogResControlSDK result = new RecogResControlSDK(id);
      result.Accept += sdkControl_Accept;
      return result;
    }

    /// <summary>
    /// The control must be an SDKChannelInterfaceControl or the cast throws; the GenerateMessage
    /// subscription made here is undone in OnControlRemovedFromCollection.
    /// </summary>
    public void SetControl(UserControl control, int channelIndex)
    {
      base.SetControl(channelIndex, control);
      VideoCellSDK cell = this[channelIndex];
      SDKChannelInterfaceControl cnt = (SDKChannelInterfaceControl)control;
      cnt.GenerateMessage += cnt_GenerateMessage;
      cell.SetControl(cnt);
    }

    protected override void OnControlRemovedFromCollection(UserControl control)
    {
      ((SDKChannelInterfaceControl)control).GenerateMessage -= cnt_GenerateMessage;
    }

    /// <summary>
    /// Depth-first search through the whole control tree below parent, not only its direct
    /// children.
    /// </summary>
    private bool IsChildControl(Control parent, Control needFind)
    {
      foreach (Control child in parent.Controls)
      {
        if (child == needFind)
        {
          return true;
        }
        else if (IsChildControl(child, needFind))
        {
          return true;
        }
      }
      return false;
    }

    public bool PreFilterMessage(ref Message m)
    {
      int msg = m.Msg;
      switch (msg)
      {
        case 0x201:
        case 0x202:
        case 0x203:
        case 0x205:
          {
            // Messages whose window handle does not belong to a WinForms control are ignored.
            Control c = Control.FromHandle(m.HWnd);
            if (c != null)
            {
              // The low 16 bits of LParam hold x and the next 16 bits hold y, relative to the
              // target control; for example, LParam 0x00320064 gives x 100 and y 50. The point is
              // converted to screen coordinates and then to this panel's client coordinates before
              // the message is re-sent.
              int xPos = ((int)m.LParam) & 0xFFFF;
              int yPos = ((int)m.LParam >> 16) & 0xFFFF;
              Point pointScreen = c.PointToScreen(new Point(xPos, yPos));
              if (RectangleToScreen(ClientRectangle).Contains(pointScreen) &&
                IsChildControl(this, c))
              {
                Point pointClient = PointToClient(pointScreen);
                Message tmpMessage = new Message();
                tmpMessage.Msg = m.Msg;
                tmpMessage.LParam = WndProcHelper.MakeLParam(pointClient.X, pointClient.Y);
                base.OnWndProc(ref tmpMessage);
              }
            }
            break;
          }
      }
      // Returning false lets the original message continue to its target, so the panel only
      // observes the click.
      return false;
    }

    void sdkControl_Accept(object sender, EventArgs e)
    {
      RecogResControlSDK cnt = (RecogResControlSDK)sender;
      CarDescription desc = new CarDescription();
      int channelIndex = cnt.ID;
      try
      {
        desc.carNo = cnt.CarNo;
        desc.carDirection = cnt.Direction;
        desc.channelIndex = channelIndex;
        desc.channelName = cnt.ChannelName;
        desc.time = DateTime.Now;
        desc.timeOnLocalComputer = DateTime.Now;
        desc.access = BL.BD.Access.ДоступРазрешен;
        GroupDescription groupDescription = RegCarsRequester.GetDescription(desc.carNo);
        desc.carInfo = groupDescription.Information;
        desc.groupDescription = groupDescription;
        // Stored with access granted; true is passed here, while generated messages pass false.
        this[channelIndex].AddCarToDatabase(desc, true);
      }
      finally
      {
        // Runs even if the group lookup or the database call throws.
        desc.ReleaseOrigin();
      }
    }

    void cnt_GenerateMessage(object sender, EventArgs e)
    {
      var _e = (EventArgIfaceSDK)e;
      CarDescription desc = new CarDescription();
      try
      {
        // An image that cannot be loaded is left unset, and the record is still stored without it.
        try
        {
          desc.carImage = (Bitmap)Bitmap.FromFile(_e.CarImage);
        }
        catch { }
        try
        {
          desc.carNoImage = (Bitmap)Bitmap.FromFile(_e.CarNoImage);
        }
        catch { }
        desc.carNo = _e.CarNo;
        desc.carDirection = _e.Direction;
        desc.channelIndex = _e.ChannelIndex;
        desc.time = DateTime.Now;
        desc.timeOnLocalComputer = DateTime.Now;
        desc.access = BL.BD.Access.ДоступРазрешен;
        desc.channelName = _e.ChannelName;
        GroupDescription groupDescription = RegCarsRequester.GetDescription(desc.carNo);
        desc.carInfo = groupDescription.Information;
        desc.groupDescription = groupDescription;
        this[_e.ChannelIndex].AddCarToDatabase(desc, false);
      }
      finally
      {
        desc.ReleaseOrigin();
      }
    }
  }
}
