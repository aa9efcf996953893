/*
 * Runs an export from the export panel and stops it. A button click first checks the time range
 * and the destination for the one chosen mode: one shared storage for a view, a storage per
 * server, or an AVI, WAV or H264 file. It then creates the writers, subscribes the panel to images
 * and server-disconnect events on every player, locks the UI, seeks the player list to the start
 * and plays. stop() finishes the writers, unsubscribes, destroys the storage writers and restores
 * the UI. In storage modes, restoring the UI also writes the XML name descriptor. The methods
 * share the идётЭкспорт flag, the начало/конец time indexes, the writer fields, the хранилища
 * table keyed by host string and the tables that map each host and source to a byte slot in the
 * shared storage.
 */
using System;
using ExportPanel.ExportPanel.Logic;
using Domination.Net;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using ВидеоКлиент.utils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using Clients;
using packetParser;

namespace ВидеоКлиент
{
	/// <summary>
	/// Summary description for ПанельЭкспорта.
	/// </summary>
	public partial class ПанельЭкспорта : ВидеоКлиент.ExportPanel, OnImageListener, IПанельЭкспорта
	{

		#region функции

		/// <summary>
		/// Ends the export in any mode. Each writer field is finished and then nulled, so a second
		/// call skips it. Players and storages are torn down only while идётЭкспорт is set, so a
		/// call from a failed writer creation, made before вРежимЭкспорта, releases only that
		/// writer.
		/// </summary>
		public void stop()
		{
			if(записьWAV!=null)
			{
				// A failure while finishing the WAV file is only logged, so the rest of the
				// teardown still runs and the field is still nulled.
				try
				{
					записьWAV.закончить();
				}
				catch(Exception ex)
				{
					logSystem.log_добавитьСобытие(new vi.Событие(ex.Message, vi.ТипСобытияEnum.Ошибка));
				}
				записьWAV=null;
			}
			if(записьAVI!=null)
			{
				// The error handler is detached before закончить, so errors raised while the file
				// is finalised no longer reach записьAVI_errorsHandling.
				записьAVI.errorsHandling-=new ЗаписьAVI.AviWriteErrorHandler(записьAVI_errorsHandling);
				записьAVI.закончить();
				записьAVI=null;
			}
			if(записьH264!=null)
			{
				записьH264.закончить();
				записьH264=null;
				// Both counters are set to -1 when an H264 run starts. If the camera counter is
				// still negative here, no video arrived, and the sound counter decides which
				// warning is shown.
				if(экспортируемПРОкамеру<0)
				{
					string текст=экспортируемПРОзвук<0 ? "Ничего не было экспортировано. Данные MPEG4 не приходили." : "Был записан только звук, без видео, Windows Media Player не может воспроизводить подобные записи в формате H264.";
					logSystem.log_добавитьСобытие(new vi.Событие(текст, vi.ТипСобытияEnum.Предупреждение));
					showBaloonH264();
				}
			}
			if(идётЭкспорт)
			{
				// Unsubscribing from OnPos stops position updates from reaching the export's
				// progress handler after the export ends.
				playerListener.stop(this, false);
				playerListener.OnPos-=new ScrollEventHandler(playerListener_OnPos);

				foreach(IПлеер плеер in playerListener.Players)
				{
					плеер.removeOnImageListener(this);
					плеер.СерверОтключён-=new IСерверПлеераHandler(плеер_СерверОтключён);
					// Every PRO/HL player is put back to обычный mode, even in modes that never
					// switched it to экспортРежим.
					if(плеер.Версия.IsPROorHL)
						((IPlayer)плеер).ExportMode=ExportModeEnum.обычный;
				}
				// Clearing the table after destroying each writer lets the next run Add the same
				// host keys again; Hashtable.Add throws on a duplicate key.
				foreach(StorageWriter sw in хранилища.Values)
				{
					sw.Destroy();
				}
				хранилища.Clear();
				if(отдельноеХранилище!=null)
				{
					отдельноеХранилище.Destroy();
					отдельноеХранилище=null;
				}
				// Runs after the storage writers are destroyed, and in storage modes it writes the
				// XML descriptors and refreshes the storage list.
				уйтиИзРежимаЭкспорта();

			}
			
		}

