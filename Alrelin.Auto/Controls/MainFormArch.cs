/*
 * Drives archive analysis of recorded video. An ArchiveControlPanel in the base form's extra panel
 * collects channels and a time range, and the player replays that range while alerts are gathered
 * for manual correction. SetMode runs a cycle: ChannelChoose, then Start, then Stop, which returns
 * to ChannelChoose when no alerts remain. Player events feed the panel's clock and end a run. The
 * _onStop flag is shared by SetMode, the player's stop handler and OnExitInic, so that a stop the
 * form itself triggers is not handled a second time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.BL;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Channels;
using Alrelin.Common;
using Alrelin.DominationWrapper;
using Alrelin.AppFramework.Installation;
using Alrelin.Auto.Controls.Archive;

namespace Alrelin.Auto.Controls
{
  public class MainFormArch : FormMainBase, IMainForm
  {
    private MenuItem menuItem1;
    private MainMenu mainMenu;
    private MenuItem menuItemExit;
    private MenuItem menuItemChangeMode;
    private MenuItem menuItem5;
    private MenuItem menuItem2;
    private MenuItem menuItem4;
    private MenuItem menuItem6;
    private MenuItem menuItemHelp;
    private MenuItem menuItem7;
    private MenuItem menuItem8;
    private MenuItem menuItem9;

    /// <summary>
    /// Created in the constructor and used by almost every handler, so it is never null after
    /// construction.
    /// </summary>
    private Archive.ArchiveControlPanel _stControl;
    private DateTime _stopTime;
    private IPlayer _player;
    /// <summary>
    /// True while a stop is being handled or the form is exiting; _player_PlayStoped returns at
    /// once while it is set.
    /// </summary>
    private bool _onStop;

    #region Constants
    const string TEXT_ITEM_WORKING_MODE = "Рабочий режим";
    const string TEXT_ITEM_ADJ_MODE = "Режим настройки";
    #endregion
    public MainFormArch()
      :base(false)
    {
      InitializeComponent();
      // The panel gets delegates rather than values, so it reads the chosen channels and the
      // player position whenever it needs them.
      _stControl = new Archive.ArchiveControlPanel(base.GetChoosenChannels, GetCurrentPlayerTime);
      _stControl.ExportEvent += SetMode;
      _stControl.TimeFocused += _stControl_TimeFocused;
      _stControl.Dock = DockStyle.Fill;

      base.AdditionalMainPanel.Visible = true;
      // Sizes the host panel to the control's designed height, because docking Fill alone would
      // not give the panel a height.
      base.AdditionalMainPanel.Height = _stControl.Height;
      base.AdditionalMainPanel.Controls.Add((Control)_stControl);

      base.ButtonsVisible = false;

      Text = Alrelin.AppFramework.App.Name;
      _onStop = false;
    }

    public override void ChannelControlPlaced(ChannelsControl control)
    {
      _stControl.AddChannelControl(control);
    }

    #region InitializeComponent
    /// <summary>
    /// Designer-built menu; the debug submenu that opens and closes the virtual view is created
    /// with Visible set to false.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFormArch));
      this.mainMenu = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItemChangeMode = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.menuItemExit = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.menuItemHelp = new System.Windows.Forms.MenuItem();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.menuItem6 = new System.Windows.Forms.MenuItem();
      this.menuItem9 = new System.Windows.Forms.MenuItem();
      this.menuItem7 = new System.Windows.Forms.MenuItem();
      this.menuItem8 = new System.Windows.Forms.MenuItem();
      this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2,
            this.menuItem9});
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemChangeMode,
            this.menuItem5,
            this.menuItemExit});
      this.menuItem1.Text = "Программа";
      this.menuItemChangeMode.Index = 0;
      this.menuItemChangeMode.Text = "Рабочий режим";
      this.menuItemChangeMode.Click += new System.EventHandler(this.menuItemChangeMode_Click);
      this.menuItem5.Index = 1;
      this.menuItem5.Text = "-";
      this.menuItemExit.Index = 2;
      this.menuItemExit.Text = "Завершение работы";
      this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
      this.menuItem2.Index = 1;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHelp,
            this.menuItem4,
            this.menuItem6});
      this.menuItem2.Text = "Помощь";
      this.menuItemHelp.Index = 0;
      this.menuItemHelp.Text = "Вызов справки";
      this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
      this.menuItem4.Index = 1;
      this.menuItem4.Text = "-";
      this.menuItem6.Index = 2;
      this.menuItem6.Text = "О программе";
      this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
      this.menuItem9.Index = 2;
      this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem7,
            this.menuItem8});
      this.menuItem9.Text = "Отладка";
      this.menuItem9.Visible = false;
      this.menuItem7.Index = 0;
      this.menuItem7.Text = "Открыть Domination";
      this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
      this.menuItem8.Index = 1;
      this.menuItem8.Text = "Закрыть Domination";
      this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(984, 705);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu;
      this.Name = "MainFormArch";
      this.Text = "MainFormArch";

    }


    #endregion

    public override bool LoadUser()
    {
      // Login succeeds only when the authorisation dialog returns OK; Cancel or closing the dialog
      // makes this return false.
      using (FormDAAuthorisation f = new  FormDAAuthorisation(true))
      {
        return DialogResult.OK == f.ShowDialog();
      }
    }

    public override void OnSuccessInicialize()
    {
      // The player exists only from here on; GetCurrentPlayerTime and OnExitInic check it for null
      // because they can run earlier.
      _player = GetPlayer();
      _player.PlayTimeChanged += _player_PlayTimeChanged;
      _player.AutomaticStop += _player_PlayStoped;

      OpenVirtualView();
      SetMode(Mode.ChannelChoose);

    }

    public override Form GetLogotipForm()
    {
      return new DominationHeadForm(_serverConfig.LoadingServerImg);
    }

    /// <summary>
    /// Closes the main form instead of hiding it, and returns false so the base class does not also
    /// hide it to the tray.
    /// </summary>
    public override bool MayHideToTray()
    {
      CloseMainForm(false);
      return false;
    }
    public override bool OnHideToTrey()
    {
      base.CloseMainForm(false);
      return false;
    }

    public override void OnChangeWorkingMode(bool isNowWorkingMode)
    {
      // The menu item names the mode the user would switch to, so in working mode it shows the
      // adjustment-mode label.
      menuItemChangeMode.Text = isNowWorkingMode ? TEXT_ITEM_ADJ_MODE : TEXT_ITEM_WORKING_MODE;
    }

    public override bool RealtimeView
    {
      get { return false; }
    }

    public override void OnExitInic()
    {
      // Set before StopPlay so that the player's own stop event during exit is ignored by
      // _player_PlayStoped.
      _onStop = true;

      if (_player != null)
        _player.StopPlay();
    }

    public override void OnViewChanged()
    {
      _stControl.OnChannelChange();
    }
    #region Events

    private void menuItemChangeMode_Click(object sender, EventArgs e)
    {
      base.ChangeMode();
    }

    private void menuItemExit_Click(object sender, EventArgs e)
    {
      if (AlertDispather.Instance.AlertsExists())
      {
        if (System.Windows.Forms.DialogResult.Yes != MessageBox.Show(
        "Есть события, требующие ручного редактирования, все равно завершить работу программы?",
        Alrelin.AppFramework.App.Name,
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Warning))
          return;
      }

      CloseMainForm(false);
    }

    private void SetMode(Mode mode)
    {
      // The panel's export event can arrive on another thread. BeginInvoke reposts the call to the
      // UI thread and returns at once, so the mode has not changed yet when this call returns.
      if (InvokeRequired)
      {
        Archive.ArchiveControlPanel.ExportEventHandler d = SetMode;
        BeginInvoke(d, new object[] { mode });
      }
      else
      {
        switch (mode)
        {
          case Mode.ChannelChoose:
            // Yes keeps the alerts for later, No discards them from memory, and Cancel leaves the
            // mode unchanged.
            if (IsAlertExists())
            {
              DialogResult res =
                MessageBox.Show(
                  "Есть события, требующие ручного редактирования. Каналы, на которых есть данные события, обозначены желтой мигающей рамкой, для перехода к редактированию неоходимо произвести на соответствующей ячейке двойной щелчек.\r\n\r\nВы переходите в режим выбора каналов. Оставить события, нуждающиеся в редактировании, в памяти?\r\nНажмите \"Да\", если вы планируете редактировать эти события позднее в текущей сессии.\r\nНажмите \"Нет\", чтобы снять пометку с события \"Нуждающееся в редактировании\"\r\nНажмите \"Отмена\", чтобы остаться в режиме ручного редактирования.",
                    Alrelin.AppFramework.App.Name,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);
              switch (res)
              {
                case DialogResult.Cancel:
                  return;

                case DialogResult.No:
                  // Answering No to the second question also wipes the alerts from the database.
                  // Answering Yes keeps them stored there, while Clear still empties them from
                  // memory.
                  if (DialogResult.No ==
                    MessageBox.Show(
                      string.Format(
                        "Занести эти события в базу данных как \"Нуждающиеся в редактировании\"? Редактирование будет доступно в программе \"{0}\".",
                        "Domination АВТО Сервер"),
                      Alrelin.AppFramework.App.Name,
                      MessageBoxButtons.YesNo,
                      MessageBoxIcon.Warning))
                    AlertDispather.Instance.ClearDatabase();

                  AlertDispather.Instance.Clear();
                  break;
                default:
                  break;
              }
            }
            // Alert pop-ups stay suppressed while channels are chosen and during a run; only the
            // Stop branch turns them back on.
            AlertDispather.Instance.SilentMode = true;

            _stControl.RepaintSettedDate();
            base.OpenVirtualView();
            _stControl.State = Mode.ChannelChoose;
            _stControl.ChanelPanelVisible = true;
            _stopTime = DateTime.MaxValue;
            break;
          case Mode.Start:
            DateTime startvideo = _stControl.StartTime;
            DateTime stopVideo = _stControl.StopTime;

            // Equal times are rejected too, so a range from 10:00 to 10:00 never starts the
            // player.
            if (startvideo >= stopVideo)
            {
              MessageBox.Show("Начальное время должно быть меньше конечного", Alrelin.AppFramework.App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
              return;
            }

            if (base.TryToStartRecognize())
            {
              int playMode;
              if (MessageBox.Show(
                "Работать в автоматическом режиме?\r\n\r\nДа - программа с максимальной скоростью обрабатывает архив\r\nНет - каждый новый автомобиль корректируется вручную",
                Alrelin.AppFramework.App.Name,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.Yes)
              {
                // Automatic mode (playMode 0) either keeps only alerts for cars that were missed,
                // or disables alerts completely.
                if (MessageBox.Show(
                  "Запоминать проехавшие автомобили для возможности последующего ручного редактирования?",
                  Alrelin.AppFramework.App.Name,
                  MessageBoxButtons.YesNo,
                  MessageBoxIcon.Warning) == DialogResult.Yes)
                    AlertDispather.Instance.SetUpAllStatuses(CorrectionStatus.MissingsAlertOnly);
                else
                    AlertDispather.Instance.SetUpAllStatuses(CorrectionStatus.Disallow);

                Alrelin.BL.BD.DBCarDispatcher.BufferizationTime = Alrelin.BL.BD.DCRServerOptions.BufferizationTime;
                playMode = 0;
              }
              else
              {
                  // Manual mode (playMode 1) corrects each car in real time. It keeps the current
                  // buffering time but falls back to 20 when none has been set.
                  if (Alrelin.BL.BD.DBCarDispatcher.BufferizationTime == 0)
                      Alrelin.BL.BD.DBCarDispatcher.BufferizationTime = 20;

                AlertDispather.Instance.SetUpAllStatuses(CorrectionStatus.Realtime); playMode = 1;
              }
              AlertDispather.Instance.SilentMode = true;
              AlertDispather.Instance.BeginStatisticsCounting();
              // Cleared just before StartPlay, so a stop event from this run is handled again.
              _onStop = false;
              _player.StartPlay(playMode, startvideo, stopVideo);
              _stControl.State = Mode.Start;
              _stopTime = stopVideo;
              menuItemChangeMode.Enabled = true;
              _stControl.ChanelPanelVisible = false;
            }
            break;
          case Mode.Stop:
            _stControl.State = Mode.Stop;
            bool oldOnStop = _onStop;
            _onStop = true;
            try
            {
              _player.StopPlay();
            }
            finally
            {
              // Restores the flag captured before StopPlay, so a stop raised by the player inside
              // StopPlay is ignored and the caller's state is not left set; when called from
              // _player_PlayStoped the flag stays true until that handler's finally clears it.
              _onStop = oldOnStop;
            }

            menuItemChangeMode.Enabled = false;
            _stControl.ChanelPanelVisible = false;
            FlushDatabase();
            // Statistics is checked for null because a stop can come without a run having started
            // counting.
            if (AlertDispather.Instance.Statistics != null)
            {
              string s = AlertDispather.Instance.Statistics.ToString();
              if (IsAlertExists())
              {
                // Silent mode is turned off only here, so the flagged cells can raise alerts while
                // the form stays in Stop for editing.
                AlertDispather.Instance.SilentMode = false;
                MessageBox.Show(string.Format(
                  "Распознавание окончено. {0}\r\nЕсть события, требующие ручного редактирования. События обозначены желтой мигающей рамкой, вы можете перейти к их редактированию с помощью двойного щелчка на соответствующей ячейке.",
                  s),
                  Alrelin.AppFramework.App.Name,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Information);
              }
              else
              {
                MessageBox.Show(
                  string.Format("Анализ архива завершен. {0}\r\nСобытий, нуждающихся в ручном редактировании, нет.", s),
                  Alrelin.AppFramework.App.Name,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Information);

                // With no alerts left, the cycle returns straight to channel selection.
                SetMode(Mode.ChannelChoose);
              }
            }
            break;
          default:
            throw new Exception("Неизвестный Mode");
        }
      }
    }

    private bool IsAlertExists()
    {
      // Alerts count only when correction is not disabled, and only on the currently chosen
      // channels.
      return (AlertDispather.Instance.GeneralStatus != CorrectionStatus.Disallow && AlertDispather.Instance.AlertsExists(GetChoosenChannels()));
    }
    private void _stControl_TimeFocused(DateTime time)
    {
      // Ignores a time whose date equals DateTime.MinValue's date, meaning no date has been set.
      if (time.Date == DateTime.MinValue)
        return;

      // Seeking is allowed only while channels are being chosen, so a running playback is never
      // moved.
      if (_stControl.State == Mode.ChannelChoose)
      {
        _player.PlayerTime = time;
      }
    }
    #endregion

    private void menuItemHelp_Click(object sender, EventArgs e)
    {
      Help.ShowHelp(this, GuideInstaller.InternalHelpName);
    }

    private void menuItem6_Click(object sender, EventArgs e)
    {
      // Alerts are blocked while the About dialog is open, and the earlier setting is put back
      // afterwards.
      var block = Alrelin.BL.BD.DCRServerOptions.AlertBlock;
      Alrelin.BL.BD.DCRServerOptions.AlertBlock = true;

      CloseAllForm();
      using (AboutForm f = new AboutForm())
      {
        f.ShowDialog();
      }
      Alrelin.BL.BD.DCRServerOptions.AlertBlock = block;
    }

    private void menuItem7_Click(object sender, EventArgs e)
    {
      OpenVirtualView();
    }

    private void menuItem8_Click(object sender, EventArgs e)
    {
      CloseVirtualView();
    }

    void _player_PlayTimeChanged(DateTime time)
    {
      _stControl.SetTime(time);
    }

    void _player_PlayStoped(DateTime time, bool disconnected)
    {
      // Stops started by SetMode(Stop) or by exit set _onStop first, so this handler runs only for
      // stops the player starts itself, such as reaching the end or losing a server.
      if (_onStop)
        return;
      _onStop = true;
      try
      {
        if (disconnected)
        {
          MessageBox.Show(
            string.Format("Анализ остановлен, т.к. связь с одним или несколькими серверами прервалась.\r\n\r\nПри необходимости дальнейшего анализа, убедитесь, что сервера подключены и заново запустите анализ."),
            Alrelin.AppFramework.App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
          // After a disconnect, the start time is moved to the point where playback stopped, so a
          // restart continues from there.
          _stControl.StartTime = time;
        }

        _stControl.SetTime(time);

        SetMode(Mode.Stop);

        base.Redraw();
      }
      finally
      {
        _onStop = false;
      }

    }


    /// <summary>
    /// Returns DateTime.Now until OnSuccessInicialize has created the player.
    /// </summary>
    DateTime GetCurrentPlayerTime()
    {
      if (_player != null)
        return _player.PlayerTime;
      return DateTime.Now;
    }


  }
}
