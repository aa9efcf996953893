using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CommonControls;
using CommonControls.Dialogs;
using CommonControls.Interfaces;
using Decoders;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

namespace ВидеоКлиент
{
   /// <summary>
   /// Sent with AviExportFinished once an export ends: its length in seconds, the frames written
   /// and the output file path.
   /// </summary>
   public sealed class AviExportFinishedData : EventArgs
   {
      public Int32 ExportDurationSec { get; private set; }
      public Int32 ExportFrameWriteInFileCount { get; private set; }
      public String ExportFilePath { get; private set; }

      public AviExportFinishedData(Int32 exportDurationSec, Int32 exportFrameWriteInFileCount, String exportFilePath)
      {
         ExportDurationSec = exportDurationSec;
         ExportFrameWriteInFileCount = exportFrameWriteInFileCount;
         ExportFilePath = exportFilePath;
      }
   }

   /// <summary>
   /// A handler of AviExportConfigurating sets EnableWaiting to pass its choice back to the panel
   /// that raised the event.
   /// </summary>
   public sealed class AviExportConfiguratingParams : EventArgs
   {
      public Boolean EnableWaiting { get; set; }
   }

   /// <summary>
   /// Панель ответственная за право видения контроллера экспорта (Календари, Кнопки и т.д)
   /// </summary>
   public abstract class ExportPanel : UserControl, IExportPanel
   {
      #region Properties
      /// <summary>
      /// дата и время с которого будет экспортироваться видео следует
      /// выставлять его прежде чем обратиться к его свойству Text
      /// </summary>
      public abstract IКалендарь StartDate { get; }

      /// <summary>
      /// дата и время по которое будет экспортироваться видео следует
      /// выставлять его прежде чем обратиться к его свойству Text
      /// </summary>
      public abstract IКалендарь EndDate { get; }

      /// <summary>
      /// Запись AVI в процессе или нет.
      /// </summary>
      public abstract Boolean IsAviRecording { get; }

      /// <summary>
      /// Запись WAV в процессе или нет.
      /// </summary>
      public abstract Boolean IsWavRecording { get; }

      /// <summary>
      /// Запись H264 в процессе или нет.
      /// </summary>
      public abstract Boolean IsH264Recording { get; }
      
      /// <summary>
      /// Запись RAW в процессе или нет.
      /// </summary>
      public abstract Boolean IsRawRecording { get; }

      /// <summary>
      /// Запись MKV в процессе или нет.
      /// </summary>
      public abstract Boolean IsMkvRecording { get; }

      /// <summary>
      /// система залогирования
      /// </summary>
      public abstract ILogSystem LogSystem { get; set; }

      /// <summary>
      /// менеджер окон сообщений
      /// </summary>
      public abstract IMessageBoxManager MessageBoxManager { get; set; }
      #endregion //Properties

      #region События

      /// <summary>
      /// AviExportStarting takes a CancelEventArgs, so a subscriber can set Cancel to stop the
      /// export before it begins.
      /// </summary>
      public event EventHandler<AviExportFinishedData> AviExportFinished;
      public event CancelEventHandler AviExportStarting;
      public event EventHandler<AviExportConfiguratingParams> AviExportConfigurating;

      /// <summary>
      /// Событие, происходящее после изменения пути экспорта видео.
      /// </summary>
      public event ПанельЭкспорта.ПутьЭкспортаВидаИзменёнHandler ПутьЭкспортаВидаИзменён;

      /// <summary>
      /// Метод, вызываемый делегатом события ПутьЭкспортаВидаИзменён.
      /// </summary>
      /// <param name="путьэкспортавида">Новый путь экспорта видео.</param>
      protected void ПутьЭкспортаВидаИзменёнInvoke(String путьэкспортавида)
      {
         // The delegate is read twice, so a handler removed on another thread between the check
         // and the call could lead to a null call; the ?.Invoke helpers below read it once.
         if (ПутьЭкспортаВидаИзменён != null)
            ПутьЭкспортаВидаИзменён(путьэкспортавида);
      }
      #endregion

      #region Привязка AudioCodec'a
      /// <summary>
      /// Привязка кодека аудио.
      /// </summary>
      /// <param name="getAudioCodecTypeFunc">
      /// Делегат, вызывающий метод, который получает текущий кодек аудио.
      /// </param>
      public abstract void InitUI(Func<AudioCodecType> getAudioCodecTypeFunc);
      #endregion
      /// <summary>
      /// The already connected camera and sound lists given here are the ones the add and remove
      /// methods change later.
      /// </summary>
      public abstract void Init(PlayerEventListener playerListener, DateTime time, ArrayList камеры,
                                ArrayList звуки, ArrayList ужеПодключённыеКамеры,
                                ArrayList ужеПодключённыеЗвуки, String путьЭкспортаВида);

      /// <summary>
      /// вызывается когда надо освободить управляемые ресурсы класса
      /// либо по обнулению последней камеры в плеере, либо когда обнаружено, что 
      /// архив отсутствует, но сервер доступен, чтобы сбросить состояние плеера
      /// </summary>
      public abstract void Done();

