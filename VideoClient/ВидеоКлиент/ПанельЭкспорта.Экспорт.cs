/*
 * Drives the export itself on this panel: OnImage receives every packet from the player
 * connections, records which host, camera, sound channel and hardware source sent data, and sends
 * the frame to one of three places. Those are the H264 writer, a single shared storage (written
 * later in playerListener_SkipFrameRequest), or a per-host StorageWriter in хранилища. Progress
 * follows the slowest writer, and playback moves on to the next day when the position returns to
 * zero. The export stops when every player is finished or a write fails. After an export, one
 * StorageRecInfo XML per player lists only the sources that actually sent data. The remaining
 * handlers keep the destination tab, codec list, file names and visual-control flag in step with
 * the chosen mode.
 */
using System;
using ExportPanel.ExportPanel.Logic;
using System.Windows.Forms;
using System.IO;

using Gdi = System.Drawing.Imaging;


using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;

using BalloonCS;

using packetParser;
using vi;

using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент
{
    public partial class ПанельЭкспорта : ВидеоКлиент.ExportPanel, OnImageListener, IПанельЭкспорта
	{
        #region XML-информация экспорта для GRABBER.EXE и PLAYER_PRO

        /// <summary>
        /// Записывает информацию о подключенных и настроенных устройствах ввода-вывода в XML.
        /// </summary>
        private void записьУстройствВводаВыводаВXML(IODevicesВПлеере ioDevices, StorageRecInfo info)
        {
            // Only contacts whose filter is not off (Ничего) go into the storage description; disabled
            // ones are skipped entirely.
            foreach (КонтактВПлеере контакт in ioDevices.Контакты)
            {
                if (контакт.Фильтр != ФильтрПростойEnum.Ничего)
                    info.добавитьКонтакт(контакт);
            }
            foreach (КонтроллерВПлеере контроллёр in ioDevices.Контроллёры)
            {
                // A controller whose filter is on is added itself. Its pins (IАдам) or loops
                // (IВэрс) are then checked one by one, each against its own filter.
                if (контроллёр.Фильтр != ФильтрСложныйEnum.Ничего)
                {
                    info.добавитьКонтролёр(контроллёр);
                    if (контроллёр is IАдам)
                    {
                        // Input and output pins go through the same filter-and-tree test as loops,
                        // in добавитьPinы. The cast assumes both pin collections are PinsВПлеере.
                        добавитьPinы(info, (PinsВПлеере)((IАдам)контроллёр).InPins);
                        добавитьPinы(info, (PinsВПлеере)((IАдам)контроллёр).OutPins);
                    }
                    else if (контроллёр is IВэрс)
                    {
                        foreach (IГруппаШлейфов группаШлейфов in (IВэрс)контроллёр)
                        {
                            foreach (ШлейфВПлеере шлейф in группаШлейфов)
                            {
                                if (шлейф.Фильтр != ФильтрПростойEnum.Ничего)
                                {
                                    // A loop is written only if it has display management and its
                                    // display factory reports it as shown in the tree. A loop with
                                    // a null управлениеОтображением is skipped even when its
                                    // filter is on.
                                    if (шлейф.управлениеОтображением != null && шлейф.управлениеОтображением.фабрикаОтображений.объектОтображаетсяВДереве(шлейф))
                                        info.добавитьШлейф(шлейф);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Записывает XML файл для каждого хранилища.
        /// </summary>
        private void записатьXMLСИменамиДляХранинилищПоСерверам()
        {
            // Each bound is the picked date plus the time-of-day picker's TimeSpan. For example,
            // the start day plus 08:30:00 gives that day at 08:30.
            DateTime начало = НачалоДата.Дата.Add(НачалоВремя.Value),
                     конец = КонецДата.Дата.Add(КонецВремя.Value);
            foreach (IПлеер плеер in playerListener.Players)
            {
                string host = ((Clients.IPlayer)плеер).Host.ToString();
                // One description is built per player and saved to that player's own export path.
                StorageRecInfo info = new StorageRecInfo(плеер.ПутьЭкспорта, плеер.INN);
                // The interval held by the info is only ever widened: the start moves earlier and
                // the end later, never the other way.
                if (начало < info.Начало)
                    info.Начало = начало;
                if (конец > info.Конец)
                    info.Конец = конец;

                // A camera goes in only if it belongs to this player's host and a frame keyed by
                // host plus its number was seen, so silent cameras are left out.
                foreach (ВидеоВПлеере камера in списокКамер)
                    if (камера.Host == host)
                        if (приходилаКамера(камера.Host, камера.ПорядковыйНомер))
                            info.добавитьКамеру(камера);

                foreach (ЗвукВПлеере звук in списокЗвуков)
                    if (звук.Host == host)
                        if (приходилЗвук(звук.Host, звук.AudioChannel))
                            info.добавитьЗвук(звук);

                IIODevices _ioDevices = плеер.Сервер.IODevices;
                if (_ioDevices != null)
                {
                    IODevicesВПлеере ioDevices = (IODevicesВПлеере)_ioDevices.ОбъектВПлеере;
                    // IO devices are written only if a HW packet arrived from this host during the
                    // export.
                    if (приходил_HW(ioDevices.Host.ToString()))
                        записьУстройствВводаВыводаВXML(ioDevices, info);                        
                }
                
                // A failed save is logged as a server error and the loop continues with the next
                // player, so one bad path does not block the others.
                try
                {
                    info.сохранить(плеер.ПутьЭкспорта);
                }
                catch (Exception ex)
                {
                    logSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ОшибкаСервера));
                }
            }
        }

        private void добавитьPinы(StorageRecInfo info, PinsВПлеере pins)
        {
            // Same two-stage gate as loops: the filter must be on and the pin must be shown in the
            // tree.
            foreach (PinВПлеере pin in pins)
                if (pin.Фильтр != ФильтрПростойEnum.Ничего)
                    if (pin.управлениеОтображением != null && pin.управлениеОтображением.фабрикаОтображений.объектОтображаетсяВДереве(pin))
                        info.добавитьPin(pin);
        }
        #endregion

        private void отключитьВизуальныйКонтроль()
        {
            // Turning NeedDecode off on every player stops frames being decoded for display while
            // exporting.
            foreach (IПлеер плеер in playerListener.Players)
                плеер.NeedDecode = false;
        }

        private void включитьВизуальныйКонтроль()
        {
            foreach (IПлеер плеер in playerListener.Players)
                плеер.NeedDecode = true;
        }

        #region события PlayerListener-а
        public override void переОтключитьВизуальныйКонтроль()
        {
            // Outside an export this does nothing. During one, decoding is switched off again
            // whenever visual control is off or the view-export mode is on.
            if(!идётЭкспорт)
                return;
            if (!включёнВизуальныйКонтроль || режимЭкспортаВида) отключитьВизуальныйКонтроль();
                    
        }

        private void playerListener_OnPos(object sender, ScrollEventArgs e)
        {
            // A position of zero marks the end of the current day's playback. If the next-day date
            // has reached or passed the end date the export stops; otherwise it moves on a day.
            // Both run through Invoke on the panel's thread.
            if (e.NewValue == 0)
                if (датаДляПереходаНаДругойДень.CompareTo(КонецДата.Дата) >= 0)
                    Invoke(new NoArgsHandler(stop));
                else
                    Invoke(new NoArgsHandler(перейтиНаДругойДень));
        }

        private void перейтиНаДругойДень()
        {
            // Steps one day forward. The day list for the new day is requested, playback is
            // stopped, seeked to the time index of that moment and restarted, so the seek happens
            // while stopped.
            датаДляПереходаНаДругойДень = датаДляПереходаНаДругойДень.Add(new TimeSpan(1, 0, 0, 0));
            int indexTime = ВремяConverter.time2timeIndex(датаДляПереходаНаДругойДень);
            playerListener.GetDayList(ВремяConverter.date2dayIndex(датаДляПереходаНаДругойДень));
            playerListener.stop(this, false);
            playerListener.перемотка(this, new ScrollEventArgs(ScrollEventType.EndScroll, indexTime));
            playerListener.play(this, EventArgs.Empty);
        }


        private void imageПришёл(string host, int source, EPacketType type)
        {
            // The dictionaries are used as sets: only keys matter, and values stay null. Keys are
            // the host string concatenated with the source number, e.g. "srv" + 3 gives "srv3", or
            // for sound with an AudioChannel built with the MP3 flag. The lookups below must build
            // keys the same way.
            if (PacketTypeHelper.IsSound(type))
                активныеЗвуки[host + new AudioChannel(source, type == EPacketType.Sound_MP3)] = null;
            else if (PacketTypeHelper.IsVideo(type))
                активныеКамеры[host + source] = null;
            else if (type == EPacketType.HW)
                активныеHW[host] = null;
        }

        private bool приходилЗвук(string host, AudioChannel audioChannel)
        {
            // Same key form as imageПришёл: host plus AudioChannel.
            return активныеЗвуки.ContainsKey(host + audioChannel);
        }

        private bool приходилаКамера(string host, int source)
        {
            return активныеКамеры.ContainsKey(host + source);
        }

        private bool приходил_HW(string host)
        {
            return активныеHW.ContainsKey(host);
        }

        public void OnImage(Connections.TClient sender, Buffers.TBuffer Buffer)
        {
            // SP_RES packets never reach progress, arrival tracking or writers, and frames from
            // senders that are not players are dropped too.
            if (Buffer.PacketType == EPacketType.SP_RES)
                return;

// Определить плеер-источник
            Clients.IPlayer player = sender as Clients.IPlayer;
            if (player == null)
                return;

            string host = sender.Host.ToString();

            // Arrival is recorded before the end-of-range check, so a source whose only frames lie
            // past the end still counts as present in the XML.
            imageПришёл(host, Buffer.ImageHeader.source, Buffer.PacketType);

            uint time = Buffer.ImageHeader.time;
            // Progress starts as this frame's time. With a single storage it is replaced by the
            // listener's play time. With per-host writers it is lowered to the smallest positive
            // LastFrameTime, so the bar follows the slowest server. For example, writers at 500
            // and 300 with a frame at 700 show 300. Writers at 0 (set on disconnect) or -1 are
            // ignored.
            минимальноеВремя = time;

            if (отдельноеХранилище != null)
            {
                отдельноеХранилище.LastFrameTime = time;
                минимальноеВремя = playerListener.PlayTime;
            }

            if (хранилища.Count > 0)
            {
                // A host without a writer reads as null here, so frames from it leave the times
                // unchanged.
                if (хранилища[host] != null)
                    ((Clients.StorageWriter)хранилища[host]).LastFrameTime = time;               

                foreach (Clients.StorageWriter writer in хранилища.Values)
                    if (writer.LastFrameTime > 0 && writer.LastFrameTime < минимальноеВремя)
                        минимальноеВремя = writer.LastFrameTime;
            }
            выставитьЗначениеВПрогрессе(минимальноеВремя);

            // A frame past the end is not written. The player is stopped and marked with -1, and
            // the export stops only once all players are finished or disconnected.
            if (time > конец)
            {
                player.Play(0, false);
                sender.LastFrameTime = -1;
                if (всеПлеераСтоятИлиУбежали())
                    Invoke(new NoArgsHandler(stop));
            }
            else if (записьH264 != null)
                записатьВH264(sender, Buffer);
            else if ((отдельноеХранилище != null) || (хранилища.Count > 0))
            {
                // H264 is chosen before any storage. In single-storage mode the frame is not
                // written here: it is captured and handed to the listener with a NullDecoder, and
                // written in playerListener_SkipFrameRequest.
                if (отдельноеХранилище != null)
                {
                    if (!проверкаИтрансляцияИсточника(Buffer, host))
                        return;

                    Buffer.Capture("ПанельЭкспорта.OnImage(), отдельноеХранилище != null");

                    if (!playerListener.AddClient(sender, new Decoders.NullDecoder()))
                    {
                        // If the listener refuses the client, the capture taken just above is
                        // released so the buffer is not held.
                        Buffer.Release("ПанельЭкспорта.OnImage(), отдельноеХранилище != null, !playerListener.AddClient()");
                        return;
                    }
                }
                else
                    записатьВХранилище(host, player, sender, Buffer);
            }
        }

        private bool playerListener_SkipFrameRequest(Connections.IStreamClient client)
        {
            // Writes the client's pending buffer to the single storage first. Then it either
            // passes the buffer on to the decoders for display or releases it. It returns true
            // exactly when the buffer was released here.
            Buffers.TBuffer buffer = ((Connections.TClient)client).OutBuffer;
            записатьВОтдельноеХранилище(buffer, client.Host.ToString());                
            
            if (включёнВизуальныйКонтроль)
                decodersManager.Process((Connections.TClient)client);
            else
                buffer.Release("ПанельЭкспорта.playerListener_SkipFrameRequest(" + client + "), !включёнВизуальныйКонтроль");
                
            return !включёнВизуальныйКонтроль;
        }

        private bool проверкаИтрансляцияИсточника(Buffers.TBuffer Buffer, string host)
        {
            // Log and HW packets are kept only from the single host chosen for each. Video and
            // sound must have an entry in their translation table.
            if (Buffer.PacketType == EPacketType.Log)
            {
                return host == viewExport_logHost;
            }
            else if (Buffer.PacketType == EPacketType.HW)
            {
                return host == viewExport_hwHost;
            }

            object номерИсточника = null;
            if (PacketTypeHelper.IsVideo(Buffer.PacketType))
                номерИсточника = таблицаТрансляцииНомеровКамер[host + Buffer.ImageHeader.source];
            if (PacketTypeHelper.IsSound(Buffer.PacketType))
                номерИсточника = таблицаТрансляцииНомеровЗвуков[host + new AudioChannel(Buffer.ImageHeader.source, Buffer.PacketType == EPacketType.Sound_MP3)];
            if (номерИсточника == null)
                return false;

            // Byte 4 of the image header is overwritten with the translated number, so sources
            // from several servers get distinct numbers in the shared storage. For example, a
            // table entry mapping "srvA"+2 to 5 makes the byte 5. The cast unboxes, so the table
            // values must be stored as bytes.
            Buffer.pimageheader[4] = (byte)номерИсточника;
            return true;
        }
        #endregion
        
        #region запись кадров в хранилища и другие приёмники
        /// <summary>
        /// Запись кадра в хранилище экспорта.
        /// </summary>
        /// <param name="Buffer">Кадр.</param>
        /// <param name="host">host источника кадра.</param>
        private void записатьВОтдельноеХранилище(Buffers.TBuffer Buffer, string host)
        {
            // On a write failure the export is stopped on the panel's thread and the error logged
            // with the storage path.
            if (!отдельноеХранилище.Write(Buffer))
            {
                string сообщение = "Ошибка записи на диск при экспорте в папку \"" + отдельноеХранилище.Path + "\"";
                Invoke(new NoArgsHandler(stop));
                logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаСервера));
            }
        }
        
        /// <summary>
        /// Запись кадра в хранилище экспорта.
        /// </summary>
        /// <param name="host">host источника кадра.</param>
        /// <param name="player">Предок источника кадра</param>
        /// <param name="client">Источник кадра.</param>
        /// <param name="Buffer">Кадр.</param>
        private void записатьВХранилище(string host, Clients.IPlayer player, Connections.TClient client, Buffers.TBuffer Buffer)
        {
            // A failed writer is destroyed and removed, so later frames from that host are dropped
            // at the null check. Its player is stopped and marked -1. The whole export stops only
            // if no other player can still deliver frames.
            Clients.StorageWriter writer = (Clients.StorageWriter)хранилища[host];
            if (writer != null)
                if (!writer.Write(Buffer))
                {
                    writer.Destroy();
                    хранилища.Remove(host);
                    player.Play(0, false);
                    client.LastFrameTime = -1;
                    if (всеПлеераСтоятИлиУбежали())
                        Invoke(new NoArgsHandler(stop));

                    string сообщение = "Ошибка записи на диск при экспорте в папку \"" + writer.Path + "\"";
                    logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаСервера));
                }
        }

        /// <summary>
        /// Запись кадра в H264-формат.
        /// </summary>
        /// <param name="sender">Источник кадра.</param>
        /// <param name="Buffer">Кадр</param>
        private void записатьВH264(Connections.TClient sender, Buffers.TBuffer Buffer)
        {
            EPacketType packetType = Buffer.PacketType;
            int source = Buffer.ImageHeader.source;

            // Packets that are neither video nor sound, such as logs and hardware, are silently
            // skipped for H264.
            if (!PacketTypeHelper.IsVideo(packetType) && !PacketTypeHelper.IsSound(packetType))
                return;

            // Any non-PRO audio or video stops the whole export and shows the balloon with the
            // H264 limits.
            if (!PacketTypeHelper.IsPRO(packetType))
            {
                string сообщение = "Получены данные, которые не могут быть записаны в H264-формат. Экспорт прекращён.";
                МаркерИсточника маркерИсточника = new МаркерИсточника(sender.Host, source, PacketTypeHelper.IsVideo(packetType) ? ТипИсточникаEnum.Камера : ТипИсточникаEnum.ЗвуковойКанал);
                logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаВхода, маркерИсточника));
                showBaloonH264();
                Invoke(new NoArgsHandler(stop));
                return;

            }
            bool exceptionSource = false;
            // The first packet fixes the server, the camera and the sound channel. A null server
            // or a negative number means not yet chosen. For example, video from source 2 sets the
            // camera to 2, and later video from source 3 stops the export.
            if (экспортируемСПРОСервера == null)
                экспортируемСПРОСервера = sender.Host.ToString();
            else if (экспортируемСПРОСервера != sender.Host.ToString())
                exceptionSource = true;

            if (PacketTypeHelper.IsVideo(packetType))
            {
                if (экспортируемПРОкамеру < 0)
                    экспортируемПРОкамеру = source;
                else if (экспортируемПРОкамеру != source)
                    exceptionSource = true;
            }
            else if (PacketTypeHelper.IsSound(packetType))
            {
                if (экспортируемПРОзвук < 0)
                    экспортируемПРОзвук = source;
                else if (экспортируемПРОзвук != source)
                    exceptionSource = true;
            }
            if (exceptionSource)
            {
                string сообщение = "Получены данные, более чем с одного источника. Экспорт прекращён.";
                МаркерИсточника маркерИсточника = new МаркерИсточника(sender.Host, source, PacketTypeHelper.IsVideo(packetType) ? ТипИсточникаEnum.Камера : ТипИсточникаEnum.ЗвуковойКанал);
                logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаВхода, маркерИсточника));
                showBaloonH264();
                Invoke(new NoArgsHandler(stop));
                return;
            }
            записьH264.записать(Buffer);
        }

        private void showBaloonH264()
        {

            // May be called from the receive thread, so it re-queues itself on the panel's thread
            // with BeginInvoke.
            if (InvokeRequired)
            {
                BeginInvoke(new NoArgsHandler(showBaloonH264));
                return;
            }

            try
            {
                // The balloon is created once, anchored to the destination combo box, and reused.
                // Any exception while showing it is swallowed.
                if (baloonFor_radioButton_H264 == null)
                {
                    baloonFor_radioButton_H264 = new BalloonCS.MessageBalloon(comboBox_Destination);
                    baloonFor_radioButton_H264.Title = "Внимание!";
                    baloonFor_radioButton_H264.Text = "В формат H264 можно экспортировать только MPEG4 аудио-видеоданные и только с одной камеры и одного звукового канала.";
                    baloonFor_radioButton_H264.TitleIcon = BalloonCS.TooltipIcon.Warning;
                    baloonFor_radioButton_H264.Align = BalloonCS.BalloonAlignment.Left;
                }
                baloonFor_radioButton_H264.Show();
            }
            catch
            {
            }
        }

        private void hideBaloonH264()
        {
            if (baloonFor_radioButton_H264 != null)
                baloonFor_radioButton_H264.Hide();

        }

        #endregion

        /// <summary>
        /// Проверяет, дошёл ли кадры всех плееров до конца или прервано соединение
        /// и мы не можем получить следующий кадр.
        /// </summary>
        bool всеПлеераСтоятИлиУбежали()
        {
            // Returns false as soon as one player is connected and not yet past the end. An empty
            // player list yields true.
            foreach (Clients.IPlayer плеер in playerListener.Players)
            {
                bool сервер_отключён = плеер.СостояниеПлеера != Clients.СостояниеПлеераEnum.Подключён;
                bool плеер_доигран = плеер.ПозицияПлеера > конец;
                if (!сервер_отключён && !плеер_доигран)
                    return false;
            }
            return true;
        }

        #region выставление значения в прогрессбаре
        private void выставитьЗначениеВПрогрессе(long value)
        {
            // called for each packet on the connection's receive thread: the bar and the label are changed on the panel's thread
            if (InvokeRequired)
            {
                BeginInvoke(new Action<long>(выставитьЗначениеВПрогрессе), value);
                return;
            }
            // The value is clamped to the bar's range before the int cast. The same clamped value
            // is then read as a time index for the label.
            if (value < progressBar.Minimum)
                value = progressBar.Minimum;
            else if (value > progressBar.Maximum)
                value = progressBar.Maximum;

            progressBar.Value = (int)value;

            DateTime time = ВремяConverter.timeIndex2time((int)value);
            КонтрольПоВремени.Text = time.TimeOfDay.ToString();
        }
        #endregion

        #region Ориентированные на пользователя события управления плеером: выбор дат и времени
        private void button_Плеер_Click(object sender, System.EventArgs e)
        {
            // Passes the click on to the main form's export menu handler.
            главнаяФорма.ГлавнаяФорма.menuItem_Экспорт_Click(this, EventArgs.Empty);
        }

        private void НачалоВремя_TextChanged(object sender, System.EventArgs e)
        {
            КонтрольПоВремени.Text = НачалоВремя.Text;
        }

        private void камера_СменаФильтра(IОбъектСФильтром sender)
        {
            ВидеоВПлеере камера = (ВидеоВПлеере)sender;
            // Attaches to or detaches from the camera according to its filter. If its server's
            // player is in the listener, the day list is re-requested. Otherwise the main form's
            // day list is cleared and the start day reselected.
            if (камера.ФильтрКамеры != ФильтрКамерыEnum.Ничего)
                привязатьсяККамере(камера);
            else
                отвязатьсяОтКамеры(камера);

            if (playerListener.Contains(((IСерверПлеера)камера.Сервер).Плеер))
                ((IСерверПлеера)камера.Сервер).Плеер.GetDaysList();
            else
            {
                главнаяФорма.ГлавнаяФорма.полученСписокДнейСЗаписями(null);
                логикаПлеера.выборДня(НачалоДата.Дата);
            }            
        }

        private void звук_СменаФильтра(IОбъектСФильтром sender)
        {
            ЗвукВПлеере звук = (ЗвукВПлеере)sender;
            // Same flow as the camera case, for a sound channel.
            if (звук.ФильтрЗвука != ФильтрПростойEnum.Ничего)
                привязатьсяКЗвуку(звук);
            else
                отвязатьсяОтЗвука(звук);

            if (playerListener.Contains(((IСерверПлеера)звук.Сервер).Плеер))
                ((IСерверПлеера)звук.Сервер).Плеер.GetDaysList();
            else
            {
                главнаяФорма.ГлавнаяФорма.полученСписокДнейСЗаписями(null);
                логикаПлеера.выборДня(НачалоДата.Дата);
            }
        }

        private void НачалоДата_ВыбранДень(object sender, EventArgs e)
        {
            // Copies Дата2 into the end picker whenever it differs from Дата.
            if (НачалоДата.Дата != НачалоДата.Дата2)
                КонецДата.Дата = НачалоДата.Дата2;
        }

        private void плеер_СерверОтключён(IСерверПлеера сервер)
        {
            // Disconnects outside an export are ignored.
            if (!идётЭкспорт)
                return;

            string сообщение = "Прекращён экспорт с сервера " + сервер.Host;
            logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Информационное, сервер.Маркер));

            Clients.StorageWriter writer = (Clients.StorageWriter)хранилища[сервер.Host.ToString()];
            // Zero makes OnImage's minimum skip this writer, so the progress bar is no longer held
            // back by the lost server.
            if (writer != null)
                writer.LastFrameTime = 0;

            if (playerListener.Count == 0)
            {
                Invoke(new NoArgsHandler(stop));                
                logSystem.log_добавитьСобытие(new Событие("Экспорт остановлен.", ТипСобытияEnum.Информационное));
            }
        }

        private void записьAVI_errorsHandling(string message)
        {
            string сообщение = "Ошибка при записи avi-файла: " + message;
            logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаСервера));

            // Repeated AVI errors log every time but queue only one stop. BeginInvoke does not
            // block the writer's thread.
            if (!посылалиСтоп)
            {
                посылалиСтоп = true;
                BeginInvoke(new NoArgsHandler(stop));
            }
        }
        #endregion

        private void button_файл_Click(object sender, EventArgs e)
        {
            SaveFileDialog choiseDialog = new SaveFileDialog();
            choiseDialog.Title = "Сохранить запись в файл";
            choiseDialog.InitialDirectory = Environment.CurrentDirectory;
            TextBox textBox = null;
            // Only the AVI and WAV modes have a file to pick; any other mode returns without
            // showing the dialog.
            if (режимЭкспортаВ_AVI)
            {
                choiseDialog.DefaultExt = defaultAVIExtension;
                choiseDialog.Filter = "Видеозаписи (*.avi)|*.avi|Все файлы|*.*";
                textBox = textBox_Файл_AVI;
            }
            else if (режимЭкспортаВ_WAV)
            {
                choiseDialog.DefaultExt = defaultWAVExtension;
                choiseDialog.Filter = "Аудиозаписи (*.wav)|*.wav|Все файлы|*.*";
                textBox = textBox_File_WAV;
            }
            else
                return;

            // An existing file can be chosen without an overwrite prompt. The current name is
            // pre-filled only when it is a valid file name.
            choiseDialog.OverwritePrompt = false;
            if (допустимоеИмяФайла(textBox.Text))
                choiseDialog.FileName = textBox.Text;

            if (choiseDialog.ShowDialog(this) == DialogResult.OK)
                textBox.Text = choiseDialog.FileName;
        }

        private void button_СвойстваКодека_Click(object sender, System.EventArgs e)
        {
            CodecInfo выбранныйФильтр = (CodecInfo)comboBox_кодек_AVI.SelectedItem;
            // Errors from the codec's own settings dialog are logged and not rethrown.
            try
            {
                ЗаписьAVI.ОтобразитьНастройки(выбранныйФильтр.codec, Handle);
            }
            catch
            {
                string сообщение = "Диалог свойств кодека выполнил действие с ошибкой и будет закрыт.";
                logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаСервера));

            }
        }

        private void comboBox_кодек_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            CodecInfo выбранный = (CodecInfo)comboBox_кодек_AVI.SelectedItem;
            // The properties button is enabled only for a codec that reports it can be configured.
            button_СвойстваКодека.Enabled = ЗаписьAVI.фильтрНастраивается(выбранный.codec);
        }

        private void button_H264FileBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog choiseDialog = new SaveFileDialog();
            choiseDialog.Title = "Сохранить запись в файл";
            choiseDialog.InitialDirectory = Environment.CurrentDirectory;
            choiseDialog.DefaultExt = default264Extension;
            choiseDialog.Filter = "Видеозаписи (*.264)|*.264|Видеозаписи (*.avi)|*.avi|Все файлы|*.*";
            choiseDialog.OverwritePrompt = false;
            if (допустимоеИмяФайла(textBox_H264File.Text))
                choiseDialog.FileName = textBox_H264File.Text;

            if (choiseDialog.ShowDialog(this) == DialogResult.OK)
                textBox_H264File.Text = choiseDialog.FileName;
        }

        #region служебные функции экспорта
        /// <summary>
        /// Генерирует имя файла согласно списку подключённых камер и звуков.
        /// Вид имени файла: (камеры или звуки через _)(дата начала_время начала-дата конца_время конца)
        /// </summary>
        private string сгенерироватьИмяФайла()
        {
            string res = string.Empty;
            foreach (IПлеер плеер in playerListener.Players)
            {
                // For each player the names of the inputs whose bits 0–15 are set are appended.
                // For example, a cammask of 0b101 adds inputs 0 and 2. Sound devices are used only
                // when the camera mask is zero. The trailing '_' is trimmed, then the period is
                // added with '.' and ':' replaced by '_', e.g. "K1_K2(<start date>_<start
                // time>-<end date>_<end time>)". Date text follows the current culture.
                uint cammask = плеер.filter.cammask;
                uint soundmask = плеер.filter.ext_audio_mask;
                if (cammask != 0)
                {
                    for (int i = 0; i < 16; i++)
                        if ((cammask & (1 << i)) != 0)
                        {
                            IВидеовход видеовход = плеер.Сервер.Видеоустройства[i];
                            if (видеовход != null)
                                res = res + видеовход + "_";
                        }
                }
                else if (soundmask != 0)
                {
                    for (int i = 0; i < 16; i++)
                        if ((soundmask & (1 << i)) != 0)
                        {
                            IАудиоустройство аудиоустройство = плеер.Сервер.Аудиоустройства[i];
                            if (аудиоустройство != null)
                                res = res + аудиоустройство + "_";
                        }
                }
            }
            res = res.TrimEnd('_');

            return res + "(" + НачалоДата.Дата.ToShortDateString().Replace('.', '_') +
            "_" + НачалоВремя.Value.ToString().Replace(':', '_') + "-" +
            КонецДата.Дата.ToShortDateString().Replace('.', '_') +
            "_" + КонецВремя.Value.ToString().Replace(':', '_') + ")";
        }
        #endregion

        public delegate void ПутьЭкспортаВидаИзменёнHandler(string путьЭкспортаВида);

        private void radioButton_разбивкаПоСерверам_CheckedChanged(object sender, EventArgs e)
        {
            // The view-export path controls are usable only in the one-folder mode. The
            // destination handler then reapplies the per-mode settings.
            textBox_ПутьЭкспортаВида.Enabled = button_ПутьЭкспортаВида_Обзор.Enabled = radioButton_вОднуПапку.Checked;
            comboBox_Destination_SelectedIndexChanged(sender, e);
        }

        private void comboBox_Destination_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The tab index follows the combo index, so both must keep the same order. Old codecs
            // are released before the list is cleared.
            tabControl_Destination.SelectedIndex = comboBox_Destination.SelectedIndex;

            foreach (CodecInfo codec in comboBox_кодек_AVI.Items)
                codec.ReleaseCodec();
            comboBox_кодек_AVI.Items.Clear();

            if (режимЭкспортаВ_AVI)
            {
                // The uncompressed entry, with a zero handle, is always first and selected by
                // default. A codec found by name replaces that selection.
                comboBox_кодек_AVI.Items.Add(new CodecInfo("[без сжатия]", IntPtr.Zero));
                comboBox_кодек_AVI.SelectedIndex = 0;
                foreach (CodecInfo codec in ЗаписьAVI.GetFilters(true))
                {
                    comboBox_кодек_AVI.Items.Add(codec);
                    if (codec.name == "Microsoft Video 1")
                        comboBox_кодек_AVI.SelectedIndex = comboBox_кодек_AVI.Items.Count - 1;

                }
            }

            // Visual control can be toggled only for storage and H264. AVI and WAV force it on.
            ВизуальныйКонтроль.Enabled = режимЭкспортаВХранилище || режимЭкспортаВ_H264;
            ВизуальныйКонтроль.Checked = режимЭкспортаВ_AVI || режимЭкспортаВ_WAV;

            // File modes switch the current directory to the Personal folder, which the file
            // dialogs use as their initial directory.
            if (режимЭкспортаВ_H264 || режимЭкспортаВ_AVI || режимЭкспортаВ_WAV)
                Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (режимЭкспортаВ_H264)
            {
                // A name built from the selected sources and the period is proposed and selected
                // for editing, and the H264 limits balloon is shown.
                textBox_H264File.Text = сгенерироватьИмяФайла() + ".264";
                textBox_H264File.Focus();
                textBox_H264File.SelectAll();

                showBaloonH264();

            }
            else
                hideBaloonH264();
        }

        private void button_ПутьЭкспортаВида_Обзор_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            // An empty path field opens the dialog at the Personal folder.
            folderBrowserDialog.SelectedPath = textBox_ПутьЭкспортаВида.Text != string.Empty ? textBox_ПутьЭкспортаВида.Text : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folderBrowserDialog.ShowNewFolderButton = true;
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                textBox_ПутьЭкспортаВида.Text = folderBrowserDialog.SelectedPath;
        }

        private void textBox_ПутьЭкспортаВида_TextChanged(object sender, EventArgs e)
        {
            if(ib != null)
                ib.Invoke(textBox_ПутьЭкспортаВида.Text);
            ПутьЭкспортаВидаИзменёнInvoke(textBox_ПутьЭкспортаВида.Text);
        }

        private void ВизуальныйКонтроль_CheckedChanged(object sender, EventArgs e)
        {
            // Read by OnImage's single-storage path and by playerListener_SkipFrameRequest to
            // decide between decoding and releasing each frame.
            включёнВизуальныйКонтроль = ВизуальныйКонтроль.Checked;
        }
    }
}