		/// <summary>
		/// Switches the UI into export mode. Visual control is turned off unless the user enabled
		/// it or the mode is AVI, which records from the video panel. View export always turns it
		/// off and subscribes to SkipFrameRequest. The matching unsubscribe in уйтиИзРежимаЭкспорта
		/// depends on режимЭкспортаВида still having the same value.
		/// </summary>
		private void вРежимЭкспорта()
		{
			идётЭкспорт=true;
			playerListener.отключитьКонтрольСкорости();	//это не включать, так как испортится переход из ПROв сервер
			if(!включёнВизуальныйКонтроль && !режимЭкспортаВ_AVI)
				отключитьВизуальныйКонтроль();
			if(режимЭкспортаВида)
			{
				отключитьВизуальныйКонтроль();
				playerListener.SkipFrameRequest+=new Clients.TPlayerList.SkipFrameRequestHandler(playerListener_SkipFrameRequest);
			}

			// The same button stops the export: the click handler calls stop() while идётЭкспорт
			// is set.
			button_Экспортировать.Text=ОСТАНОВИТЬ;
			foreach(Control контрол in контролы)контрол.Enabled=false;
			ВизуальныйКонтроль.Enabled=false;
			foreach(Control контрол in controlКоторыйДелатьНеактивным) контрол.Enabled=false;
			
			// The progress bar spans the export interval in time-index units. Minimum is clamped
			// at 0 because a WinForms ProgressBar throws on a negative Minimum.
			progressBar.Minimum=Math.Max(0,начало);
			progressBar.Maximum=конец;
			
			главнаяФорма.ГлавнаяФорма.обновитьКнопкиПлеера();
		}

		/// <summary>
		/// Undoes вРежимЭкспорта and resets the progress to zero.
		/// </summary>
		private void уйтиИзРежимаЭкспорта()
		{
			идётЭкспорт=false;
			playerListener.включитьКонтрольСкорости();
			включитьВизуальныйКонтроль();
			if(режимЭкспортаВида)
			{
				playerListener.SkipFrameRequest-=new Clients.TPlayerList.SkipFrameRequestHandler(playerListener_SkipFrameRequest);
			}
			button_Экспортировать.Text=ЭКСПОРТИРОВАТЬ;
			foreach(Control контрол in контролы)контрол.Enabled=true;
			// After an AVI or WAV export the visual-control option stays disabled.
			if(!режимЭкспортаВ_AVI && !режимЭкспортаВ_WAV)
				ВизуальныйКонтроль.Enabled=true;
			foreach(Control контрол in controlКоторыйДелатьНеактивным) контрол.Enabled=true;
			выставитьЗначениеВПрогрессе(0);

			// In storage modes the descriptor goes either to the single folder for view export or
			// to each server's own folder, and the main form then reloads its storage list.
			if(режимЭкспортаВХранилище)
			{
				if(режимЭкспортаВида)
				{
					записатьXMLСИменамиДляОтдельногоХранинилища();
				}
				else
				{
					записатьXMLСИменамиДляХранинилищПоСерверам();
				}				
				главнаяФорма.ГлавнаяФорма.отрефрешитьХранилища();
			}
			главнаяФорма.ГлавнаяФорма.обновитьКнопкиПлеера();
		}

		#endregion

		#region хранилища записи

