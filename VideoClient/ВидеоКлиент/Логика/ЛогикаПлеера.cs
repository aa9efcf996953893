/*
 * Ties a playback panel, its calendar, a slider and the export date pickers to a player listener
 * that reports a time index and, per player, the days with records and the records of one day. Day
 * lists fill the calendar's valid days and choose which day to request. A day's records become
 * slider markers, and comparing the new date with былПоследнийДень decides whether the slider
 * jumps to the day's start or end. Time changes from the listener are moved onto the
 * synchronizeInvoke thread, placed on the slider and raised as СменаВремени, and slider drags
 * raise it as well. A second marker layer for a selected tree object is redrawn through a
 * throttled action, using each record's camera, audio or IO masks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using Clients;
using CommonControls.Interfaces;
using commonUtils;
using packetParser;
using vi;

namespace ВидеоКлиент.Логика
{
  public class ЛогикаПлеера
  {
    private IPlayerListener playerListener;
    private IПанельПроигрывателя панельПроигрывателя;
    private Ползунок ползунок;
    private ExportPanel панельЭкспорта;
    private ISynchronizeInvoke synchronizeInvoke;
    /// <summary>
    /// Time to restore when the next list of days arrives; MinValue means nothing is pending, and
    /// полученСписокДнейСЗаписями sets it back to MinValue once it has been used.
    /// </summary>
    private DateTime времяПоследнейПросматриваемойЗаписи = DateTime.MinValue;
    /// <summary>
    /// When false, полученСписокДняСЗаписями neither moves the slider nor shows the time; opening
    /// the calendar turns it back on.
    /// </summary>
    private bool включенМеханизмПереходаКПоследнейЗаписи = true;
    /// <summary>
    /// Date of the day last shown; MaxValue means no day has been shown yet, so the next comparison
    /// in переставитьБегунокВСоответствииСБывшимПоследнимДнём yields вКонец, since no date is later
    /// than MaxValue.
    /// </summary>
    private DateTime былПоследнийДень = DateTime.MaxValue;
    /// <summary>
    /// Calls to показатьРаскраску2Для go through this wrapper, built with 100 ms and 500 ms spans
    /// and synchronizeInvoke, rather than redrawing directly.
    /// </summary>
    FrequentlyDoingAction<IОбъектВДереве> показатьРаскраску2ДляAction;
    private bool _autoplay;

    public delegate void СменаВремениHandler(DateTime time);
    public event СменаВремениHandler СменаВремени;

    public delegate void ReadyToPlayHandler(bool ready);
    public event ReadyToPlayHandler ReadyToPlay;

    
    public ЛогикаПлеера(IPlayerListener playerListener, IПанельПроигрывателя панельПроигрывателя, Ползунок ползунок, ExportPanel панельЭкспорта, ISynchronizeInvoke synchronizeInvoke)
    {
      this.synchronizeInvoke = synchronizeInvoke;
      this.playerListener = playerListener;
      this.панельПроигрывателя = панельПроигрывателя;
      this.ползунок = ползунок;
      this.панельЭкспорта = панельЭкспорта;

      панельПроигрывателя.Календарь.КалендарикРаскрыт += this.календарь_КалендарикРаскрыт;
      панельПроигрывателя.Календарь.ВыборДня += this.выборДня;
      // Both slider events share one handler, so the shown time follows the thumb while the button
      // is still held.
      ползунок.ПеремещениеБегунка += this.ползунок_ПеремещениеБегунка;
      ползунок.ПеремещениеБегункаБезОтпусканияКнопки += this.ползунок_ПеремещениеБегунка;

      playerListener.TimeChanged += playerListener_TimeChanged;

      показатьРаскраску2ДляAction = new FrequentlyDoingAction<IОбъектВДереве>(
        TimeSpan.FromMilliseconds(100),
        TimeSpan.FromMilliseconds(500),
        this.показатьРаскраску2ДляInternal,
        synchronizeInvoke);
    }

    void playerListener_TimeChanged(uint index)
    {
      // TimeChanged may arrive on another thread; the handler posts itself to the
      // synchronizeInvoke thread and returns, so the slider is only touched on that thread.
      if (synchronizeInvoke.InvokeRequired)
      {
        synchronizeInvoke.BeginInvoke(new Action<uint>(playerListener_TimeChanged), new object[] { index });
        return;
      }

      переместитьБегунокИПоказатьВремя(index);
    }

    #region Properties

    public event ChangePlayDirectionHandler СменаНаправления
    {
      add
      {
        playerListener.ChangePlayDirection += value;
      }
      remove
      {
        playerListener.ChangePlayDirection -= value;
      }
    }

    public bool Autoplay
    {
      get { return _autoplay; }
      set { _autoplay = value; }
    }

    #endregion

    public void Init(DateTime времяПоследнейПросматриваемойЗаписи)
    {
      // Autoplay is reset on each Init. A MinValue argument keeps any time already stored instead
      // of clearing it.
      Autoplay = false;

      ползунок.Init();
      панельПроигрывателя.Init();

      if (времяПоследнейПросматриваемойЗаписи == DateTime.MinValue)
        return;

      this.времяПоследнейПросматриваемойЗаписи = времяПоследнейПросматриваемойЗаписи;
    }

    /// <summary>
    /// Возвращает текущее время TDFiles последнего просматриваемого файла
    /// </summary>
    public DateTime ВремяПоследнейПросматриваемойЗаписи
    {
      get
      {
        // With no date chosen in the calendar there is no current record, so MinValue is returned
        // instead of the slider time.
        if (панельПроигрывателя.Календарь.Дата == DateTime.MinValue)
          return DateTime.MinValue;
        return ползунок.Время;
      }
    }


    public void переместитьБегунокИПоказатьВремя(uint index)
    {
      // Nothing is done if the slider already stands on this index or the listener has no players.
      if (ползунок.ВремяIdx == index || playerListener.IsEmpty)
        return;
      //установка времени
      DateTime dateTime = ВремяConverter.timeIndex2time((int)index);
      //проверка - не вышли ли за пределы текущего дня?
      if (dateTime.Date != панельПроигрывателя.Календарь.Дата)
      {
        // When the index falls on another day, that day's list is requested. Storing its date in
        // былПоследнийДень makes the later comparison treat it as the same day, so the slider is
        // not thrown to the day's start or end.
        playerListener.GetDayList(ВремяConverter.date2dayIndex(dateTime.Date));
        панельПроигрывателя.перешлиНаДругойДень(dateTime.Date);
        былПоследнийДень = dateTime.Date;
      }

      ползунок.установитьНаВремя(dateTime);
      this.OnСменаВремени(dateTime);
    }

    public bool ВключенМеханизмПереходаКПоследнейЗаписи
    {
      set
      {
        включенМеханизмПереходаКПоследнейЗаписи = value;
      }
    }

    private void календарь_КалендарикРаскрыт(object sender, EventArgs e)
    {
      // Along with the stored date, playback stops and the jump mechanism is re-enabled, so the
      // day picked next is placed relative to this date: a later day goes to the start, an earlier
      // one to the end.
      былПоследнийДень = панельПроигрывателя.Календарь.Дата; // для сохранения во избежание автоматического перемещения бегунка
      панельПроигрывателя.stop();
      включенМеханизмПереходаКПоследнейЗаписи = true;
    }

    /// <summary>
    /// Смена даты пересоздаёт список записей для воспроизведения за день.
    /// </summary>
    public void выборДня(DateTime дата)
    {
      // Playback, the client list and all markers are cleared before the new day is loaded.
      панельПроигрывателя.stop();
      int day_index = ВремяConverter.date2dayIndex(дата);
      playerListener.FreeClientList();
      ползунок.убратьВсеМаркеры();
      ползунок.Дата = дата;
      // With no players, the view is reset and былПоследнийДень goes back to MaxValue; otherwise
      // the chosen day's list is requested by its day index.
      if (playerListener.IsEmpty)
      {
        ползунок.Refresh();
        панельПроигрывателя.очиститьВремя();
        панельПроигрывателя.Календарь.Init();
        былПоследнийДень = DateTime.MaxValue;
      }
      else
        playerListener.GetDayList(day_index);
    }

    private void OnСменаВремени(DateTime time)
    {
      if (СменаВремени != null)
        СменаВремени(time);
    }

    public void полученСписокДнейСЗаписями(Clients.IPlayer player)
    {
      // Restores a pending time. Setting былПоследнийДень to the same date makes the following
      // day-list handling leave the slider where it was put, and the listener is rewound to that
      // time.
      if (времяПоследнейПросматриваемойЗаписи != DateTime.MinValue)
      {
        былПоследнийДень = времяПоследнейПросматриваемойЗаписи.Date;
        панельПроигрывателя.Календарь.ВыборДня -= выборДня; // отключаем обработчик события сменя даты в календарике -> не запрашиваем день в card reader
        панельПроигрывателя.Календарь.Дата = времяПоследнейПросматриваемойЗаписи.Date;
        панельПроигрывателя.Календарь.ВыборДня += выборДня; // включаем обработчик события сменя даты в календарике
        ползунок.установитьНаВремя(времяПоследнейПросматриваемойЗаписи);
        панельПроигрывателя.ПоказатьВремя(времяПоследнейПросматриваемойЗаписи);
        playerListener.Rewind(ВремяConverter.time2timeIndex(времяПоследнейПросматриваемойЗаписи));
        времяПоследнейПросматриваемойЗаписи = DateTime.MinValue;
      }

      // Days from all players are merged without duplicates. The flag stays true only if no player
      // lists the calendar's date and none is still waiting for data; once false, it stays false
      // for the remaining players.
      ArrayList days = new ArrayList();
      bool day_fromdaylistnotfound = true;
      foreach (Clients.IPlayer p in playerListener.Players)
      {
        using (ReadLock.Lock(p.DaysList.Lock))
        {
          foreach (StorageItemRecord dr in p.DaysList)
          {
            DateTime date = ВремяConverter.dayIndex2Date(dr.Index);
            if (!days.Contains(date))
              days.Add(date);

            if (date == панельПроигрывателя.Календарь.Дата)
              day_fromdaylistnotfound = false;
          }

          if (day_fromdaylistnotfound && p.DaysList.ОжидаемПриходДанных)
            day_fromdaylistnotfound = false;
        }
      }

      // With no calendar date chosen, a day must be picked by the fallback below.
      if (панельПроигрывателя.Календарь.Дата == DateTime.MinValue)
        day_fromdaylistnotfound = true;

      // Fallback: the calendar, slider and былПоследнийДень are reset before a day is chosen.
      if (day_fromdaylistnotfound)
      {
        панельПроигрывателя.Календарь.Init();
        былПоследнийДень = DateTime.MaxValue;
        ползунок.Init();
      }

      // One sorted array feeds the calendar and both export pickers, so they all offer the same
      // days.
      days.Sort();
      DateTime[] temp = (DateTime[])days.ToArray(typeof(System.DateTime));
      панельПроигрывателя.Календарь.ПравильныеДни = temp;
      панельЭкспорта.StartDate.ПравильныеДни = temp;
      панельЭкспорта.EndDate.ПравильныеДни = temp;

      if (days.Count > 0)
      {
        if (day_fromdaylistnotfound)
        {
          // Takes the latest day not after today, starting from the earliest. For example, days 1,
          // 5 and 9 with today on day 7 gives day 5. If every day is after today, days[0] is kept.
          DateTime lastDay = (DateTime)days[0];
          //найти самый последний день
          foreach (DateTime dt in days)
            if (dt > lastDay)
              if (dt <= DateTime.Now.Date)
                lastDay = dt;
          панельПроигрывателя.Календарь.Дата = lastDay;
          панельЭкспорта.StartDate.Дата = lastDay;
          панельЭкспорта.EndDate.Дата = lastDay;
          // A null player gets no day request, although the calendar and pickers are still set.
          if (player != null)
            player.GetDayList(ВремяConverter.date2dayIndex(lastDay));
        }
        else
        {
          if (player != null)
            player.GetDayList(ВремяConverter.date2dayIndex(панельПроигрывателя.Календарь.Дата));
        }
      }
      else
      {
        // No player has any day, so the slider and shown time are cleared.
        ползунок.Init();
        панельПроигрывателя.очиститьВремя();
      }
    }

    public void полученСписокДняСЗаписями(Clients.IPlayer player, IОбъектВДереве выбранныйОбъект)
    {
      ползунок.убратьВсеМаркеры();
      // Ends up as the earliest of the players' latest record times. For example, if one player's
      // last record starts at 18:00 and another's at 20:00, the result is 18:00. MaxValue means no
      // player had records.
      DateTime lastDayRecord = DateTime.MaxValue;
        foreach (Clients.IPlayer p in playerListener.Players)
        {
          // The audio bit counts as analytics only on servers whose version supports video
          // analytics.
          bool supportAnalytics = p.Version.SupportVideoAnalitics;
          DateTime plLastDayRecord = DateTime.MinValue;
          using (ReadLock.Lock(p.DayList.Lock))
          {
            foreach (StorageItemRecord dr in p.DayList)
            {
              ползунок.добавитьМаркер(StorageItemRecordToRecordPiece(dr, dr.MotionMask != 0, dr.AlarmMask != 0, supportAnalytics && dr.AudioMask != 0));
              DateTime time = ВремяConverter.timeIndex2time(dr.Index);
              ползунок.Дата = time.Date;
              if (time > plLastDayRecord)
                plLastDayRecord = time;
            }
          }
          if (plLastDayRecord != DateTime.MinValue && plLastDayRecord < lastDayRecord)
            lastDayRecord = plLastDayRecord;
        }

        // The second layer is redrawn after the main markers are rebuilt.
        if (выбранныйОбъект != null)
          показатьРаскраску2Для(выбранныйОбъект);

        ползунок.Refresh();

      if (включенМеханизмПереходаКПоследнейЗаписи)
      {
        Ползунок.ПозицияType позицию = Ползунок.ПозицияType.неИзменять;
        // The slider is only repositioned when the given player has records for the day.
        if (player != null && player.DayList.Count > 0)
        {
          // From a day shown before (not a view's first list) the players go with the slider to the new day's
          // records, so ► and ◄ play from the time shown.
          bool деньБылПоказан = былПоследнийДень != DateTime.MaxValue;
          // This call also stores the calendar's date in былПоследнийДень, whichever position it
          // returns.
          позицию = переставитьБегунокВСоответствииСБывшимПоследнимДнём(панельПроигрывателя.Календарь.Дата);
          ползунок.передвинуть(позицию);
          if (деньБылПоказан && позицию != Ползунок.ПозицияType.неИзменять)
            playerListener.Rewind(ВремяConverter.time2timeIndex(ползунок.Время));
        }
        if (lastDayRecord != DateTime.MaxValue)
        {
          // Applies when the slider was sent to, or already stands at, the end of the day.
          if (позицию == Ползунок.ПозицияType.вКонец || ползунок.СтоимВКонце)
          {
            if (playerListener.Direction == PlayDirection.Backward &&
              //если еще нет начавшегося проигрывания, то можно передвинуть бегунок,
              //иначе нельзя, т.к. оно собьется и начнет идти с другого места
              !playerListener.БылиВоспроизведения)
            {
              ползунок.промотатьНаВремя(lastDayRecord.TimeOfDay);
            }
          }
        }
        панельПроигрывателя.ПоказатьВремя(ползунок.Время);
      }

      // ReadyToPlay is raised only with true; it is never raised with false.
      bool ready = playerListener.ReadyToPlay;
      if (ready && ReadyToPlay != null)
              ReadyToPlay(ready);
    }

    /// <summary>
    /// Определяем, как нужно переставить бегунок - вначало или в конец или оставить без изменений
    /// </summary>
    private Ползунок.ПозицияType переставитьБегунокВСоответствииСБывшимПоследнимДнём(DateTime последнийДень)
    {
      try
      {
        // The finally block records the new date on every path. For example, with day 5 stored,
        // day 6 gives вНачало, day 4 gives вКонец, and day 5 gives неИзменять.
        if (последнийДень == былПоследнийДень) //тот же день только перезапросили (видимо на сервере запись закончилась, влючается др. сервер)
          return Ползунок.ПозицияType.неИзменять;
        if (последнийДень > былПоследнийДень) //перешли на новый день -> передвигаем бегунок в начало
          return Ползунок.ПозицияType.вНачало;
        return Ползунок.ПозицияType.вКонец; //иначе в конец
      }
      finally
      {
        //запоминаем дату
        былПоследнийДень = последнийДень;
      }
    }

    /// <summary>
    /// Отображает записи линии с фильтром для объекта
    /// </summary>
    public void показатьРаскраску2Для(IОбъектВДереве obj)
    {
      показатьРаскраску2ДляAction.DoAction(obj);
    }

    private void показатьРаскраску2ДляInternal(IОбъектВДереве obj)
    {
      // Layer 2 is cleared first, and the finally block refreshes it even when an early return
      // leaves it empty.
      ползунок.убратьВсеМаркеры2();
      try
      {
        if (obj == null)
          return;

        // All type checks below work on the object's player counterpart.
        obj = obj.ОбъектВПлеере;

        // A camera with sound can draw its audio part, its video part, or both into the same
        // layer, depending on its two filters.
        if (obj is КамераСоЗвукомВПлеере)
        {
          КамераСоЗвукомВПлеере камераСЗвуком = (КамераСоЗвукомВПлеере)obj;
          if (камераСЗвуком.ФильтрЗвука != ФильтрПростойEnum.Ничего)
            this.нарисоватьРаскраску2(камераСЗвуком.ЗвукВПлеере);
          if (камераСЗвуком.ФильтрКамеры != ФильтрКамерыEnum.Ничего)
            this.нарисоватьРаскраску2((IВидеовход)камераСЗвуком);
        }
        else
        {
          // An object whose filter is empty draws nothing.
          if (obj is IОбъектСФильтром)
          {
            if (((IОбъектСФильтром)obj).ФильтрОбъекта.IsEmpty)
              return;
          }
          // A journal is checked on its own, outside the else chain below.
          if (obj is ЖурналВПлеере)
            this.нарисоватьРаскраску2((ЖурналВПлеере)obj);
          if (obj is IСерверПлеера)
            this.нарисоватьРаскраску2((IСерверПлеера)obj);
          else
            if (obj is IВидеовход)
              this.нарисоватьРаскраску2((IВидеовход)obj);
            else
              if (obj is ЗвукВПлеере)
                this.нарисоватьРаскраску2((ЗвукВПлеере)obj);
              else
                if (obj is IODevicesВПлеере)
                  this.нарисоватьРаскраску2((IODevicesВПлеере)obj);
                else
                  if (obj is ЛюбойКонтактВПлеере)
                    this.нарисоватьРаскраску2(((ЛюбойКонтактВПлеере)obj).IODevicesВПлеере);
                  else
                    if (obj is АдамВПлеере || obj is ВэрсВПлеере)
                      this.нарисоватьРаскраску2(((КонтроллерВПлеере)obj).IODevicesВПлеере);
                    else
                      if (obj is PinsВПлеере)
                        this.нарисоватьРаскраску2(((PinsВПлеере)obj).IODevicesВПлеере);
                      else
                        if (obj is ШлейфВПлеере)
                          this.нарисоватьРаскраску2(((ШлейфВПлеере)obj).IODevicesВПлеере);
        }
      }
      finally
      {
        ползунок.раскраска2_Refresh();
      }
    }

    private void нарисоватьРаскраску2(ЖурналВПлеере журналВПлеере)
    {
      // Records with bit 8 of MiscMask become markers; all other records are cut from layer 2.
      using (ReadLock.Lock(((Clients.IPlayer)((IСерверПлеера)журналВПлеере.Сервер).Плеер).DayList.Lock))
      {
        foreach (StorageItemRecord dr in ((Clients.IPlayer)((IСерверПлеера)журналВПлеере.Сервер).Плеер).DayList)
        {
          RecordPiece newRp = StorageItemRecordToRecordPiece(dr, false, false, false);
          if ((dr.MiscMask & 8) == 0)
            ползунок.отсечениеРаскраски2(newRp);
          else
            ползунок.добавитьМаркер2(newRp);
        }
      }
    }
    private void нарисоватьРаскраску2(IСерверПлеера серверПлеера)
    {
      bool supportAnalytics = серверПлеера.Версия.SupportVideoAnalitics;
      using (ReadLock.Lock(((Clients.IPlayer)серверПлеера.Плеер).DayList.Lock))
      {
        foreach (StorageItemRecord dr in ((Clients.IPlayer)серверПлеера.Плеер).DayList)
          ползунок.добавитьМаркер2(StorageItemRecordToRecordPiece(dr, dr.MotionMask != 0, dr.AlarmMask != 0, supportAnalytics && dr.AudioMask != 0));
      }
    }
    private void нарисоватьРаскраску2(IВидеовход камера)
    {
      // The camera's bit in the record masks. For example, camera number 3 gives mask 8. Records
      // with this bit in RecordMask are drawn, with priority taken from the same bit in the
      // motion, alarm and audio masks.
      uint IcameraMask = (uint)(1 << камера.ПорядковыйНомер);
      bool serverSupportedAnal = ((IСерверПлеера)камера.Сервер).Версия.SupportVideoAnalitics;

      using (ReadLock.Lock(((Clients.IPlayer)((IСерверПлеера)камера.Сервер).Плеер).DayList.Lock))
      {
        foreach (StorageItemRecord dr in ((Clients.IPlayer)((IСерверПлеера)камера.Сервер).Плеер).DayList)
        {
          bool камераДвижения = (dr.MotionMask & IcameraMask) != 0;
          bool камераТревоги = (dr.AlarmMask & IcameraMask) != 0;
          bool камераЗвука = serverSupportedAnal && (dr.AudioMask & IcameraMask) != 0;
          RecordPiece newRp = StorageItemRecordToRecordPiece(dr, камераДвижения, камераТревоги, камераЗвука);
          if ((dr.RecordMask & IcameraMask) == 0)
            ползунок.отсечениеРаскраски2(newRp);
          else
            ползунок.добавитьМаркер2(newRp);
        }
      }
    }
    private void нарисоватьРаскраску2(ЗвукВПлеере звук)
    {
      byte miscMask = 0; uint audioMask = 0;
      // Both masks come from the audio channel; a record is drawn if it matches either one.
      Clients.TPlayer.установитьМаскуДляЗвука(звук.AudioChannel, ref miscMask, ref audioMask);
      using (ReadLock.Lock(((Clients.IPlayer)((IСерверПлеера)звук.Сервер).Плеер).DayList.Lock))
      {
        foreach (StorageItemRecord dr in ((Clients.IPlayer)((IСерверПлеера)звук.Сервер).Плеер).DayList)
        {
          RecordPiece newRp = StorageItemRecordToRecordPiece(dr, false, false, false);
          if (((dr.MiscMask & miscMask) == 0) && ((dr.AudioMask & audioMask) == 0))
            ползунок.отсечениеРаскраски2(newRp);
          else
            ползунок.добавитьМаркер2(newRp);
        }
      }
    }
    private void нарисоватьРаскраску2(IODevicesВПлеере ioDevices)
    {
      using (ReadLock.Lock(((Clients.IPlayer)((IСерверПлеера)ioDevices.Сервер).Плеер).DayList.Lock))
      {
        foreach (StorageItemRecord dr in ((Clients.IPlayer)((IСерверПлеера)ioDevices.Сервер).Плеер).DayList)
        {
          RecordPiece newRp = StorageItemRecordToRecordPiece(dr, false, false, false);
          // Records with bit 4 of MiscMask become markers; all others are cut.
          if ((dr.MiscMask & 4) == 0)
            ползунок.отсечениеРаскраски2(newRp);
          else
            ползунок.добавитьМаркер2(newRp);
        }
      }
    }

    public static RecordPiece StorageItemRecordToRecordPiece(StorageItemRecord record, bool motion, bool alarm, bool analytic)
    {
      RecordPiece rp = new RecordPiece();
      // Start is in seconds since midnight of the record's time. For example, 01:02:03 gives 3723.
      rp.Start = (int)ВремяConverter.timeIndex2time(record.Index).TimeOfDay.TotalSeconds;
      rp.Duration = record.Duration;
      // Priority is 3 for analytics, 2 for alarm, 1 for motion and 0 otherwise; the highest flag
      // that is set wins.
      rp.Priority = (uint)(analytic ? 3 : alarm ? 2 : motion ? 1 : 0);
      return rp;
    }

    private void ползунок_ПеремещениеБегунка(object sender, ScrollEventArgs e)
    {
      панельПроигрывателя.ПоказатьВремя(ползунок.Время);
      OnСменаВремени(ползунок.Время);
    }
    public void OnMinimize()
    {
      панельПроигрывателя.stop();
    }
  }
}
