/*
 * Exports a server's configuration to an XML file through a chain of side dialogs: a save-file
 * dialog with an overwrite check, then a parameters dialog, then the export itself. The export
 * builds a new XmlDocument and writes the text settings through a per-setting callback. It then
 * asks the server for detector zones, macros and events; their replies arrive through event
 * handlers that fill shared XML nodes and set per-part completion flags. The export pumps the
 * message loop until every requested part is flagged complete or the wait limit passes, and only
 * then saves the file. Each handler unsubscribes itself once its part is complete, and a failure
 * unsubscribes all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using macros;
using packetParser;
using vi;
using ВидеоКлиент.utils;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{
  public class МеханизмЭкспорта
  {
    #region Константы

    public const string НАСТРОЙКИ_СЕРВЕРА = "настройкиСервера";
    /// <summary>
    /// Used as both the divisor and the limit in the wait loop, so the real wait is about eleven
    /// seconds rather than ten (see the loop check).
    /// </summary>
    private const int ТАЙМАУТ_ДЛЯ_ЭКСПОРТА = 10; // СЕК
    public const string НАСТРОЙКИ = "настройки";
    public const string ИМЯ = "имя";
    public const string ЗНАЧЕНИЕ = "значение";
    public const string НАСТРОЙКА = "настройка";
    public const string ЗОНЫ_ДЕТЕКТОРА = "зоныДетектора";
    public const string МАСКА = "маска";
    public const string ЗОНА = "Зона";
    public const string НОМЕР = "номер";
    public const string КАМЕРА = "камера";
    public const string МАКРОСЫ = "макросы";
    public const string СОБЫТИЯ = "события";

    #endregion

    #region Внутренние переменные

    /// <summary>
    /// One instance is kept for the life of this object and edited in place by the parameters
    /// dialog; it is reset to export defaults each time a file name is confirmed.
    /// </summary>
    private Параметры параметры = new Параметры();
    
    private Imp.Сервер сервер;
    private IДиалогManager диалогManager;
    private ILogSystem системаЛогирования;
    private ICursorManager cursorManager;

    private string имяФайла;
    private ФильтрНастроек фильтрНастроек;

    // создаёмый XML документ
    XmlDocument документ;
    
    XmlNode узелНастроек;
    XmlNode узелЗонДетектора;
    XmlNode узелМакросов;
    XmlNode узелСобытий;
    
    // для отслеживания окончания экспорта
    bool получилиВсеДанныеЗонДекодера = false;
    /// <summary>
    /// Two-dimensional map produced by the server request, indexed [camera, time zone]; a cell
    /// becomes true when that zone's mask has arrived.
    /// </summary>
    Array картаПолученныхЗон;
    /// <summary>
    /// Keyed by macro id; the value is false until that macro's data has been written.
    /// </summary>
    Hashtable картаПолученныхМакросов = new Hashtable();
    bool получилиВсеДанныеМакросов = false;
    bool получилиВсеДанныеСобытий = false;
    
    #endregion

    #region Пользовательский интерфейс
    
    public МеханизмЭкспорта(Imp.Сервер сервер, 
                            IДиалогManager диалогManager, 
                            ILogSystem системаЛогирования,
                            ICursorManager cursorManager)
    {
      this.сервер = сервер;
      this.диалогManager = диалогManager;
      this.cursorManager = cursorManager;
      this.системаЛогирования = системаЛогирования;
    }

    public void вызвать()
    {
      var диалог = new SaveDialog("*.cfg");
      // Proposes AppDataPath combined with the server's text, with the extension replaced by cfg;
      // Path.ChangeExtension replaces anything after the last dot, so "srv.1" would become
      // "srv.cfg".
      диалог.FileName = System.IO.Path.ChangeExtension(System.IO.Path.Combine(Imp.Helpers.AppDataPath, сервер.ToString()), "cfg");
      диалог.ПроверкаИмениФайла += диалог_ПроверкаИмениФайла;
      диалогManager.показатьДиалогСбоку(диалог, продолжениеДиалогаСохранения);
    }

    /// <summary>
    /// Runs when the user confirms a name: it closes the side dialog and asks before overwriting an
    /// existing file. Answering No cancels; any exception while inspecting the path is logged and
    /// also cancels.
    /// </summary>
    private void диалог_ПроверкаИмениФайла(object sender, System.ComponentModel.CancelEventArgs e)
    {
      диалогManager.закрытьДиалогСбоку();
      SaveDialog диалог = (SaveDialog)sender;
      try
      {
        System.IO.FileInfo инфо = new FileInfo(диалог.FileName);
        if (инфо.Exists)
        {
          string заголовок = "Перезаписать файл?";
          string текст = "Файл \"" + инфо.FullName + "\" уже существует. " + заголовок;
          if (диалогManager.Question(текст, заголовок, MessageBoxButtons.YesNo) == DialogResult.No)
          {
            e.Cancel = true;
          }
        }
      }
      catch (Exception ex)
      {
        системаЛогирования.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.Ошибка, null, null));
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Returns silently unless the save dialog ended with OK. The file name is stored here because
    /// the export runs later, from the next dialog's continuation.
    /// </summary>
    private void продолжениеДиалогаСохранения(IДиалог sender, IДиалогManager диалогManager)
    {
      диалогManager.закрытьДиалогСбоку();
      SaveDialog диалог = (SaveDialog)sender;
      if (диалог == null || диалог.dialogResult != DialogResult.OK)
      {
        return;
      }
      имяФайла = диалог.FileName;
      // Resets the shared parameters so every export starts from the same selections, not from the
      // previous run's edits.
      параметры.настроитьПоумолчаниюДляЭкспорта();
      var диалогПараметров = new ПараметрыЭкспортаИмпортаДиалог(параметры, сервер);
      диалогПараметров.Заголовок = "Параметры экспорта";
      диалогManager.показатьДиалогСбоку(диалогПараметров, продолжениеДиалогаПараметров);
    }

    /// <summary>
    /// Only an OK result from the parameters dialog starts the export.
    /// </summary>
    private void продолжениеДиалогаПараметров(IДиалог sender, IДиалогManager диалогManager)
    {
      диалогManager.закрытьДиалогСбоку();
      ПараметрыЭкспортаИмпортаДиалог диалог = (ПараметрыЭкспортаИмпортаДиалог)sender;
      if (диалог == null || диалог.dialogResult != DialogResult.OK)
      {
        return;
      }
      экспорт();
    }
    #endregion

    #region Разрушение структуры кода на методы

    void экспорт()
    {
      // Computed before the flags below are adjusted: zones are requested only when the user chose
      // detectors and the server version supports detection zones.
      var copyDetectorData = параметры.КопироватьНастройкиДетекторов && сервер.Версия.ПоддерживаемЗоныДетекции;

      // Lets Параметры report КопироватьЗоныДетекторов as false on servers that support zones,
      // since those zones are then exported separately below.
      параметры.СерверПоддерживаетЗоныДетекции = сервер.Версия.ПоддерживаемЗоныДетекции;
      параметры.КопироватьМакросы &= сервер.Версия.ПоддерживаемМакросы;
      // Events are gated on macro support, not on a capability of their own.
      параметры.КопироватьСобытия &= сервер.Версия.ПоддерживаемМакросы;
      параметры.КопироватьНастройкиУстройствВводаВывода &= сервер.Версия.ПоддерживаемВВодВывод;
      параметры.КопироватьРегистрационнуюИнформацию = true; // если это версия экспорта, то нет смысла её выборочно экспортировать - бесполезно, так импортировать всё равно не получится

      // Built only after the flags are narrowed, so the filter is constructed from the final
      // selections.
      фильтрНастроек = new ФильтрНастроек(параметры);
      cursorManager.setWaitCursor();
      try
      {
        документ = new XmlDocument();
        XmlNode rootNode = документ.CreateElement(НАСТРОЙКИ_СЕРВЕРА);
        документ.AppendChild(rootNode);

        // сохраняем настройки
        сохранитьТекстовыеНастройки(rootNode);
        // сохраняем зоны детекторов
        if (copyDetectorData)
        {
          сохранитьЗоныДетекторов(rootNode);
        }
        // сохраняем макросы
        if (параметры.КопироватьМакросы)
        {
          сохранитьМакросы(rootNode);
        }
        // сохраняем список событий
        if (параметры.КопироватьСобытия)
        {
          сохранитьСобытия(rootNode);
        }

        // ждём окончания экспорта
        // для этого каждые 100 мсек будем вызывать Application.DoEvents что бы клиент мог получить данные от сервера
        int timer_counter = 0;
        // Waits only for the parts that were actually requested; a part that was not asked for
        // never blocks the loop.
        while ((copyDetectorData && !получилиВсеДанныеЗонДекодера) || (параметры.КопироватьМакросы && !получилиВсеДанныеМакросов) || (параметры.КопироватьСобытия && !получилиВсеДанныеСобытий))
        {
          // DoEvents processes all pending window messages, so reply handlers, and also user
          // input, can run on this thread during the wait.
          Application.DoEvents();
          Thread.Sleep(100);
          // Integer division with a post-increment: the check first fails when the old counter is
          // 110 (110 / 10 = 11 > 10), i.e. after 111 sleeps of 100 ms, about 11 s.
          if ((timer_counter++ / ТАЙМАУТ_ДЛЯ_ЭКСПОРТА) > ТАЙМАУТ_ДЛЯ_ЭКСПОРТА)
          {
            throw new Exception("Ошибка экспорта конфигурации. Превышен предел ожидания. получены не все данные от сервера.");
          }
        }
        
        // Reached only after every requested part is complete, so a timeout or error leaves no
        // file written.
        документ.Save(имяФайла);
      }
      catch (Exception ex)
      {
        // Logged as a serious error; removing all four handlers afterwards stops later replies
        // from writing into the abandoned document.
        системаЛогирования.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.СерьезнаяОшибка, null, null));
        // отписываемся от событий
        сервер.ПолучилиДанныеДетектора -= сервер_ПолучилиДанныеДетектора;
        сервер.ПолучилиСписокМакросов -= сервер_ПолучилиСписокМакросов;
        сервер.ПолучилиМакрос -= сервер_ПолучилиМакрос;
        сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
      }
      finally
      {
        cursorManager.setNormalCursor();
      }
    }

    
    /// <summary>
    /// The settings node must exist before the server call, because сервер.экспортНастроек calls
    /// сохранениеНастройки for each name/value pair and that method appends to узелНастроек.
    /// </summary>
    private void сохранитьТекстовыеНастройки(XmlNode rootNode)
    {
      //  формируем XML документ
      узелНастроек = документ.CreateElement(НАСТРОЙКИ);
      rootNode.AppendChild(узелНастроек);
      сервер.экспортНастроек(сохранениеНастройки);
    }

    /// <summary>
    /// Settings rejected by the filter are dropped; each accepted pair becomes one настройка
    /// element holding the name and value.
    /// </summary>
    private void сохранениеНастройки(string настройка, string значение)
    {
      if (!фильтрНастроек.настройкаПроходитДляСохранения(настройка))
      {
        return;
      }

      XmlNode node = документ.CreateElement(НАСТРОЙКА);
      узелНастроек.AppendChild(node);

      XmlSerializeHelper никер = new XmlSerializeHelper(node, документ);
      никер.serialize(ИМЯ, настройка);
      никер.serialize(ЗНАЧЕНИЕ, значение);
    }

    /// <summary>
    /// Subscribes before sending the request so no reply is missed. The check right after the
    /// request covers the case where nothing is pending, for example when no selected camera
    /// remains, and then unsubscribes at once.
    /// </summary>
    private void сохранитьЗоныДетекторов(XmlNode rootNode)
    {
      // формируем XML документ
      узелЗонДетектора = документ.CreateElement(ЗОНЫ_ДЕТЕКТОРА);
      rootNode.AppendChild(узелЗонДетектора);
      // ставим ожидание ответа от сервера
      // подписываемся на приём данных по детектору
      сервер.ПолучилиДанныеДетектора += сервер_ПолучилиДанныеДетектора;
      сервер.экспортЗонДетектора(параметры.КопируемыеКамеры, out картаПолученныхЗон);
      получилиВсеДанныеЗонДекодера = ПроверитьПолучениеВсехДанныхЗонДетектора();
      if (получилиВсеДанныеЗонДекодера)
      {
        // отписываемся от приёма данных по детекторам
        сервер.ПолучилиДанныеДетектора -= сервер_ПолучилиДанныеДетектора;
      }
    }


    /// <summary>
    /// Ignores replies after completion and for cameras the filter excludes. Finds or creates the
    /// камера element keyed by its номер attribute, then the Зона element under it, then writes the
    /// mask.
    /// </summary>
    private void сервер_ПолучилиДанныеДетектора(byte camno, byte timezone, byte[] mask)
    {
      if (получилиВсеДанныеЗонДекодера)
      {
        return;
      }
      
      // если эту камеру не надо копировать, то пропускаем её
      if (!фильтрНастроек.камераДолжнаБытьСкопирована(camno))
      {
        return;
      }

      XmlNode cameraNode = XMLProject.FindNodeByNameAttrValue(узелЗонДетектора, КАМЕРА, НОМЕР, camno.ToString());
      if (cameraNode == null)
      {
        cameraNode = документ.CreateElement(КАМЕРА);
        узелЗонДетектора.AppendChild(cameraNode);
        XmlAttribute cam_ID_attr = документ.CreateAttribute(НОМЕР);
        cam_ID_attr.Value = camno.ToString();
        cameraNode.Attributes.Append(cam_ID_attr);
      }

      XmlNode zoneNode = XMLProject.FindNodeByNameAttrValue(cameraNode, ЗОНА, НОМЕР, timezone.ToString());
      if (zoneNode == null)
      {
        zoneNode = документ.CreateElement(ЗОНА);
        cameraNode.AppendChild(zoneNode);
        XmlAttribute tz_ID_attr = документ.CreateAttribute(НОМЕР);
        tz_ID_attr.Value = timezone.ToString();
        zoneNode.Attributes.Append(tz_ID_attr);
      }

      // строим атрибут
      XmlAttribute mask_attr = документ.CreateAttribute(МАСКА);
      string attr_string = string.Empty;
      for (int j = 0; j < mask.Length; j++)
      {
        attr_string += mask[j] + ",";
      }
      // Bytes are written as decimal text separated by commas, e.g. {0, 255, 3} becomes "0,255,3";
      // an empty mask gives an empty value.
      mask_attr.Value = attr_string.TrimEnd(',');
      zoneNode.Attributes.Append(mask_attr);

      // отмечаем что данные получены
      картаПолученныхЗон.SetValue(true, camno, timezone);
      // проверяем получили ли мы данные по всем камерам и зонам детекторов
      if (ПроверитьПолучениеВсехДанныхЗонДетектора())
      {
        // отписываемся от приёма данных по детекторам
        сервер.ПолучилиДанныеДетектора -= сервер_ПолучилиДанныеДетектора;
        получилиВсеДанныеЗонДекодера = true;
      }
    }

    /// <summary>
    /// Returns false at the first cell that belongs to a camera the filter selects and has not been
    /// received; cameras the filter excludes never block completion, and an empty map counts as
    /// complete.
    /// </summary>
    private bool ПроверитьПолучениеВсехДанныхЗонДетектора()
    {
      // получаем размерность массива
      int d0 = картаПолученныхЗон.GetLength(0);
      int d1 = картаПолученныхЗон.GetLength(1);
      for (int i = 0; i < d0; i++)
      {
        for (int j = 0; j < d1; j++)
        {
          if (фильтрНастроек.камераДолжнаБытьСкопирована(i) && (bool)картаПолученныхЗон.GetValue(i, j) == false)
          {
            return false;
          }
        }
      }
      return true;
    }
    
    
    /// <summary>
    /// Two-stage request: first the list of macro headers, then each macro by id in the list
    /// handler.
    /// </summary>
    private void сохранитьМакросы(XmlNode rootNode)
    {
      // формируем XML документ
      узелМакросов = документ.CreateElement(МАКРОСЫ);
      rootNode.AppendChild(узелМакросов);

      получилиВсеДанныеМакросов = false;
      сервер.ПолучилиСписокМакросов += new Clients.MacrosListChangedHandler(сервер_ПолучилиСписокМакросов);
      сервер.получитьСписокМакросов();
    }

    /// <summary>
    /// Unsubscribes at once so only the first list reply is processed. An empty list completes the
    /// macro part immediately.
    /// </summary>
    private void сервер_ПолучилиСписокМакросов(Clients.TControlClient sender, IEnumerable<SMacrosHeader> macroses)
    {
      // отписываемся
      сервер.ПолучилиСписокМакросов -= new Clients.MacrosListChangedHandler(сервер_ПолучилиСписокМакросов);
      var macrosList = macroses.ToList();
      if (!macrosList.Any())
      {
        // если макросов нет - то считаем что получили все макросы
        получилиВсеДанныеМакросов = true;
        return;
      }
      // Subscribes before any macro is requested, so no reply can be lost.
      сервер.ПолучилиМакрос += new Clients.MacrosChangedHandler(сервер_ПолучилиМакрос);
      картаПолученныхМакросов.Clear();
      // заполняем карту нулями
      foreach (SMacrosHeader macros in macrosList)
      {
        // Every id is entered as false before the first request, so a fast reply cannot find a map
        // holding only its own id and report completion early.
        картаПолученныхМакросов.Add(macros.macros_id, false);
      }
      // теперь запрашиваем данные
      foreach (SMacrosHeader macros in macrosList)
      {
        сервер.получитьМакрос(macros.macros_id);
      }
    }

    /// <summary>
    /// Ignores replies after completion. A macro is serialized only if no node named by its id
    /// exists yet, so a repeated reply adds no duplicate.
    /// </summary>
    private void сервер_ПолучилиМакрос(TMacros macros)
    {
      if (получилиВсеДанныеМакросов)
      {
        return;
      }
      // создаём узел и заполняем его данными
      // при совпадении name, значит dll с макросом уже обрабатывалась
      if (XMLProject.FindNodeByName(узелМакросов, Convert.ToString(macros.macros_id)) == null)
        macros.serialize(узелМакросов, документ);
      // помечаем что получили данные
      картаПолученныхМакросов[macros.macros_id] = true;
      // проверяем получили ли мы все данные по макросам
      bool wasAll = true;
      foreach (bool was in картаПолученныхМакросов.Values)
      {
        if (!was)
        {
          wasAll = false;
          break;
        }
      }
      if (wasAll)
      {
        // отписываемся - макросы нам больше не нужны
        сервер.ПолучилиМакрос -= new Clients.MacrosChangedHandler(сервер_ПолучилиМакрос);
        получилиВсеДанныеМакросов = true;
      }
    }

    private void сохранитьСобытия(XmlNode rootNode)
    {
      // формируем XML документ
      узелСобытий = документ.CreateElement(СОБЫТИЯ);
      rootNode.AppendChild(узелСобытий);
      
      получилиВсеДанныеСобытий = false;
      сервер.ПолучилиСписокСобытий += сервер_ПолучилиСписокСобытий;
      сервер.получитьСписокСобытий();
    }

    /// <summary>
    /// The whole event list arrives in one reply, so the part is marked complete before
    /// serializing, and any further replies are ignored.
    /// </summary>
    private void сервер_ПолучилиСписокСобытий(Clients.TControlClient sender, IEnumerable<SEvent> eventsList)
    {
      if (получилиВсеДанныеСобытий)
      {
        return;
      }
      // отписываемся
      сервер.ПолучилиСписокСобытий -= сервер_ПолучилиСписокСобытий;
      получилиВсеДанныеСобытий = true;
      foreach (SEvent evnt in eventsList)
      {
        evnt.serialize(узелСобытий, документ);
      }
    }

    #endregion
  }
}