		/// <summary>
		/// Checks the folder for view export. An empty path or one with invalid characters is
		/// refused, and a missing folder is created only if the user agrees. A folder whose
		/// descriptor has a non-empty inn holds server records and is refused. For earlier view
		/// records the overlap test treats the ranges as half-open: with existing 100..200 and new
		/// 200..300, 200&lt;200 is false, so there is no prompt.
		/// </summary>
		private bool проверитьПутьЭкспортаВида()
		{
			string mainPath=textBox_ПутьЭкспортаВида.Text;
			string log_сообщение;
			
			//проверка пути на пустоту и наличие недопустимых символов
			if(mainPath==string.Empty || mainPath.IndexOfAny(Path.InvalidPathChars)>=0)
			{
				log_сообщение="Путь экспорта задан неверно или содержит недопустимые символы.";
				logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
				return false;
			}

			//проверка папки на существование
			if(!Directory.Exists(mainPath))
			{
				string сообщение="Указаная папка не существует. Создать папку ?";
				DialogResult результат=диалогManager.Question(сообщение,"Создать папку ?", MessageBoxButtons.YesNo);
				if(результат==DialogResult.No)return false;
				try
				{
					Directory.CreateDirectory(mainPath);
				}
				catch(Exception ex)
				{
					log_сообщение="Ошибка создания папки \""+mainPath+"\" : "+ex.Message;
					logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
					return false;
				}
			}

			//проверка папки на наличие записей-видео
			StorageRecInfo strogeRecInfo=StorageRecInfo.загрузить(new PathString(mainPath));
			if(strogeRecInfo!=null)
			{
				// View exports save their descriptor with string.Empty as inn (see
				// записатьXMLСИменамиДляОтдельногоХранинилища), so an empty or null inn marks such
				// records.
				bool этоЗаписиВида=(strogeRecInfo.inn==null || strogeRecInfo.inn==string.Empty);
				if(!этоЗаписиВида)
				{
					log_сообщение="Указанная папка уже содержит записи сделанные с сервера.";
					logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
					return false;
				}
				//есть ли пересечение по времени с уже существующими записями
				bool естьПересечение= начало < utils.Convertors.ВремяConverter.time2timeIndex(strogeRecInfo.Конец) &&
										конец > utils.Convertors.ВремяConverter.time2timeIndex(strogeRecInfo.Начало);
				if(естьПересечение)
				{
					string сообщение="Заданный интервал экспорта пересекается с уже сделаными записями в папке. Интервал пересечения будет воспроизводиться с повторами. Продолжить ?";
					DialogResult результат=диалогManager.Question(сообщение,"Пересечение записей", MessageBoxButtons.YesNo);
					// The user's answer to the overlap question is the result; Yes continues the
					// export.
					return результат==DialogResult.Yes;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks the export paths for per-server storage export. Every player needs a non-empty
		/// path that passes проверкаКаталога; when the path is empty, its server is marked in the
		/// object inspector tree. The second loop checks every ordered pair of players, including a
		/// player paired with itself.
		/// </summary>
		private bool проверитьПутиЭкспорта()
		{
			foreach(IПлеер плеер in playerListener.Players)
			{
				if(плеер.ПутьЭкспорта.IsEmpty)
				{
					string тип=плеер is Imp.Плеер ? "сервера" : "хранилища";
					string log_сообщение="Не задан путь экспорта для "+тип+" \""+плеер.ToString()+"\"";
					главнаяФорма.ГлавнаяФорма.инспекторОбъектов.отметитьВДереве(плеер.Сервер);
					logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение, плеер.Маркер));
					return false;
				}
				if(!utils.Dialogs.СвойстваПроекта.проверкаКаталога(messageBoxManager, плеер.ПутьЭкспорта, "Папка \""+плеер.ПутьЭкспорта+"\""))
				{
					return false;
				}
			}
			//двойная проверка путей на одинаковость
			foreach(IПлеер плеер1 in playerListener.Players)
			{
				foreach(IПлеер плеер2 in playerListener.Players)
				{
					// The player's host string is compared with each player's export path, its own
					// included; the message treats a match as exporting into the folder being
					// played from.
					string хост1=((IPlayer)плеер1).Host.ToString();
					if(хост1==плеер2.ПутьЭкспорта.ToString())
					{
						string log_сообщение="Вы не можете осуществлять экспорт в ту же папку, из которой происходит воспроизведение : \""+хост1+"\".";
						logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение, плеер2.Маркер));
						return false;
					}
					// Reference inequality skips self-pairs, so only two different players sharing
					// an export path are rejected.
					if(плеер1!=плеер2 && плеер1.ПутьЭкспорта==плеер2.ПутьЭкспорта)
					{
						string log_сообщение="Источник \""+плеер1.ToString()+"\" и источник \""+плеер2.ToString()+"\" имеют общий путь экспорта.";
						главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение, плеер1.Маркер));
						return false;
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Turns the exception from the inner check into a warning in the log and a false result.
		/// </summary>
		private bool проверитьКоличествоИсточниковДляЭкспортаВWAV()
		{
			try
			{
				проверитьКоличествоИсточниковДляЭкспортаВWAVInternal();
			}
			catch(Exception ex)
			{
				logSystem.log_добавитьСобытие(new vi.Событие(ex.Message, vi.ТипСобытияEnum.Предупреждение));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Requires exactly one audio channel across all players. Each non-zero mask, the two-bit
		/// audiomask or the 32-bit ext_audio_mask, must give выбранЕдинственныйИсточник a
		/// non-negative result, and no channel may have been counted before it. Example: player A
		/// with audiomask 0x1 sets был; player B with ext mask 0x4 then throws. If no player has
		/// any audio, the last check throws.
		/// </summary>
		private void проверитьКоличествоИсточниковДляЭкспортаВWAVInternal()
		{
			bool был=false;
			foreach(Clients.IPlayer плеер in playerListener.Players)
			{
				// Only bits 0 and 1 are audio here; bits 0x04 and 0x08 are the HW and NA flags
				// read in проверкаИЗаполнениеТаблицТрансляцииИсточников.
				ushort audiomask=(ushort)(плеер.filter.audiomask&0x3);
				uint ext_audiomask=плеер.filter.ext_audio_mask;
				if(audiomask!=0)
				{
					bool onSource=Clients.TPlayer.выбранЕдинственныйИсточник(audiomask)>=0;
					if(onSource && !был)
						был=true;
					else
						throw new Exception("В файлы формата WAV невозможно экспортировать больше одного аудиоканала.");
				}
				if(ext_audiomask!=0)
				{
					bool onSource=Clients.TPlayer.выбранЕдинственныйИсточник(ext_audiomask)>=0;
					if(onSource && !был)
						был=true;
					else
						throw new Exception("В файлы формата WAV невозможно экспортировать больше одного аудиоканала.");
				}
			}
			if(!был)
			{
				throw new Exception("Выберите для экспорта один аудиоканал");
			}
		}

		private bool допустимоеИмяФайла(string fileName)
		{
			// Null, empty and names with invalid path characters are rejected.
			return fileName!=null && fileName.Length!=0 && fileName.IndexOfAny(Path.InvalidPathChars)<0;
		}

		/// <summary>
		/// The default extension is added only to the local copy used for the existence check; the
		/// creation methods add their own extension literal to the text box value. Any exception,
		/// including one from FileInfo, is logged as a warning and returns false.
		/// </summary>
		private bool проверитьИмяФайла(string fileName, string defaultExtension)
		{
			//проверка пути на пустоту и наличие недопустимых символов
			try
			{
				if(!допустимоеИмяФайла(fileName))
					throw new Exception("Недопустимое имя файла");
				if(!Path.HasExtension(fileName))
					fileName=fileName+"."+defaultExtension;

				FileInfo fi=new FileInfo(fileName);
				if(fi.Exists)
				{
					string сообщение=String.Format(StringConsts.ФайлУжеСуществуетПерезаписать, fileName);
					DialogResult результат=messageBoxManager.Question(сообщение,"Экспорт", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if(результат != DialogResult.Yes)
						return false;
				}
			}
			catch(Exception ex)
			{
				главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(ex.Message, vi.ТипСобытияEnum.Предупреждение));
				return false;
			}
			
			return true;
		}

		#endregion

		#region кнопка

		//разделённое на два метода для накладывания блокировки на множество таких кнопок
		private bool создатьОбъектЗаписьH264()
		{
			// Returns what начать reports. On an exception it logs the error and calls stop(),
			// which finishes and nulls записьH264.
			try
			{
				string file=this.textBox_H264File.Text;
				if(!Path.HasExtension(file))
					file=file+".264";
				записьH264=new ЗаписьH264(file, главнаяФорма.ГлавнаяФорма);
				return записьH264.начать();
			}
			catch(Exception ex)
			{
				string log_сообщение="Ошибка экспорта в H264-файл :"+ex.Message;
				главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Ошибка));
				try
				{
					// stop() sits in its own try with an empty catch, so a teardown failure cannot
					// replace the error already logged.
					stop();
				}
				catch{}
			}
			// Reached only after an exception.
			return false;
		}
		
		//разделённое на два метода для накладывания блокировки на множество таких кнопок
		private bool создатьОбъектЗаписьWAV()
		{
			// The WAV writer is only constructed here; no start call is made.
			try
			{
				string file=this.textBox_File_WAV.Text;
				if(!Path.HasExtension(file))
					file=file+".wav";
				записьWAV=new ЗаписьWAV(file);
			}
			catch(Exception ex)
			{
				string log_сообщение="Ошибка экспорта в wav-файл :"+ex.Message;
				logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Ошибка));
				try
				{
					stop();
				}
				catch{}
				return false;
			}

