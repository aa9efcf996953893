/*
 * Hosts a video panel of recognizer cells beside a panel of sliders and check boxes that edit the
 * recognition parameters of the focused cell. Start hands each usable channel to a cell and
 * subscribes to its binary-image callback, then LoadCellRecognParams copies the focused cell's
 * parameters into the controls while the _myChanged flag is set. User edits go back through
 * SetCellRecognParams, which pushes every control value to the cell and saves them through
 * OptionsRequester. Cell callbacks can come from other threads; they are marshalled to the UI
 * thread before the plate image and its readouts are shown. Subclasses supply the panel through
 * CreateVideoPanel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Auto.Core;
using static Alrelin.Auto.Core.Library;
using Alrelin.Auto.MyVideo;
using Alrelin.Common;
using Alrelin.Common.Video;
using Alrelin.DominationWrapper;
using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;
using Domination;

using VideoPanelType = Alrelin.Common.Video.VideoPanelType;

namespace Alrelin.Auto.Controls {
    public abstract partial class RecognizerControlBase : UserControl, IRecognizerControl {
        /// <summary>
        /// Raised by ChangeMode with true on entering working mode and false on leaving it.
        /// </summary>
        public event ChangeModeHandler ChangeWorkingMode;
        protected VideoPanelBase VideoPanel { get { return _videoPanel; } }

        protected IImageDispatcher6 ImageDisp { get { return _imageDisp; } }
        protected ISubscriber Subscriber { get { return _subscr; } }


        /// <summary>
        /// Called once from the base constructor, before the derived constructor body runs. Every
        /// cell it creates is later cast to CellRecognizedBase, so all cells must derive from that
        /// type.
        /// </summary>
        protected abstract VideoPanelBase CreateVideoPanel(VideoPanelType type);

        /// <summary>
        /// InitializeComponent must run first because ShowHideButtons reads the button text set
        /// there. That text starts as "Скрыть &lt;&lt;", so this first call collapses the extra
        /// options. _imageDisp is set before CreateVideoPanel runs, but _subscr is set after it, so
        /// an override sees Subscriber as null.
        /// </summary>
        public RecognizerControlBase(IImageDispatcher6 imageDisp, ISubscriber subscr)
        {
            InitializeComponent();

            ShowHideButtons();

            _config = ConfigManager.Instance.Current;

            _imageDisp = imageDisp;

            _videoPanel = CreateVideoPanel(VideoPanelType.Vp22);
            _videoPanel.CellFocusChanged += _videoPanel_CellFocusChanged;
            _videoPanel.LostFocus += _videoPanel_LostFocus;
            _videoPanel.EditChannelAlert += _videoPanel_EditChannelAlert;
            panelI.Controls.Add(_videoPanel);
            _subscr = subscr;
        }

        delegate void LoadCellRecognParamsHandler(int cellIndex);

        /// <summary>
        /// Any exception from the panel is swallowed. The layout always returns to Vp22.
        /// </summary>
        public void Pause() {
            try {
                _videoPanel.Pause();
                _videoPanel.SetType(VideoPanelType.Vp22);
            } catch { }
        }

        /// <summary>
        /// Walks a fixed four cells and unhooks the bitmap callback only from running ones. The
        /// panel is paused before the unhooking and stopped after it.
        /// </summary>
        public void StopAll() {
            _videoPanel.Pause();
            for (int i = 0; i < 4; ++i) {
                var cell = ((CellRecognizedBase)_videoPanel[i]);
                if (cell.IsRun)
                    cell.BitmapCallback -= RecognizerControl_BitmapCallback;
            }
            _videoPanel.Stop();
        }

        public bool IsWorkingMode {
            get { return _videoPanel.WorkingMode; }
        }

        /// <summary>
        /// Static, so one flag is shared by every instance. It is true only while RestartRecognize
        /// is looping over cells.
        /// </summary>
        static volatile bool _onRestart;
        public static bool OnRestart1 {
            get { return _onRestart; }
        }

        /// <summary>
        /// The finally block clears the flag even if a cell's RecRestart throws, so OnRestart1
        /// cannot stay true.
        /// </summary>
        protected void RestartRecognize() {
            _onRestart = true;
            try {
                for (int i = 0; i < _videoPanel.Count; i++)
                    ((CellRecognizedBase)_videoPanel[i]).RecRestart();
            }
            finally {
                _onRestart = false;
            }
        }

        /// <summary>
        /// channelNo is used directly as a panel index, so it must be a valid cell position.
        /// </summary>
        protected void RestartRecognizeInChannel(int channelNo) {
            ((CellRecognizedBase)_videoPanel[channelNo]).RecRestart();
        }

        bool _start;
        public bool HadBeenStarted { get { return _start; } }

        Config _config;

        ChannelDescription[] _channels;
        bool _realtime;

        /// <summary>
        /// The designer leaves GBParameters disabled until this call. The panel is put in adjust
        /// mode and the focused cell's parameters are loaded (index -1). It returns true on every
        /// path that finishes.
        /// </summary>
        public bool Start(ChannelDescription[] channels, bool realtime) {
            _channels = channels;
            _realtime = realtime;

            OnStart(channels);

            GBParameters.Enabled = true;
            _videoPanel.WorkingMode = false;
            LoadCellRecognParams(-1);
            _start = true;
            return true;
        }


        /// <summary>
        /// Counts the channels whose Correct flag is set. For {bad, good, bad} the count is 1: the
        /// good channel goes to cell 0 and the layout switches to Vp11. With two or more good
        /// channels, each goes to the cell at its own array index, so {good, bad, good} fills cells
        /// 0 and 2 and leaves cell 1 empty. With no good channels the else branch starts nothing.
        /// </summary>
        protected virtual void OnStart(ChannelDescription[] channels) {
            int cnt = 0;
            for (int i = 0; i < channels.Length; i++)
                if (channels[i].Correct)
                    cnt++;

            if (cnt == 1) {
                for (int i = 0; i < channels.Length; i++)
                    if (channels[i].Correct) {
                        var cell = (CellRecognizedBase)_videoPanel[0];
                        cell.RecStart(_imageDisp, channels[i], _subscr);
                        cell.BitmapCallback += RecognizerControl_BitmapCallback;
                        _videoPanel.SetName(channels[i].channelName, 0);
                        break;
                    }
                _videoPanel.SetType(VideoPanelType.Vp11);
            } else {
                for (int i = 0; i < channels.Length; i++)
                    if (channels[i].Correct) {
                        var cell = (CellRecognizedBase)_videoPanel[i];
                        cell.RecStart(_imageDisp, channels[i], _subscr);
                        cell.BitmapCallback += RecognizerControl_BitmapCallback;
                        _videoPanel.SetName(channels[i].channelName, i);
                    }
            }
        }

        /// <summary>
        /// Toggles between working mode, which hides the adjustment panel, and adjust mode, which
        /// shows it. Leaving working mode also calls CloseAllForm. onMove runs after either branch
        /// so the panel can re-lay itself out.
        /// </summary>
        public void ChangeMode() {
            if (!_videoPanel.WorkingMode) {
                GBParameters.Visible = false;
                _videoPanel.WorkingMode = true;
                panelAdj.Visible = false;
                if (ChangeWorkingMode != null)
                    ChangeWorkingMode(true);
            } else {
                GBParameters.Visible = true;
                _videoPanel.WorkingMode = false;
                panelAdj.Visible = true;
                CloseAllForm();
                if (ChangeWorkingMode != null)
                    ChangeWorkingMode(false);
            }
            onMove();
        }

        public void onMove() {
            _videoPanel.onMove();
        }
        public void CheckVideoPanel() {
            _videoPanel.onMove();
        }
        /// <summary>
        /// Empty hooks for subclasses.
        /// </summary>
        public virtual void CloseAllForm() {
        }
        public virtual void FlushDatabase() {
        }

        public void SetDirectXOutput(bool enabled) {
            _videoPanel.SetOutput(enabled);
        }
        #region Изменения параметров распознавания
        /// <summary>
        /// _myChanged is set while LoadCellRecognParams or the reset code changes the check boxes
        /// in code. Without this check, each Checked assignment would write half-loaded values back
        /// to the cell.
        /// </summary>
        void checkBoxZoneSize_CheckedChanged(object sender, EventArgs e) {
            if (_myChanged) return;
            SetCellRecognParams(-1);
        }

        /// <summary>
        /// One handler serves every slider's Scroll event. It always rewrites all parameters, not
        /// only the one that moved.
        /// </summary>
        void hScrollBarr_Scroll(object sender, ScrollEventArgs e) {
            if (_myChanged) return;
            SetCellRecognParams(-1);
        }

        /// <summary>
        /// Only indexes 1 to 3 pick a cell by position; 0, -1 and anything else use the focused
        /// cell. So CellFocusChanged(0) loads the focused cell rather than cell 0 by index. Calls
        /// from other threads go through Invoke, which waits for the UI thread.
        /// </summary>
        void LoadCellRecognParams(int cellIndex) {
            if (hScrollBarrZonethreshold.InvokeRequired) {
                var d = new LoadCellRecognParamsHandler(LoadCellRecognParams);
                Invoke(d, new object[] { cellIndex });
                return;
            }

            _myChanged = true;
            try {
                CellRecognizedBase cell = null;
                if (cellIndex < 1 || cellIndex > 3) {
                    cell = (CellRecognizedBase)_videoPanel.FocusedCell;
                }
                else {
                    cell = (CellRecognizedBase)_videoPanel[cellIndex];
                }

                // With no usable cell, every slider drops to its Minimum, the size boxes are
                // cleared and panelAdj is disabled.
                if (cell == null || cell.IsEmpty) {
                    hScrollBarrZonethreshold.Value = hScrollBarrZonethreshold.Minimum;
                    hScrollBarObjectthreshold.Value = hScrollBarObjectthreshold.Minimum;
                    hScrollBarHorizontthreshold.Value = hScrollBarHorizontthreshold.Minimum;
                    hScrollBarVerticalthreshold.Value = hScrollBarVerticalthreshold.Minimum;
                    hScrollBarBinarizationlevel.Value = hScrollBarBinarizationlevel.Minimum;
                    hScrollBarMinPlateW.Value = hScrollBarMinPlateW.Minimum;
                    hScrollBarMaxPlateW.Value = hScrollBarMaxPlateW.Minimum;
                    hScrollBarFPS.Value = hScrollBarFPS.Minimum;
                    hScrollBarRecInterval.Value = hScrollBarRecInterval.Minimum;

                    CheckBoxNumberplateSize96x24.Checked = false;
                    CheckBoxNumberplateSize128x32.Checked = false;
                    CheckBoxNumberplateSize192x48.Checked = false;

                    panelAdj.Enabled = false;
                    labelImageSize.Text = "";
                    return;
                }
                var rp = cell.RecognitionParams;

                // The zone and car thresholds fall back to Minimum when a stored value is outside
                // the slider range, which is 100..264 in the designer. The next five assignments
                // have no such fallback, so an out-of-range value leaves the method through the
                // exception; the finally block still clears _myChanged.
                try {
                    hScrollBarrZonethreshold.Value = rp.zone_thr;
                }
                catch (ArgumentOutOfRangeException) {
                    hScrollBarrZonethreshold.Value = hScrollBarrZonethreshold.Minimum;
                }
                try {
                    hScrollBarObjectthreshold.Value = rp.car_thr;
                }
                catch(ArgumentOutOfRangeException) {
                    hScrollBarObjectthreshold.Value = hScrollBarObjectthreshold.Minimum;
                }
      
                hScrollBarHorizontthreshold.Value = rp.horizont_thr;
                hScrollBarVerticalthreshold.Value = rp.vert_thr;
                hScrollBarBinarizationlevel.Value = rp.binariz_lvl;
                hScrollBarMinPlateW.Value = rp.min_pl_w;
                hScrollBarMaxPlateW.Value = rp.max_pl_w;
                try {
                    // This catch takes any exception, not only range errors, and falls back to the
                    // minimum of 1.
                    hScrollBarFPS.Value = rp.fps;
                }
                catch {
                    hScrollBarFPS.Value = hScrollBarFPS.Minimum;
                }
                hScrollBarRecInterval.Value = rp.rec_interval;

                // Bit 1 marks 96x24, bit 2 marks 128x32 and bit 4 marks 192x48. For example, flags
                // 5 checks 96x24 and 192x48.
                CheckBoxNumberplateSize96x24.Checked = (((long)1 & rp.carno_size_flags) == (long)1);
                CheckBoxNumberplateSize128x32.Checked = (((long)2 & rp.carno_size_flags) == (long)2);
                CheckBoxNumberplateSize192x48.Checked = (((long)4 & rp.carno_size_flags) == (long)4);

                panelAdj.Enabled = true;
                var sz = String.Format("(текущее разрешение - {0}x{1})", cell.ImageWidth, cell.ImageHeight);
                labelImageSize.Text = sz;
            }
            finally {
                _myChanged = false;
            }
        }

        /// <summary>
        /// Uses the same index rule as LoadCellRecognParams. It does nothing in demo mode unless an
        /// empty recognizer is allowed, and it swallows every exception. Zone_visio is sent as an
        /// empty RECT.
        /// </summary>
        void SetCellRecognParams(int cellIndex) {
            try {
                CellRecognizedBase cell = null;
                if (cellIndex < 1 || cellIndex > 3) {
                    cell = (CellRecognizedBase)_videoPanel.FocusedCell;
                }
                else {
                    cell = (CellRecognizedBase)_videoPanel[cellIndex];
                }

                if (cell == null || cell.IsEmpty || (Recognizer.DemoMode && !Recognizer.IsAllowEmptyRecognizer)) return;

                var prm = new TNumInitParam {
                    Zone_visio = new RECT(),
                    ZoneThreshold = (uint)hScrollBarrZonethreshold.Value,
                    CarThreshold = (uint)hScrollBarObjectthreshold.Value,
                    Thhorx = (uint)hScrollBarHorizontthreshold.Value,
                    Thhory = (uint)hScrollBarVerticalthreshold.Value,
                    Thbin = (uint)hScrollBarBinarizationlevel.Value,
                    Min_Pipe_Size = (uint)hScrollBarMinPlateW.Value,
                    Max_Pipe_Size = (uint)hScrollBarMaxPlateW.Value,
                    ZoneMode = 0,
                };

                // The first box assigns and the others OR into ZoneMode. With 128x32 and 192x48
                // checked, the result is 0|2|4 = 6.
                if (CheckBoxNumberplateSize96x24.Checked)
                    prm.ZoneMode = 1;
                if (CheckBoxNumberplateSize128x32.Checked)
                    prm.ZoneMode |= 2;
                if (CheckBoxNumberplateSize192x48.Checked)
                    prm.ZoneMode |= 4;

                // FPS and RecInterval are set after SetRecParams, and only then is
                // cell.RecognitionParams read back and saved, so the saved record includes all
                // three updates.
                cell.SetRecParams(prm);
                cell.FPS = hScrollBarFPS.Value;
                cell.RecInterval = hScrollBarRecInterval.Value;
                OptionsRequester.SetRecParams(cell.RecognitionParams);
            }
            catch (System.Exception) {
            }
        }


        /// <summary>
        /// After loading the new cell's parameters, a null callback clears the angle, symbol-height
        /// and binary-image display.
        /// </summary>
        void _videoPanel_CellFocusChanged(int cellNo) {
            LoadCellRecognParams(cellNo);
            RecognizerControl_BitmapCallback(null, 0, 0);
        }

        /// <summary>
        /// The ValueChanged handlers mirror each slider into its read-only box. They also fire on
        /// value changes made in code, so the boxes follow loads and resets.
        /// </summary>
        void hScrollBarrZonethreshold_ValueChanged(object sender, EventArgs e) {
            textBoxZT.Text = hScrollBarrZonethreshold.Value.ToString();

        }

        void hScrollBarObjectthreshold_ValueChanged(object sender, EventArgs e) {
            textBoxOT.Text = hScrollBarObjectthreshold.Value.ToString();
        }

        void hScrollBarHorizontthreshold_ValueChanged(object sender, EventArgs e) {
            textBoxHT.Text = hScrollBarHorizontthreshold.Value.ToString();
        }

        void hScrollBarVerticalthreshold_ValueChanged(object sender, EventArgs e) {
            textBoxVT.Text = hScrollBarVerticalthreshold.Value.ToString();
        }

        void hScrollBarBinarizationlevel_ValueChanged(object sender, EventArgs e) {
            textBoxBL.Text = hScrollBarBinarizationlevel.Value.ToString();
        }

        void hScrollBarMinPlateW_ValueChanged(object sender, EventArgs e) {
            textBoxMPW.Text = hScrollBarMinPlateW.Value.ToString();
        }

        void hScrollBarMaxPlateW_ValueChanged(object sender, EventArgs e) {
            textBoxMxPW.Text = hScrollBarMaxPlateW.Value.ToString();
        }

        void hScrollBarFPS_ValueChanged(object sender, EventArgs e) {
            textBoxFps.Text = hScrollBarFPS.Value.ToString();
        }

        void hScrollBarRecInterval_ValueChanged(object sender, EventArgs e) {
            textBoxRecInterval.Text = hScrollBarRecInterval.Value.ToString();
        }

        /// <summary>
        /// Reloads from the focused cell, which may be null, in which case the controls are reset,
        /// and clears the binary image.
        /// </summary>
        void _videoPanel_LostFocus() {
            LoadCellRecognParams(-1);
            RecognizerControl_BitmapCallback(null, 0, 0);
        }
        /// <summary>
        /// Guards the change handlers while controls are filled in code.
        /// </summary>
        private bool _myChanged;

        void buttonShowAdditionalOpt_Click(object sender, EventArgs e) {
            ShowHideButtons();
        }

        /// <summary>
        /// The button text is the only record of the expanded or collapsed state, so both literals
        /// must match the designer text exactly. Each branch moves the lower controls to fixed Y
        /// positions that fit the new GBParameters height.
        /// </summary>
        void ShowHideButtons() {
            if (buttonShowAdditionalOpt.Text == "Скрыть <<") {
 				buttonShowAdditionalOpt.Text = "Дополнительно >>";
			    label3.Visible = false;
			    hScrollBarHorizontthreshold.Visible = false;
			    textBoxHT.Visible = false;
			    label4.Visible = false;
				GBParameters.Height = 275;
				buttonShowAdditionalOpt.Location = 
				       new Point(buttonShowAdditionalOpt.Location.X, 276);
                buttonRestore.Location = 
				       new Point(buttonRestore.Location.X, 244);
                buttonReset.Location = 
				       new Point(buttonReset.Location.X, 244);
                labelHint.Location = 
				       new Point(labelHint.Location.X, 454);
                groupBox.Location = 
				       new Point(groupBox.Location.X, 306);
			}
			else { 
				buttonShowAdditionalOpt.Text = "Скрыть <<";
				GBParameters.Height = 468;
				buttonShowAdditionalOpt.Location = 
				       new Point(buttonShowAdditionalOpt.Location.X, 474);
			    label3.Visible = true;
			    hScrollBarHorizontthreshold.Visible = true;
			    textBoxHT.Visible = true;
			    label4.Visible = true;
                buttonRestore.Location =
                       new Point(buttonRestore.Location.X, 435);
                buttonReset.Location =
                       new Point(buttonReset.Location.X, 435);
                labelHint.Location =
                       new Point(labelHint.Location.X, 674);
                groupBox.Location =
                       new Point(groupBox.Location.X, 516);
             }
        }

        /// <summary>
        /// Acts only on the focused cell. toDefault picks the default parameter set; otherwise the
        /// set saved under the cell's ID is used. The values are applied to the sliders and the
        /// cell directly, without the demo-mode check or the save done by SetCellRecognParams.
        /// </summary>
        void ResetParams(bool toDefault) {
            var cell = (CellRecognizedBase)_videoPanel.FocusedCell;

            if (cell == null || cell.IsEmpty) return;

            RecParams rp = null;
            if (toDefault)
                rp = OptionsRequester.GetRecParamsByDefault(_config);
            else
                rp = OptionsRequester.GetRecParams(_config, cell.ID);
            var pr = Recognizer.ConvertParam(rp);
            try {
                hScrollBarrZonethreshold.Value = (int)pr.ZoneThreshold;
            }
            catch (ArgumentOutOfRangeException) {
                hScrollBarrZonethreshold.Value = hScrollBarrZonethreshold.Minimum;
            }
            try {
                hScrollBarObjectthreshold.Value = (int)pr.CarThreshold;
            }
            catch (ArgumentOutOfRangeException) {
                hScrollBarObjectthreshold.Value = hScrollBarObjectthreshold.Minimum;
            }
            hScrollBarHorizontthreshold.Value = (int)pr.Thhorx;
            hScrollBarVerticalthreshold.Value = (int)pr.Thhory;
            hScrollBarBinarizationlevel.Value = (int)pr.Thbin;
            hScrollBarMinPlateW.Value = (int)pr.Min_Pipe_Size;
            hScrollBarMaxPlateW.Value = (int)pr.Max_Pipe_Size;
            // FPS and recognition interval come from the stored record rp, not from the converted
            // pr.
            hScrollBarFPS.Value = rp.fps;
            hScrollBarRecInterval.Value = rp.rec_interval;

            // Reads the same bit layout back: 1, 2 and 4 for the three plate sizes.
            CheckBoxNumberplateSize96x24.Checked = (pr.ZoneMode & 1) != 0;
            CheckBoxNumberplateSize128x32.Checked = (pr.ZoneMode & 2) != 0;
            CheckBoxNumberplateSize192x48.Checked = (pr.ZoneMode & 4) != 0;

            cell.SetRecParams(pr);
            cell.FPS = rp.fps;
            cell.RecInterval = rp.rec_interval;
        }

        /// <summary>
        /// Restore reloads the last saved parameters for the focused cell; Reset (below) loads the
        /// defaults.
        /// </summary>
        void buttonRestore_Click(object sender, EventArgs e) {
            ResetParams(false);
        }

        void buttonReset_Click(object sender, EventArgs e) {
            ResetParams(true);
        }
        #endregion 

        #region Создание и обработка картинки 
        public void onKeyDown(KeyEventArgs e) {
            _videoPanel.onKeyDown(e);
        }
        /// <summary>
        /// Cells may call this from worker threads; BeginInvoke queues the call on the UI thread
        /// without waiting. The angle arrives in hundredths, so 250 is shown as 2.5. A null
        /// binBytes clears both boxes and the image.
        /// </summary>
        void RecognizerControl_BitmapCallback(byte[] binBytes, int angle, int symbolHeight) {
            if (this.InvokeRequired) {
                BitmapHandler d = new BitmapHandler(RecognizerControl_BitmapCallback);
                BeginInvoke(d, new object[] { binBytes, angle, symbolHeight });
                return;
            }
            Bitmap b = null;
            if (binBytes == null) {
                textBoxAngle.Text = null;
                textBoxSymbolHeight.Text = null;
            }
            else {
                textBoxAngle.Text = String.Format("{0:G}", angle / 100.0);
                textBoxSymbolHeight.Text = String.Format("{0}", symbolHeight);
                b = Recognizer.CreateBinBitmap(binBytes);
            }
            try {
            	// The old bitmap is disposed only after the PictureBox holds the new one, so it is
            	// never painted after disposal. Errors are logged, not rethrown.
            	var oldImage = pictureBoxCarN.Image;
            	pictureBoxCarN.Image = b;
            	if (oldImage != null)
            		oldImage.Dispose();
            }
            catch (Exception ex) {
            	Log.AddLog(ex);
            }
        }
        #endregion

        #region Динамическое создание ячеек

        /// <summary>
        /// Override point reached through the panel's EditChannelAlert event with the index of the
        /// channel to edit.
        /// </summary>
        protected virtual void OnEditChannelAlert(int channelIndex) {
        }

        void _videoPanel_EditChannelAlert(int channelIndex) {
            OnEditChannelAlert(channelIndex);
        }
        #endregion
    }
}
