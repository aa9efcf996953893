/*
 * Holds the dialog's working state: at most one removable disk (винт) and one folder storage
 * (хранилище), both player servers whose events it subscribes to. Connecting a source calls Init.
 * When that source reports its server connected, the player events are hooked, the scan dates are
 * set and record viewing starts. When the player connects, a filter is applied and the day list is
 * requested. The reply bolds calendar days and selects the latest one, and that selection requests
 * the day's records for the colour strip. Operations disable all buttons, run a mechanism
 * synchronously, re-enable the buttons and restart viewing of the affected sources. Dispose
 * releases both sources and saves the storage path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Clients;
using commonUtils;
using Domination.Net;
using packetParser;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент;
using System.Linq;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.Логика.ПодключениеВинта;

namespace ВидеоКлиент.utils.Dialogs
{
	using FileSystemAdapter = ВидеоКлиент.Imp.Хранилище;

	public partial class СменныйНосительНаКлиентеДиалог
	{
		private class Логика
		{
			private СменныйНосительНаКлиентеДиалог диалог;
			private ILogSystem logSystem;
			private Винт винт;
			private ХранилищеИзПапки хранилище;
			private СистемныеОбъекты системныеОбъекты;
			private ДиспетчерХранилищ диспетчерХранилищ;
			
			public Логика(СменныйНосительНаКлиентеДиалог диалог, ДиспетчерХранилищ диспетчерХранилищ, СистемныеОбъекты системныеОбъекты)
			{
				this.системныеОбъекты = системныеОбъекты;
				this.диалог = диалог;
				this.диспетчерХранилищ = диспетчерХранилищ;
				this.logSystem = системныеОбъекты.logSystem;
			}
			
			/// <summary>
			/// On failure it logs the exception plus an error event and returns, leaving the
			/// current list unchanged. Otherwise it converts each (index, title) pair into a list
			/// item, optionally drops system disks, and hands the result to the dialog.
			/// </summary>
			public void заполнитьСписокНосителей(bool фильтровать)
			{
				IEnumerable<HddDescriptionWithTitle> устройства = null;
				try {
					устройства = commonUtils.ДисковыеУстройства.получитьОписания()
						.Select(item => new HddDescriptionWithTitle { 
				                                                	Index = item.Item1,
				                                                	Title = item.Item2
				                                                });
				}
				catch (Exception ex) {
					logSystem.logException(ex, "Получение сведений о дисковых устройствах в системе");
					String сообщение = "Ошибка получения сведений о дисковых устройствах в системе : " + ex.Message;
	            	logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ERROR, null, null));
					return;
				}
				if (фильтровать) {
					устройства = ЛогикаПодключенияВинта.отфильтроватьСистемные(устройства);
				}
				диалог.добавитьУстройства(устройства);
			}

			/// <summary>
			/// Reconnects the folder saved by сохранитьПутьХранилища, if the user settings hold
			/// one.
			/// </summary>
			public void подключитьХранилищеАвтоматически() {
				PathString path = системныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().LocalHDD_Folder;
				if (path.IsEmpty == false) {
					подключитьХранилище(path);
				}
			}
			
			/// <summary>
			/// The previous disk is always released first. If the new one is not mounted after
			/// Init, it is released again, so винт is either null or a mounted disk. The buttons
			/// are refreshed in both cases.
			/// </summary>
			public void ПодключитьНоситель(HddDescriptionWithTitle описание)
			{
				отвязатьсяОтВинта();
				this.винт = new Винт(new HddDescription(описание.Index), системныеОбъекты);
				винт.СерверПодключён += хранилище_СерверПодключён;
				винт.Init();
				if (винт.ДискПодмонтирован == false) {
					отвязатьсяОтВинта();
				}
				обновитьКнопки();
			}
			
			/// <summary>
			/// Cancelling keeps the current storage. Otherwise the current storage is released
			/// before the path is checked, so picking a removable disk's folder leaves no storage
			/// connected.
			/// </summary>
			public void ВыборПапки(String текущийКаталог)
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				folderBrowserDialog.Description = "Выберите папку локального хранилища или создайте новую.";
				folderBrowserDialog.SelectedPath = текущийКаталог;
				folderBrowserDialog.ShowNewFolderButton = true;
				if (folderBrowserDialog.ShowDialog(диалог) != DialogResult.OK) return;
				отвязатьсяОтХранилища();
				подключитьХранилище(folderBrowserDialog.SelectedPath);
			}

			/// <summary>
			/// An unparsable string only logs a warning; the current storage stays connected.
			/// </summary>
			public void подключитьХранилище(String s)
			{
				PathString path = PathString.TryParse(s);
				if (path == (PathString)null) {
					String сообщение = "Путь \"" + s + "\" некорректен.";
					logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.WARNING, null, null));
					return;
				}
				подключитьХранилище(path);
			}

			/// <summary>
			/// Rejects a folder that belongs to a connected removable disk. Otherwise it replaces
			/// the storage and shows its host in the combo box. The storage buttons stay off until
			/// the new storage reports Готов.
			/// </summary>
			public void подключитьХранилище(PathString path)
			{
				if (диспетчерХранилищ.этоПапкаВинта(path)) {
					String сообщение = "Вы не можете подключиться к папке " + path + " как к хранилищу, так как она является папкой уже подключённого сменного носителя.";
					logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.WARNING, null, null));
					return;
				}
				отвязатьсяОтХранилища();
				привязатьсяКХранилищу(path);
				диалог.ПапкаХранилища = хранилище.Host.ToString();
				обновитьКнопки();
			}
			
			/// <summary>
			/// The path is saved between the two releases because сохранитьПутьХранилища does
			/// nothing once хранилище is null.
			/// </summary>
			public void Dispose()
			{
				отвязатьсяОтВинта();
				сохранитьПутьХранилища();
				отвязатьсяОтХранилища();
			}
			
			public void выбранДень(DateTime date)
			{
				// Asks each ready source for the selected day's records. The replies arrive
				// through получениеСпискаЗаписейДня.
				int dayIndex = ВремяConverter.date2dayIndex(диалог.ВыбраннаяДата);
				if (винт != null && винт.Готов) {
					((IPlayer)винт.Плеер).GetDayList(dayIndex);
				}
				if (хранилище != null && хранилище.Готов) {
					((IPlayer)хранилище.Плеер).GetDayList(dayIndex);
				}
			}
			
			/// <summary>
			/// Builds root\year\MM\dd under the storage root, adding a separator when the root
			/// lacks one; for example, month 3 day 5 ends in \03\05. The folder is created if
			/// missing. Null is returned, after an error event, for an empty root or a creation
			/// failure.
			/// </summary>
			private String подготовитьПапкуДня(FileSystemSource папкаХранилища, DateTime startTime) {
				
	           	PathString pathH = папкаХранилища.GetPath();
	            if (pathH.IsEmpty) {
	            	String сообщение = "Источник \"" + папкаХранилища + "\" не инициализирован.";
        			logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ERROR, null, null));
	            	return null;
	            }
	            
	            String path = pathH.ToString();

                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase)) {
					path = path + Path.DirectorySeparatorChar.ToString();
				}
			
				path = path + startTime.Year + Path.DirectorySeparatorChar.ToString() + startTime.Month.ToString("00") + Path.DirectorySeparatorChar.ToString() + startTime.Day.ToString("00");
				if (!System.IO.Directory.Exists(path)) {
					try {
						System.IO.Directory.CreateDirectory(path);
					}
					catch (Exception e) {
						String сообщение = "Ошибка создания папки \"" + path + "\" : " + e.Message;
                        logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ERROR, null, null));
						return null;
					}
				}
				return path;
			}
	            
			/// <summary>
			/// Reachable only while both sources are ready, since that is when обновитьКнопки
			/// enables Копировать. The copy runs on the calling thread, and only the storage view
			/// is refreshed afterwards because the disk is unchanged.
			/// </summary>
			public void Копировать(DateTime startTime, DateTime endTime)
			{
				String папкаДня = подготовитьПапкуДня(хранилище.Host, startTime);
				if (папкаДня == null) return;
				var механизм = new МеханизмКопированияСВинта(диалог, logSystem, винт.Папка);
				закрытьКнопки();
				механизм.копирование(папкаДня, startTime, endTime);
				обновитьКнопки();
				обновитьИсточник(хранилище);
			}
			
			/// <summary>
			/// Only removable disks may be moved from. Both views are refreshed afterwards because
			/// both sides change.
			/// </summary>
			public void Перенести(DateTime startTime, DateTime endTime) 
			{
				if (винт.Съёмный == false) {
					return;
				}
				String папкаДня = подготовитьПапкуДня(хранилище.Host, startTime);
				if (папкаДня == null) return;
				var механизм = new МеханизмПеремещенияСВинта(диалог, logSystem, винт.Папка);
				закрытьКнопки();
				механизм.перемещение(папкаДня, startTime, endTime);
				обновитьКнопки();
				обновитьИсточник(хранилище);
				обновитьИсточник(винт);
			}
			
			/// <summary>
			/// Deletes on the removable disk only, and refreshes only that disk's view.
			/// </summary>
			public void УдалитьНаВинте(DateTime startTime, DateTime endTime) 
			{
				if (винт.Съёмный == false) {
					return;
				}
				var механизм = new МеханизмУдаленияНаВинте(диалог, logSystem, винт.Папка);
				закрытьКнопки();
				механизм.удаление(startTime, endTime);
				обновитьКнопки();
				обновитьИсточник(винт);
			}
			
			/// <summary>
			/// Deletes the chosen interval from the folder storage, then refreshes its view.
			/// </summary>
			public void УдалитьВХранилище(DateTime startTime, DateTime endTime) 
			{
				var механизм = new МеханизмУдаленияВХранилище(диалог, logSystem, хранилище.Папка);
				закрытьКнопки();
				механизм.удаление(startTime, endTime);
				обновитьКнопки();
				обновитьИсточник(хранилище);
			}
			
			/// <summary>
			/// The flag true makes the mechanism rewrite the storage description instead of adding
			/// to it.
			/// </summary>
			public void построитьОписание(DateTime startTime, DateTime endTime, bool заново)
			{
				var механизм = new МеханизмПостроенияОписанияХранилища(диалог, logSystem, хранилище.Папка);
				закрытьКнопки();
				механизм.построитьОписание(startTime, endTime, заново);
				обновитьКнопки();
				обновитьИсточник(хранилище);
			}
			
			/// <summary>
			/// Disables every action, including both connect buttons, so nothing else can start
			/// while a mechanism runs.
			/// </summary>
			private void закрытьКнопки() {
						диалог.ПодключитьВинтРазрешено = false;
            			диалог.ПодключитьХранилищеРазрешено = false;
						диалог.Копировать_Enabled = false;
            			диалог.Перенести_Enabled = false;
            			диалог.УдалитьВХранилище_Enabled = false;
            			диалог.УдалитьНаВинте_Enabled = false;
            			диалог.ПостроитьОписание_Enabled = false;
			}
			
			/// <summary>
			/// Clears the calendar and strip of the matching side, then restarts record viewing
			/// with ПлеерПодключен hooked so the day list is fetched again. The dispatcher's entry
			/// for the same folder is also refreshed, if there is one.
			/// </summary>
			private void обновитьИсточник(ВидеоКлиент.Imp.Хранилище хранилище) {
				if (хранилище == null) return;
				
				if ((хранилище is ХранилищеИзПапки)) {
					диалог.дниХранилища(new DateTime[0]);
                	диалог.очиститьРаскраскуХранилища();
				}
				else {
					диалог.дниВинта(new DateTime[0]);
                	диалог.очиститьРаскраскуВинта();
				}

				хранилище.выключитьПросмотрЗаписи();
				хранилище.ПлеерПодключен += плеерПодключен;
				хранилище.включитьПросмотрЗаписи(false);

				ВидеоКлиент.Imp.Хранилище folder = диспетчерХранилищ.Найти(хранилище.Папка);
				if (folder != null) {
					folder.Обновить();
				}
			}

			/// <summary>
			/// Does nothing without a disk. Otherwise it clears the disk's calendar and strip,
			/// removes the handlers, calls Done and forgets the disk.
			/// </summary>
			private void отвязатьсяОтВинта()
			{
				if (винт == null)
					return;
				диалог.дниВинта(new DateTime[0]);
				диалог.очиститьРаскраскуВинта();
				отвязатьсяОт(винт);
				винт.Done();
				винт = null;
			}
			
			/// <summary>
			/// The connected callback arrives later; until then Готов is presumably false, so the
			/// storage buttons stay disabled.
			/// </summary>
			private void привязатьсяКХранилищу(PathString path) {
				this.хранилище = new ХранилищеИзПапки(path, системныеОбъекты);
				хранилище.СерверПодключён += хранилище_СерверПодключён;
				хранилище.Init();
			}
			
			private void отвязатьсяОтХранилища() {
				if (хранилище == null)
					return;
				диалог.дниХранилища(new DateTime[0]);
				диалог.очиститьРаскраскуХранилища();
				отвязатьсяОт(хранилище);
				хранилище.Done();
				хранилище = null;
			}
			
			/// <summary>
			/// Removes all four handlers that this class may have attached, then stops record
			/// viewing.
			/// </summary>
			private void отвязатьсяОт(IСерверПлеера серверПлеера) {
				серверПлеера.СерверПодключён -= хранилище_СерверПодключён;
				серверПлеера.ПлеерПодключен -= плеерПодключен;
				серверПлеера.ПолучениеСпискаДнейСЗаписями -= получениеСпискаДнейСЗаписями;
				серверПлеера.ПолучениеСпискаЗаписейДня -= получениеСпискаЗаписейДня;
				серверПлеера.выключитьПросмотрЗаписи();
			}
			
			/// <summary>
			/// Stores the current storage root in the user settings, where
			/// подключитьХранилищеАвтоматически reads it on the next start.
			/// </summary>
			private void сохранитьПутьХранилища() {
				if (хранилище == null)
					return;
				ПользовательскиеУстановкиType settings = системныеОбъекты.рабочийПроект.GetПользовательскиеУстановки();
				settings.LocalHDD_Folder = хранилище.Host.GetPath();
				системныеОбъекты.рабочийПроект.SetПользовательскиеУстановки(settings);
			}
			
			/// <summary>
			/// Re-posts itself to the UI thread. Each connect button is enabled when its side is
			/// empty or ready, so it is off only while a source initializes. The remaining buttons
			/// follow readiness, and the delete-on-disk and move buttons also require a removable
			/// disk.
			/// </summary>
			private void обновитьКнопки()
			{
				if (диалог.InvokeRequired) {
					диалог.BeginInvoke(new NoArgsHandler(обновитьКнопки));
					return;
				}
				диалог.ПодключитьВинтРазрешено = (винт == null) || винт.Готов;
				диалог.ПодключитьХранилищеРазрешено = (хранилище == null) || хранилище.Готов;
				bool винтГотов = (винт != null) && винт.Готов;
				bool хранилищеГотово = (хранилище != null) && хранилище.Готов;
				диалог.УдалитьНаВинте_Enabled = винтГотов && винт.Съёмный;
				диалог.УдалитьВХранилище_Enabled = хранилищеГотово;
				диалог.Копировать_Enabled = хранилищеГотово && винтГотов;
				диалог.Перенести_Enabled = хранилищеГотово && винтГотов && винт.Съёмный;
				диалог.ПостроитьОписание_Enabled = хранилищеГотово;
			}
			
			/// <summary>
			/// Shared by the disk and the storage; sender tells which source connected. For a
			/// storage, extreme ДатаС or ДатаПо values are replaced with the current time, so the
			/// scan pickers always show a real day.
			/// </summary>
			private void хранилище_СерверПодключён(IСерверПлеера sender)
			{
				обновитьКнопки();
				sender.ПлеерПодключен += плеерПодключен;
				sender.ПолучениеСпискаДнейСЗаписями += получениеСпискаДнейСЗаписями;
				sender.ПолучениеСпискаЗаписейДня += получениеСпискаЗаписейДня;
				if (sender is ХранилищеИзПапки) {
					диалог.ДатаНачалаСканирования = Helpers.IsExtremumValue(хранилище.ДатаС) ? DateTime.Now : хранилище.ДатаС;
					диалог.ДатаКонцаСканирования = Helpers.IsExtremumValue(хранилище.ДатаПо) ? DateTime.Now : хранилище.ДатаПо;
				}
				sender.включитьПросмотрЗаписи(false);
			}

			/// <summary>
			/// Copies the day indices into dates under the list's read lock, then routes them by
			/// source type. Setting ВыбраннаяДата to the latest day selects it in both calendars
			/// and requests its records. An empty list leaves the selection alone.
			/// </summary>
			private void получениеСпискаДнейСЗаписями(IPlayer player)
			{
				DateTime[] box = null;
				using (ReadLock л = ReadLock.Lock(player.DaysList.Lock)) {
					box = new DateTime[player.DaysList.Count];
					int i = 0;
					foreach (StorageItemRecord rec in player.DaysList) {
						box[i++] = ВремяConverter.dayIndex2Date(rec.Index);
					}
				}
				if ((player as IИсточникСигнала).Сервер is ХранилищеИзПапки) {
                	диалог.дниХранилища(box);
				} else {
                	диалог.дниВинта(box);
				}
				if (box.Length > 0) {
					DateTime свежейшийДень = найтиПосленднийДень(box);
					диалог.ВыбраннаяДата = свежейшийДень;
				}
			}
			
			/// <summary>
			/// Linear search for the latest date. The caller guarantees a non-empty array.
			/// </summary>
			private DateTime найтиПосленднийДень(DateTime[] записи) 
			{
				DateTime lastDate = записи[0];
				foreach (DateTime id in записи) {
				     if (id > lastDate) {
				          lastDate = id;
				     }
				}
				return lastDate;
			}
			
			/// <summary>
			/// The source's server type decides which strip is redrawn.
			/// </summary>
			private void получениеСпискаЗаписейДня(IPlayer player)
			{
				var источникСигнала = player as IИсточникСигнала;
                диалог.деньВинтаИлиХранилища(player.DayList, источникСигнала.Сервер is ХранилищеИзПапки);
			}

			/// <summary>
			/// Applies a fixed filter to the new player, turns decoding off and asks for the list
			/// of days with records. That reply is handled by получениеСпискаДнейСЗаписями.
			/// </summary>
			private void плеерПодключен(IСерверПлеера sender)
			{
				SStorageFilter filter = new SStorageFilter();
				filter.alarmmask = 0;
				filter.audiomask = 255;
				filter.cammask = 0xFFFF;
				filter.direction = 0;
				filter.ext_audio_mask = 0xFFFF;
				filter.motionmask = 0;
				filter.timepos = 0;

				IPlayer плеер = (IPlayer)sender.Плеер;
				плеер.filter = filter;
				плеер.SetFilter();
				плеер.NeedDecode = false;
				плеер.GetDaysList();
			}
		}
	}
}