			return true;
		}

		private bool создатьОбъектЗаписьAVI()
		{
			try
			{
				string file=this.textBox_Файл_AVI.Text;
				if(!Path.HasExtension(file))
					file=file+".avi";
				// The AVI writer records from the main video panel through an adapter; the frame
				// size is the panel's pixel size at the moment export starts.
				записьAVI=new ЗаписьAVI(new VideopanelServiceAdapter(главнаяФорма.ГлавнаяФорма.videoPanel));
				записьAVI.errorsHandling+=new ЗаписьAVI.AviWriteErrorHandler(записьAVI_errorsHandling);
				CodecInfo codecInfo=(CodecInfo)this.comboBox_кодек_AVI.SelectedItem;
				записьAVI.начать(file, codecInfo, new System.Drawing.Size(главнаяФорма.ГлавнаяФорма.videoPanel.Width, главнаяФорма.ГлавнаяФорма.videoPanel.Height));
			}
			catch(Exception ex)
			{
				string log_сообщение="Ошибка экспорта в avi-файл :"+ex.Message;
				главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Ошибка));
				try
				{
					stop();
				}
				catch{}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Toggles the export. While it runs, a click only stops it. Otherwise the range and source
		/// count are checked, then the chosen mode's destination; writers are created, players
		/// subscribed, the UI locked, playback seeked to начало and started. Each failed check
		/// returns early with nothing subscribed.
		/// </summary>
		private void button_Экспортировать_Click(object sender, System.EventArgs e)
		{
			hideBaloonH264();
			if(идётЭкспорт)
			{
				stop();
				return;
			}

			главнаяФорма.ГлавнаяФорма.убратьZoom();
			// A time index is the index of the chosen date plus the seconds of the time of day:
			// date index D with 01:30:00 gives D+5400.
			this.начало=utils.Convertors.ВремяConverter.time2timeIndex(this.НачалоДата.Дата)+(int)this.НачалоВремя.Value.TotalSeconds;
			this.конец=utils.Convertors.ВремяConverter.time2timeIndex(this.КонецДата.Дата)+(int)this.КонецВремя.Value.TotalSeconds;			

			string log_сообщение;
			// Equal start and end are accepted.
			if(начало>конец)
			{
				log_сообщение="Начальное время превышает конечное.";
				главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
				return;
			}
			if(playerListener.Count==0)
			{
				log_сообщение="Не выбран ни один источник для экспорта.";
				главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
				return;
			}
						
			
			// Only the first mode flag that is set runs its checks; the file modes also create
			// their writer here.
			if(режимЭкспортаВида)
			{
				if(!проверитьПутьЭкспортаВида())return;
			}
			else
			if(режимЭкспортаВХранилище)
			{
				if(!проверитьПутиЭкспорта()) return;
				if(!проверитьXMLНаПересечение()) return;
			}
			else
			if(режимЭкспортаВ_AVI)
			{
				if(!проверитьИмяФайла(this.textBox_Файл_AVI.Text, defaultAVIExtension))
					return;
				if(!создатьОбъектЗаписьAVI())
					return;
			}
			else
			if(режимЭкспортаВ_WAV)
			{
				if(!проверитьКоличествоИсточниковДляЭкспортаВWAV())
					return;
				if(!проверитьИмяФайла(this.textBox_File_WAV.Text, defaultWAVExtension))
					return;
				if(!создатьОбъектЗаписьWAV())
					return;
			}
			else
			if(режимЭкспортаВ_H264)
			{
				if(!проверитьИмяФайла(this.textBox_H264File.Text, default264Extension))
					return;
				if(!создатьОбъектЗаписьH264())
					return;
				// These H264 fields are reset so stop() can tell whether video or sound arrived.
				экспортируемСПРОСервера=null;
				экспортируемПРОкамеру=-1;
				экспортируемПРОзвук=-1;
			}

			// Storage writers are created only after the path checks pass. View export first
			// builds the slot tables and then opens one writer. Per-server export opens one writer
			// per player keyed by host, and if any one fails, all writers already created are
			// destroyed, so no partial set remains.
			if(режимЭкспортаВХранилище)
			{
				if(режимЭкспортаВида)
				{
					if(!проверкаИЗаполнениеТаблицТрансляцииИсточников())
					{
						return;
					}
					
					try
					{
						отдельноеХранилище=new StorageWriter(new PathString(textBox_ПутьЭкспортаВида.Text), logSystem);
					}
					catch(Exception ex)
					{
						string log_сообщ="Ошибка создания локального хранилища : "+ex.Message;
						logSystem.log_добавитьСобытие(new vi.Событие(log_сообщ, vi.ТипСобытияEnum.Ошибка));
						return;
					}			
				}
				else
				{
					foreach(IПлеер плеер in playerListener.Players)
					{
						try
						{						
							// A second player with the same host string makes Add throw, which is
							// handled like a creation failure.
							хранилища.Add(((IPlayer)плеер).Host.ToString(), new StorageWriter(плеер.ПутьЭкспорта, logSystem));
						}
						catch(Exception ex)
						{
							foreach(StorageWriter sw in хранилища.Values)
							{
								sw.Destroy();
							}
							хранилища.Clear();
							
							string log_сообщ="Ошибка создания локального хранилища : "+ex.Message;
							logSystem.log_добавитьСобытие(new vi.Событие(log_сообщ, vi.ТипСобытияEnum.Ошибка));
							return;
						}						
					}
				}
			}

			//подключение записи картинок

			foreach(IПлеер плеер in playerListener.Players)
			{
				// Every player delivers frames to this panel and reports disconnection. PRO/HL
				// players enter экспортРежим only in storage and H264 modes, and stop() reverses
				// this.
				плеер.setOnImageListener(this);
				плеер.СерверОтключён+=new IСерверПлеераHandler(плеер_СерверОтключён);
				if(плеер.Версия.IsPROorHL)
				{
					if(режимЭкспортаВХранилище || режимЭкспортаВ_H264)
						((IPlayer)плеер).ExportMode=ExportModeEnum.экспортРежим;
				}
			}
			// The active camera, sound and HW sets are cleared for the new run, and the day-change
			// date starts at the start date.
			вРежимЭкспорта();
			сообщитьОбЭкспорте();
			активныеКамеры.Clear();
			активныеЗвуки.Clear();
			активныеHW.Clear();
			датаДляПереходаНаДругойДень=НачалоДата.Дата;


			посылалиСтоп=false;
			// OnPos is subscribed before the seek to начало, so position updates from the seek and
			// the playback reach the handler.
			playerListener.OnPos+=new ScrollEventHandler(playerListener_OnPos);
			playerListener.перемотка(this, new ScrollEventArgs(ScrollEventType.EndScroll, начало));
			playerListener.play(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds the slot tables for the shared storage; keys are the host string followed by a
		/// source number or an AudioChannel. Cameras in video panel cells take slots in cell order,
		/// and cameras only in a player's cammask take the first free slot. A camera-linked sound i
		/// reuses the slot of camera i on the same host, and other linked sounds take a free sound
		/// slot. The two non-camera sounds take slots 16 and up. Limits: 16 cameras, 16
		/// camera-linked sounds, 2 non-camera sounds, and HW and NA from one host each.
		/// </summary>
		private bool проверкаИЗаполнениеТаблицТрансляцииИсточников()
		{
			таблицаТрансляцииНомеровКамер=new Hashtable();
			таблицаТрансляцииНомеровЗвуков=new Hashtable();
			viewExport_logHost=viewExport_hwHost=null;
			int кколвоЗвуковКоторыеНеПоКамере=0;
			// The panel hands out its cells as a read-only snapshot, so they are enumerated
			// without a lock.
			{
				foreach(Cells.TVideoCell bh in videopanel)
				{
					if(bh.IsEmpty)continue;
					// Example: cells for host A source 0 and host B source 2 give "A0"→0 and
					// "B2"→1.
					таблицаТрансляцииНомеровКамер[bh.Host.ToString()+bh.SourceNo]=(byte)таблицаТрансляцииНомеровКамер.Count;
				}
			}
			foreach(Clients.IPlayer плеер in playerListener.Players)
			{
				// In audiomask, bit 0x04 marks HW records, bit 0x08 marks journal (NA) records,
				// and the low two bits are the non-camera sounds.
				bool естьHW=(плеер.filter.audiomask&0x04)!=0;
				bool естьNA=(плеер.filter.audiomask&0x08)!=0;
				ushort audio_мask=(ushort)(плеер.filter.audiomask&0x3);
				uint ext_audio_мask=плеер.filter.ext_audio_mask;
				uint воркам=плеер.filter.cammask;
				//порядок обработки звуков и камер важен - прежний эадним числом в видео указывает на номер аудиотрансляции
				for(int i=0, flag=1; i<16; i++, flag<<=1)
				{
					// Example: cammask 0x5 and ext mask 0x1 with no cells for this host: camera 0
					// gets slot 0, sound 0 copies slot 0, and camera 2 gets slot 1.
					if((воркам&flag)!=0 && !таблицаТрансляцииНомеровКамер.Contains(плеер.Host.ToString()+i))
						таблицаТрансляцииНомеровКамер.Add(плеер.Host.ToString()+i, найтиПервыйСвободныйИндекс(таблицаТрансляцииНомеровКамер, string.Empty));

					if((ext_audio_мask&flag)!=0)
					{
						object значение=таблицаТрансляцииНомеровКамер[плеер.Host.ToString()+i];
						if(значение!=null)
							таблицаТрансляцииНомеровЗвуков[плеер.Host.ToString()+new vi.AudioChannel(i, false)]=значение;
					}
				}
				for(int i=0, flag=1; i<16; i++, flag<<=1)
				{
					// A sound whose camera has no slot takes the first free value among sound
					// entries, skipping keys that end with "GSM".
					if((ext_audio_мask&flag)!=0 && !таблицаТрансляцииНомеровЗвуков.Contains(плеер.Host.ToString()+new vi.AudioChannel(i, false)))
						таблицаТрансляцииНомеровЗвуков[плеер.Host.ToString()+new vi.AudioChannel(i, false)]=найтиПервыйСвободныйИндекс(таблицаТрансляцииНомеровЗвуков, "GSM");
				}

				// The total minus the non-camera sounds counted so far is the number of
				// camera-linked sounds; the check runs after each player.
				if(таблицаТрансляцииНомеровЗвуков.Count-кколвоЗвуковКоторыеНеПоКамере>16)
				{
					string log_сообщение="В виде присутсвует "+(таблицаТрансляцииНомеровЗвуков.Count-кколвоЗвуковКоторыеНеПоКамере)+" звуков связанных с камерами. Локальное хранилище может содержать записи не более чем с "+16+" звуков связанных с камерами. Уменьшите число звуков в виде или укажите режим экспорта записей в отдельные папки для каждого сервера.";
					logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
					return false;
				}
				
				// Non-camera sounds are numbered from 16 by a running count: the first gets 16 and
				// the second 17; a third would make the count 3 and fail the check below.
				if((audio_мask&0x1)!=0)таблицаТрансляцииНомеровЗвуков[плеер.Host.ToString()+new vi.AudioChannel(0,true)]=(byte)(16+кколвоЗвуковКоторыеНеПоКамере++);
				if((audio_мask&0x2)!=0)таблицаТрансляцииНомеровЗвуков[плеер.Host.ToString()+new vi.AudioChannel(1,true)]=(byte)(16+кколвоЗвуковКоторыеНеПоКамере++);
				if(кколвоЗвуковКоторыеНеПоКамере>2)
				{
					string log_сообщение="В виде присутсвует "+кколвоЗвуковКоторыеНеПоКамере+" звуков не связанных с камерами. Локальное хранилище может содержать записи не более чем с "+2+" звуков не связанных с камерами. Уменьшите число звуков в виде или укажите режим экспорта записей в отдельные папки для каждого сервера.";
					logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
					return false;
				}

				// The HW host kept here is the only one whose IO devices are written to the XML
				// descriptor.
				if(естьHW)
				{
					if(viewExport_hwHost==null)
					{
						viewExport_hwHost=плеер.Host.ToString();
					}
					else
					{
						string log_сообщ="В заданном режиме экспорт записей устройств ввода/вывода возможен только с одного сервера. Откажитесь от экспорта записей журнала, либо укажите режим экспорта записей в отдельные папки для каждого сервера";
						logSystem.log_добавитьСобытие(new vi.Событие(log_сообщ, vi.ТипСобытияEnum.Предупреждение));		
						return false;
					}
				}
				if(естьNA)
				{
					if(viewExport_logHost==null)
					{
						viewExport_logHost=плеер.Host.ToString();
					}
					else
					{
						string log_сообщ="В заданном режиме экспорт записей журнала возможен только с одного сервера. Откажитесь от экспортазаписей журнала, либо укажите режим экспорта записей в отдельные папки для каждого сервера";
						logSystem.log_добавитьСобытие(new vi.Событие(log_сообщ, vi.ТипСобытияEnum.Предупреждение));		
						return false;
					}
				}
			}
			// Checked after all players, so panel cells and mask-only cameras count together.
			if(таблицаТрансляцииНомеровКамер.Count>16)
			{
				string log_сообщение="В виде присутсвует "+таблицаТрансляцииНомеровКамер.Count+" камер. Локальное хранилище может содержать записи не более чем с "+16+" камер. Уменьшите число камер в виде или укажите режим экспорта записей в отдельные папки для каждого сервера.";
				logSystem.log_добавитьСобытие(new vi.Событие(log_сообщение, vi.ТипСобытияEnum.Предупреждение));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the smallest byte that no entry uses as its value, skipping keys that end with
		/// the suffix when the suffix is non-empty. After each match the scan restarts: values
		/// {0,2,1} give 0→1→2→3. Values are unboxed as byte, so every entry in the table must hold
		/// a byte.
		/// </summary>
		private byte найтиПервыйСвободныйИндекс(Hashtable таблица, string неактуальные)
		{
			byte результат=0;
			bool готово=false;
			do
			{
				готово=true;
				foreach(DictionaryEntry e in таблица)
				{
					if(неактуальные!=string.Empty && ((string)e.Key).EndsWith(неактуальные))continue;
					if(результат==(byte)e.Value)
					{
						результат++;
						готово=false;
						break;
					}
				}
			}
			while(!готово);
			return результат;
		}

		/// <summary>
		/// For each player's folder with an existing descriptor, records from another INN are
		/// refused. An overlap is any of: the new end inside the old range, the new start inside
		/// it, or the new range covering it. Bounds are inclusive, so old 10:00–11:00 and new
		/// 11:00–12:00 still prompt.
		/// </summary>
		private bool проверитьXMLНаПересечение()
		{
			DateTime начало=НачалоДата.Дата+НачалоВремя.Value;
			DateTime конец=КонецДата.Дата+КонецВремя.Value;
			foreach(IПлеер плеер in playerListener.Players)
			{
				StorageRecInfo sri=StorageRecInfo.загрузить(плеер.ПутьЭкспорта);
				if(sri==null)continue;
				if(sri.inn!=плеер.INN)
				{
					string log_с="В папке \""+плеер.ПутьЭкспорта+"\" уже есть записи с другого сервера.";
					главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(log_с, vi.ТипСобытияEnum.Предупреждение, плеер.Маркер));
					return false;
				}
				if((конец.CompareTo(sri.Начало)>=0 && конец.CompareTo(sri.Конец)<=0) || (начало.CompareTo(sri.Начало)>=0 && начало.CompareTo(sri.Конец)<=0) || (начало.CompareTo(sri.Начало)<=0 && конец.CompareTo(sri.Конец)>=0))
				{
					DialogResult результат=messageBoxManager.Question("Производимая запись для \""+плеер+"\" пересекается во времени с уже имеющейся. В результате возможно некорректное воспроизведение сохранённой записи. "+"Продолжить?","Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if(результат==DialogResult.No)return false;
				}
			}
			return true;
		}

		private void записатьXMLСИменамиДляОтдельногоХранинилища()
		{			
			// Built with an empty inn, which marks view records. Начало and Конец are moved only
			// outward, so the stored range can grow but never shrink.
			StorageRecInfo sri=new StorageRecInfo(new PathString(textBox_ПутьЭкспортаВида.Text), string.Empty);
			DateTime начало=НачалоДата.Дата+НачалоВремя.Value;
			DateTime конец=КонецДата.Дата+КонецВремя.Value;
			if(начало<sri.Начало){sri.Начало=начало;}
			if(конец>sri.Конец){sri.Конец=конец;}

			foreach(ЗвукВПлеере зв in списокЗвуков)
			{
				// Only sounds and cameras that actually sent data during the export are listed,
				// each under its slot from the translation tables.
				if(!приходилЗвук(зв.Host, зв.AudioChannel))continue;
				object ключ=таблицаТрансляцииНомеровЗвуков[зв.Host+зв.AudioChannel];
				if(ключ==null)continue;
				
				// The slot number serves both as the channel number and as the index.
				sri.добавитьЗвук(new vi.AudioChannel((byte)ключ, false), (byte)ключ, зв.ToString());
			}
			foreach(ВидеоВПлеере вп in списокКамер)
			{
				object ключКамеры=null;
				if(!приходилаКамера(вп.Host, вп.ПорядковыйНомер))continue;
				ключКамеры=таблицаТрансляцииНомеровКамер[вп.Host+вп.ПорядковыйНомер];
				if(ключКамеры==null)continue;

				sri.добавитьКамеру((byte)ключКамеры, вп.ToString());
			}
			foreach(IПлеер плеер in playerListener.Players)
			{
				string host=((IPlayer)плеер).Host.ToString();
				// IO devices are written only for the host chosen in
				// проверкаИЗаполнениеТаблицТрансляцииИсточников and only if HW data arrived.
				if(host==viewExport_hwHost)
				{
					IIODevices ioDevices=плеер.Сервер.IODevices;
					if(ioDevices!=null)
					{
						IODevicesВПлеере tmp=(IODevicesВПлеере)ioDevices.ОбъектВПлеере;
						if(приходил_HW(tmp.Host.ToString()))
							записьУстройствВводаВыводаВXML(tmp, sri);
					}
				}
			}
			try
			{
				// A save failure is logged as an error, and the storage list is still refreshed
				// afterwards.
				sri.сохранить(new PathString(textBox_ПутьЭкспортаВида.Text));
			}
			catch(Exception ex)
			{				
				logSystem.log_добавитьСобытие(new vi.Событие(ex.Message, vi.ТипСобытияEnum.Ошибка));
			}
		}

		#endregion
	}
}
