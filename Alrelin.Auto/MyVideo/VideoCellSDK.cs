/*
 * Uses RecognizerVoid as its recognizer and can host an SDKChannelInterfaceControl. While a
 * control is attached through SetControl, painting is blocked and the cell stays focusable.
 * Working mode is also kept in a local field, and focus and mode changes are mirrored on the
 * control's focus and label highlight. OnRecStop detaches the control, and only the search zone of
 * a result is drawn.
 */
using System.Drawing;
using Domination;
using Alrelin.Common.Video;
using Alrelin.DominationWrapper;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.Common.Core;
using Alrelin.Auto.MyVideo;
using Alrelin.Auto.Core;
using Alrelin.Auto.Controls;

namespace Alrelin.Auto.MyVideo
{
  //*******************************************************
  public partial class VideoCellSDK : CellRecognizedBase
  {
    public VideoCellSDK(ref CellParam param) : base(ref param)
    {
      // Starts with no control attached, so base behaviour applies until SetControl is called.
      _channelControl = null;
    }

    //---------------------------------------------------------------------
    protected override void ProcessRecogResult()
    {
    }
    protected override bool IsNeedDrawDrawRecogResult()
    {
      // Drawing is needed only when the result carries a non-empty search zone.
      if (RecogResult == null)
        return false;

      // пришел результат с прямоугольником в котором искать (они могут быть \0)...
      if (((RecogResult)RecogResult).recZone.IsEmpty)
        return false;

      return true;
    }
    //-------------------------------------------------
    protected override void DrawRecogResult1()
    {
      RecogResult r = (RecogResult)RecogResult;

      if (!r.recZone.IsEmpty)
        base.DrawRectangle(r.recZone, Color.Firebrick, BorderSizeRecogResult);
    }
    //-------------------------------------------------
    //--- Вызывается перед OnResultCame! ------- 
    //-------------------------------------------------
    protected override void OnResultCame(ref ImageInfo2 imageInfo, ref RecogResultBase res)
    {
      if (!((RecogResult)res).recZone.IsEmpty)
      {
        if (!TempUserRect.IsEmpty)
          TempUserRect = Rectangle.Empty;
      }
    }
    //-------------------------------------------------------------------------
    protected override Recognizer CreateRecognizer(RecParams param)
    {
      return new RecognizerVoid(param);
    }
    //-------------------------------------------------------------------------
    protected override bool BlockPaint
    {
      get
      {
        // While a control is attached, painting stays blocked and the setter ignores new values.
        if (_channelControl != null)
          return true;

        return base.BlockPaint;
      }
      set
      {
        if (_channelControl == null)
          base.BlockPaint = value;
      }
    }

    public void SetControl(SDKChannelInterfaceControl control)
    {
      _channelControl = control;
    }

    public override bool Focusable
    {
      get
      {
        // An attached control makes the cell focusable even when the base reports it as empty.
        return base.Focusable || _channelControl != null;
      }
    }

    protected override void OnRecStop()
    {
      _channelControl = null;
    }

    protected override void OnFocusChanged()
    {
      // The base handler runs first so the recognizer callback flag is updated.
      base.OnFocusChanged();

      if (_channelControl != null)
      {
        if (Focus)
        {
          _channelControl.SetFocus();
          // On focus, the label is highlighted only in configuration mode.
          if (!IsWorkingMode)
            _channelControl.HighliteLabel(true);
        }
        else
        {
          _channelControl.ClearFocus();
        }
      }
    }

    public override bool IsWorkingMode
    {
      get
      {
        // With a control attached, the locally stored mode is returned instead of the
        // recognizer's.
        if (_channelControl != null)
          return _workingMode;

        return base.IsWorkingMode;
      }
      set
      {
        // The value is always stored locally and passed to the base. When the cell has focus and a
        // control, the label highlight is set to the opposite of working mode.
        _workingMode = value;

        base.IsWorkingMode = value;

        if (_channelControl != null && Focus)
          _channelControl.HighliteLabel(!value);
      }
    }
  }
}
