/*
 * Raises, for an SDK command, the user event that belongs to a macro named by caption, and sends
 * exactly one reply. выполнить subscribes to both list events, requests the macros and events, and
 * starts a 10-second timer. Each handler unsubscribes itself, stores its list and checks whether
 * both lists are in. Once both are present, the timer is stopped and disposed, and the event of
 * macro type whose macro id matches the first macro with that caption is raised if the server's
 * access level allows it. If the timer fires first, both subscriptions are dropped and IP_ERROR_48
 * is sent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using Clients;
using packetParser;
using Timer = System.Windows.Forms.Timer;

namespace ВидеоКлиент.Логика
{
  public class МеханизмВыполненияСобытияПоИмениМакроса
  {
    ЛогикаSDKСоединения логикаSDKСоединения;
    Сервер сервер;
    IEnumerable<packetParser.SMacrosHeader> macrosList;
    IEnumerable<packetParser.SEvent> eventsList;
    string имяМакроса;
    Timer таймер;

    public МеханизмВыполненияСобытияПоИмениМакроса(ЛогикаSDKСоединения логикаSDKСоединения, Сервер сервер, string имяМакроса)
    {
      this.логикаSDKСоединения = логикаSDKСоединения;
      this.сервер = сервер;
      this.имяМакроса = имяМакроса;
    }

    public void выполнить()
    {
      таймер = new Timer();
      таймер.Tick += таймер_Tick;
      таймер.Interval = 10000;

      // пытаемся получить данные по макросам и отбираем в этих данных нужный макрос
      // потом ищем событие по типу этого макроса; потом вызываем событие на сервере.
      macrosList = null;
      // Null marks a list that has not arrived yet; проверитьПолучениеОбоихСписков relies on this.
      eventsList = null;
      сервер.ПолучилиСписокМакросов += сервер_ПолучилиСписокМакросов;
      сервер.ПолучилиСписокСобытий += сервер_ПолучилиСписокСобытий;

      сервер.получитьСписокМакросов();
      сервер.получитьСписокСобытий();

      таймер.Start();
    }

    private void сервер_ПолучилиСписокМакросов(TControlClient sender, IEnumerable<packetParser.SMacrosHeader> macrosList)
    {
      сервер.ПолучилиСписокМакросов -= сервер_ПолучилиСписокМакросов;
      this.macrosList = macrosList;
      проверитьПолучениеОбоихСписков();
    }

    private void сервер_ПолучилиСписокСобытий(TControlClient sender, IEnumerable<packetParser.SEvent> eventsList)
    {
      сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
      this.eventsList = eventsList;
      проверитьПолучениеОбоихСписков();
    }

    private void проверитьПолучениеОбоихСписков()
    {
      // Whichever list arrives first just waits for the other.
      if (eventsList == null || macrosList == null)
        return;

      таймер.Stop();
      таймер.Tick -= таймер_Tick;
      таймер.Dispose();

      //находим макрос по имени, затем событие по типу макроса
      foreach (SMacrosHeader m in macrosList)
        if (m.caption == имяМакроса)
        {
          // Only the first macro with a matching caption is searched.
          foreach (SEvent e in eventsList)
            if ((EEventType)e.et == EEventType.LOG_EV_Macros && e.macros_id == m.macros_id)
            {
              //проверка уровень доступа
              if (e.access > сервер.Уровень_доступа)
              {
                SendReply(ErrorCodes.IP_ERROR_44);
                return;
              }
              
              сервер.вызватьСобытие(e.event_arg);
              SendReply(ErrorCodes.IP_ERROR_OK);
              return;
            }
          // The macro exists, but no macro-type event refers to its id.
          SendReply(ErrorCodes.IP_ERROR_47);
          return;
        }

      // No macro has this caption.
      SendReply(ErrorCodes.IP_ERROR_46);
    }

    void SendReply(ErrorCodes errorCode)
    {
      // Every outcome replies under the same command type, with the server host as its argument.
      логикаSDKСоединения.SendReply((byte)commandTypes.SDK_COMMAND_RAISEUSEREVENTBYMACROSNAME, "args=" + сервер.Host, errorCode);
    }

    private void таймер_Tick(object sender, EventArgs e)
    {
      таймер.Stop();
      таймер.Tick -= таймер_Tick;
      таймер.Dispose();
      сервер.ПолучилиСписокМакросов -= сервер_ПолучилиСписокМакросов;
      сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;

      SendReply(ErrorCodes.IP_ERROR_48);
    }
  }
}
