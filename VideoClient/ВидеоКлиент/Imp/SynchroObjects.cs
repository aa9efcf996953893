/*
 * Groups the client's services as plain public fields with no logic of its own, so code handed one
 * СистемныеОбъекты reaches logging, dialogs, the working project, views, settings, decoders,
 * camera descriptions and servers through it.
 */
using vi;
using System.ComponentModel;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp
{
 /// <summary>
 /// Shared holder of the client's services, filled in and read by others through public fields.
 /// </summary>
 public class СистемныеОбъекты
 {

  #region Переменные

  public vi.ILogSystem logSystem;

  public ВидеоКлиент.IДиалогManager диалогManager;
  public TProject рабочийПроект;
  public ВидеоКлиент.Логика.IМенеджерВидов менеджерВидов;
  /// <summary>
  /// Through this ISynchronizeInvoke, callers can run a call on the thread that owns it.
  /// </summary>
  public ISynchronizeInvoke synchronizeInvoke;
  public ISoundManager SoundManager;
  public Настройки настройки;
  public Decoders.DecodersManager DecodersManager;
  public IPCamDescriptionList IPCamDescriptions;
  public ИнспекторОбъектов ObjectsInspector;
  public ДиспетчерСерверов ServersManager;
  public Clients.IStorageFolderManager StorageFolderManager;
  public ObjectsFactory ObjectsFactory;
  public ZenroRixRegistrator.XMSDKLibManager XMSDKManager;

  #endregion /// Переменные
 }
}