      /// <summary>
      /// добавляет камеру к списку уже подключённых камер,
      /// заданному при Init-вызове
      /// </summary>
      /// <param name="камера"></param>
      public abstract void добавитьКУжеПодключённымКамерам(object камера);

      public abstract void переОтключитьВизуальныйКонтроль();

      public abstract void удалитьИзУжеПодключённыхКамер(object камера);

      public abstract void удалитьИзУжеПодключённыхЗвуков(object звук);

      public abstract void добавитьКУжеПодключённымЗвукам(object sndInPlayer);

      /// <summary>
      /// OriginalSize is the size a subclass reports as its starting layout size.
      /// </summary>
      public abstract Size OriginalSize { get; }

      public abstract Boolean ИдётЭкспорт { get; }

      /// <summary>
      /// The player sets these callbacks so the panel can clear zoom and refresh the player
      /// buttons.
      /// </summary>
      public abstract Action УбратьZoom { get; set; }
      public abstract Action ОбновитьКнопкиПлеера { get; set; }

      public abstract IЗаписьWAV записьWAV { get; set; }

      public abstract Boolean АудиальныйКонтроль { get; }

      public abstract Boolean Визуальный_Контроль { get; }

      /// <summary>
      /// AddService and RemoveService are generic over the service type, so a subclass can register
      /// or drop a service by its type.
      /// </summary>
      public abstract void AddService<T>(T service);
      public abstract void RemoveService<T>(T service);

      public event Action OnEnterInExportMode;

      public event Action OnExitFromExportMode;

      public event Action OnЭкспортClick;
      /// <summary>
      /// These helpers let subclasses raise the events; an event with no subscribers is skipped.
      /// </summary>
      protected void OnEnterInExportModeInvoke()
      {
         OnEnterInExportMode?.Invoke();
      }
      protected void OnExitFromExportModeInvoke()
      {
         OnExitFromExportMode?.Invoke();
      }
      
      protected void OnЭкспортClickInvoke()
      {
         OnЭкспортClick?.Invoke();
      }
      protected void OnAviExportFinished(AviExportFinishedData e)
      {
         if (AviExportFinished != null)
            AviExportFinished(this, e);
      }

      protected void OnAviExportStarting(CancelEventArgs e)
      {
         // When no handler is attached, e.Cancel keeps the value the caller set, so the export is
         // not vetoed.
         if (AviExportStarting != null)
            AviExportStarting(this, e);
      }

      protected void OnAviExportConfigurating(AviExportConfiguratingParams e)
      {
         if (AviExportConfigurating != null)
            AviExportConfigurating(this, e);
      }
   }

   /// <summary>
   /// A do-nothing panel: nothing is ever recording or exporting, both dates are null and every
   /// method returns at once, so a player can run without export controls.
   /// </summary>
   public class ExportPanelStub : ExportPanel
   {
      /// <summary>
      /// Callers must allow for null dates, because this stub never supplies a calendar.
      /// </summary>
      public override IКалендарь StartDate
      {
         get { return null; }
      }

      public override IКалендарь EndDate
      {
         get { return null; }
      }

      public override bool IsAviRecording
      {
         get { return false; }
      }

      public override bool IsWavRecording
      {
         get { return false; }
      }

      public override bool IsH264Recording
      {
         get { return false; }
      }

      public override bool IsRawRecording
      {
         get { return false; }
      }
      
      public override bool IsMkvRecording
      {
         get { return false; }
      }

      /// <summary>
      /// LogSystem and MessageBoxManager keep whatever is assigned but are never used here.
      /// </summary>
      public override ILogSystem LogSystem { get; set; }

      public override IMessageBoxManager MessageBoxManager { get; set; }

      public override void InitUI(Func<AudioCodecType> getAudioCodecTypeFunc)
      {
      }

      public override void Init(PlayerEventListener playerListener, DateTime time, ArrayList камеры, ArrayList звуки,
                                ArrayList ужеПодключённыеКамеры, ArrayList ужеПодключённыеЗвуки,
                                String путьЭкспортаВида)
      {
      }

      public override void Done()
      {
      }

      public override void добавитьКУжеПодключённымКамерам(object камера)
      {
      }

      public override void переОтключитьВизуальныйКонтроль()
      {
      }

      public override void удалитьИзУжеПодключённыхКамер(object камера)
      {
      }

      public override void удалитьИзУжеПодключённыхЗвуков(object звук)
      {
      }

      public override void добавитьКУжеПодключённымЗвукам(object sndInPlayer)
      {
      }

      /// <summary>
      /// OriginalSize is always Size.Empty, so a layout based on it gives the stub no area.
      /// </summary>
      public override Size OriginalSize { get; } = Size.Empty;
      public override Action УбратьZoom { get; set; }
      public override Action ОбновитьКнопкиПлеера { get; set; }
      public override IЗаписьWAV записьWAV { get; set; }
      /// <summary>
      /// With no setter, both control flags stay false for the stub's whole life.
      /// </summary>
      public override Boolean АудиальныйКонтроль { get; }
      public override Boolean Визуальный_Контроль { get; }

      public override bool ИдётЭкспорт
      {
         get { return false; }
      }

      public override void AddService<T>(T service)
      {
      }

      public override void RemoveService<T>(T service)
      {
      }
   }
}
