/*
 * Records an export as separate temporary files named after the target and then merges them into
 * the MKV with mkvmerge. Начать opens a raw video stream, a timecode v4 file and an SRT file.
 * записатьВидео splits each video buffer into frames, appends their bytes and writes one timestamp
 * and possibly one subtitle per frame. записатьЗвук decodes audio into a WAV file, which is
 * created only when audio arrives. закончить closes everything, rewrites the timestamps when a
 * time gap was seen and starts mkvmerge in a console window; when the merge ends or fails, the
 * temporary files are deleted if deleteTempFiles is set.
 */
namespace ExportPanel.ExportPanel.Logic {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using Buffers;
    using CommonControls.Dialogs;
    using Decoders;
    using packetParser;
    using Utils;
    using vi;
    using ВидеоКлиент;
    using ВидеоКлиент.Логика;
    using Консоль = ВидеоКлиент.Логика.Консоль;

    public class ЗаписьMKV {
        /// <summary>
        /// Created once per instance and shared by every call of записатьЗвук, across exports too.
        /// </summary>
        Lazy<TDecodedBuffer> decodedBuffer = new Lazy<TDecodedBuffer>(() => new TDecodedBuffer(null, 0));
        ВидеоКлиент.IДиалогManager диалогManager;
        readonly bool deleteTempFiles;
        readonly Func<AudioCodecType> getAudioCodecType;
        IWin32Window owner;
        /// <summary>
        /// Delta packets are dropped until an I-frame has been seen since Начать.
        /// </summary>
        bool wasIFrame;
        /// <summary>
        /// Timestamp of the last I-frame (time*1000 + speed*40); delta frames are timed as offsets
        /// from it.
        /// </summary>
        long IFrameTimeStamp;
        /// <summary>
        /// Source timestamp that maps to MKV time 0; -1 until the first frame is written, and moved
        /// when a jump is clamped.
        /// </summary>
        long timeStampBase;
        ILogSystem logSystem;
        string имяФайла;
        /// <summary>
        /// Passed to mkvmerge, negated, as the sync offset of the WAV track; 0 adds no offset.
        /// </summary>
        readonly int forseSoundMs;
        string имяФайлаRaw;
        string имяФайлаTimeStamps;
        string имяФайлаTimeStampsOld;
        string имяФайлаSubtitles;
        string имяФайлаWav;
        FileStream fileData;
        StreamWriter fileTimeStamps;
        StreamWriter fileSubtitles;
        ulong bytesWrited;
        int srtNo;
        long srtTimeStart;
        /// <summary>
        /// Time index that opened the current subtitle interval; 0 means no interval is open yet.
        /// </summary>
        uint prevFrameTimeIndex;
        /// <summary>
        /// MKV time of the last written frame; each next frame gets a strictly larger value.
        /// </summary>
        long prevMkvTime;
        long prevTimeStamp;
        DecodeStatistic decodeStatistic = new DecodeStatisticPlayer();
        Lazy<ЗаписьWAV> записьWAV;
        Lazy<AudioDecoderHelper> audioDecoder;
        /// <summary>The console of the merge still running, null once it has ended.</summary>
        Консоль консоль;
        /// <summary>
        /// First non-zero time gap seen since the last successful rewrite; when set, закончить
        /// rewrites the '+' timestamp lines with this step, and when it is positive, later
        /// sub-frames without a gap of their own also advance by it.
        /// </summary>
        int? firstGapCorrection = null;

        public ЗаписьMKV(string имяФайла, int forseSoundMs, ILogSystem logSystem, System.Windows.Forms.IWin32Window owner, ВидеоКлиент.IДиалогManager диалогManager, bool deleteTempFiles, Func<AudioCodecType> getAudioCodecType) {
            this.owner = owner;
            this.диалогManager = диалогManager;
            this.deleteTempFiles = deleteTempFiles;
            this.getAudioCodecType = getAudioCodecType;
            this.имяФайла = имяФайла;
            this.forseSoundMs = forseSoundMs;
            // Temporary names are derived from the target, e.g. "a.mkv" gives "a.mkv.raw",
            // "a.mkv.timestamps", "a.mkv.srt" and "a.mkv.wav".
            имяФайлаRaw = имяФайла + ".raw";
            имяФайлаTimeStamps = имяФайла + ".timestamps";
            имяФайлаTimeStampsOld = имяФайлаTimeStamps + "_old";
            имяФайлаSubtitles = имяФайла + ".srt";
            имяФайлаWav = имяФайла + ".wav";
            this.logSystem = logSystem;
        }

        #region Writer

        /// <summary>
        /// Resets per-export timing state; an export still open is finished first, which also
        /// launches the merge for it. A merge still running reads the same temporary files, so it
        /// is waited for and its end handled before the files are made again.
        /// </summary>
        public bool Начать() {
            wasIFrame = false;
            timeStampBase = -1;
            prevTimeStamp = -1;
            srtNo = 1;
            srtTimeStart = 0;
            prevFrameTimeIndex = 0;
            prevMkvTime = 0;

            if (fileData != null)
                закончить();
            // The handler is detached before waiting, so the end of that merge is handled by the
            // direct call below and not by the event, before Start recreates the files.
            if (консоль != null) {
                консоль.EndProcess -= консоль_EndProcess;
                консоль.WaitForExit();
                консоль_EndProcess(консоль, 0);
            }

            return Start();
        }

        /// <summary>
        /// Only a failure to create the raw file aborts the start; timestamps and subtitles are
        /// optional, and their writers stay null when they cannot be created, which turns their
        /// writes into no-ops.
        /// </summary>
        bool Start() {
            bytesWrited = 0;
            try {
                fileData = File.Create(имяФайлаRaw);
            } catch (Exception ex) {
                string msg = "Ошибка создания файла \"" + имяФайлаRaw + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                return false;
            }
            try {
                fileTimeStamps = new StreamWriter(имяФайлаTimeStamps);
            } catch (Exception ex) {
                string msg = "Ошибка создания файла \"" + имяФайлаTimeStamps + "\" : " + ex.Message + ". Информация о скорости потока не будет записана.";
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
            }
            // Header of mkvmerge's timecode format v4: each following line holds one frame time in
            // milliseconds.
            writeTimeStamp("# timecode format v4");
            try {
                fileSubtitles = new StreamWriter(имяФайлаSubtitles, false, Encoding.UTF8);
            } catch (Exception ex) {
                string msg = "Ошибка создания файла \"" + имяФайлаSubtitles + "\" : " + ex.Message + ". Субтитры не будут записаны.";
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
            }
            // Both are lazy, so the WAV file is created and the codec type is asked for only when
            // the first audio packet arrives; an export without sound leaves no WAV for mkvmerge.
            записьWAV = new Lazy<ЗаписьWAV>(() => new ЗаписьWAV(имяФайлаWav));
            audioDecoder = new Lazy<AudioDecoderHelper>(() => new AudioDecoderHelper(logSystem) { BitStream = getAudioCodecType() });
            return true;
        }

        /// <summary>
        /// Any write failure closes and deletes the timestamps file and drops the writer, so the
        /// rest of the export continues without it and mkvmerge is run without --timecodes.
        /// </summary>
        void writeTimeStamp(string value) {
            try {
                if (fileTimeStamps != null)
                    fileTimeStamps.WriteLine(value);
            } catch (Exception ex) {
                string msg = "Ошибка записи в файл \"" + имяФайлаTimeStamps + "\" : " + ex.Message + ". Информация о скорости потока не будет записана.";
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                fileTimeStamps.Close();
                File.Delete(имяФайлаTimeStamps);
                fileTimeStamps = null;
            }
        }

        /// <summary>
        /// Emits one numbered SRT entry each time the source time index changes; the entry spans
        /// from the MKV time of the previous change to this frame's MKV time.
        /// </summary>
        void writeSubtitle(string camTitle, uint timeIndex, long mkvTime) {
            if (timeIndex == prevFrameTimeIndex) return;
            // First frame after Начать: nothing is written, only the start of the interval is
            // recorded.
            if (prevFrameTimeIndex == 0) { // flush after switch
                srtTimeStart = mkvTime;
                prevFrameTimeIndex = timeIndex;
                return;
            }
            string s = srtNo + "\r\n";
            s += toSrtTimeFormat(srtTimeStart) + " --> " + toSrtTimeFormat(mkvTime) + "\r\n";
            s += camTitle + "  " + TimeConverter.timeIndex2time(timeIndex) + "\r\n";
            srtNo++;
            srtTimeStart = mkvTime;
            prevFrameTimeIndex = timeIndex;

            // A failed write disables subtitles for the rest of the export, the same way as for
            // timestamps.
            try {
                if (fileSubtitles != null)
                    fileSubtitles.WriteLine(s);
            } catch (Exception ex) {
                string msg = "Ошибка записи в файл \"" + имяФайлаSubtitles + "\" : " + ex.Message + ". Субтитры не будут записаны.";
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                fileSubtitles.Close();
                File.Delete(имяФайлаSubtitles);
                fileSubtitles = null;
            }
        }

        /// <summary>
        /// Formats milliseconds as SRT time; 3723004 gives "01:02:03,004". hh is the hour component
        /// only, so whole days are dropped.
        /// </summary>
        static string toSrtTimeFormat(long time) {
            return TimeSpan.FromMilliseconds(time).ToString(@"hh\:mm\:ss\,fff");
        }

        /// <summary>
        /// Closes every output of the current export; the merge starts only if the raw file closed
        /// without error, otherwise the temporary files are removed.
        /// </summary>
        public bool закончить() {
            bool res = true;
            if (fileData != null) {
                try {
                    fileData.Close();
                } catch (Exception ex) {
                    string msg = "Ошибка закрытия файла \"" + имяФайлаRaw + "\" : " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                    res = false;
                } finally {
                    fileData = null;
                }
            }

            closeStreamWriter(ref fileTimeStamps, имяФайлаTimeStamps);
            // Runs after the timestamps writer is closed, because it renames and rereads that
            // file.
            PostProcessTimeStampsFile();
            closeStreamWriter(ref fileSubtitles, имяФайлаSubtitles);
            // Touched only if audio was recorded, so no WAV file or decoder is created just to be
            // closed.
            if (записьWAV.IsValueCreated)
                записьWAV.Value.закончить();
            if (audioDecoder.IsValueCreated)
                audioDecoder.Value.Dispose();

            if (res)
                mkvmerge();
            else
                удалитьВременныеФайлы();

            return res;
        }

        private void PostProcessTimeStampsFile() {
            if (firstGapCorrection == null) return;
            try {
                if (File.Exists(имяФайлаTimeStampsOld))
                    File.Delete(имяФайлаTimeStampsOld);
                // The original is kept as the _old file, which удалитьВременныеФайлы also removes.
                File.Move(имяФайлаTimeStamps, имяФайлаTimeStampsOld);
                using ( StreamWriter newTimeStampsWriter = new StreamWriter(имяФайлаTimeStamps) ) {

                    int currentShift = 0;
                    int readedValue = 0;

                    foreach ( string line in File.ReadLines(имяФайлаTimeStampsOld) ) {
                        if ( line.StartsWith("+") == false ) {
                            newTimeStampsWriter.WriteLine(line);
                            // TryParse sets readedValue to 0 when the line is not a number, as
                            // with the header.
                            int.TryParse(line, out readedValue);
                            currentShift = firstGapCorrection.Value;
                        } else {
                            int value;
                            // int.TryParse accepts the leading '+', so these lines parse; lines
                            // that fail to parse are dropped.
                            if ( int.TryParse(line, out value) ) {
                                value = readedValue + currentShift;
                                currentShift += firstGapCorrection.Value;
                                newTimeStampsWriter.WriteLine(value.ToString());
                            }
                        }
                    }
                }

                // Cleared only on success, so the gap is not carried into the next export.
                firstGapCorrection = null;
            } catch ( Exception ex ) {
                string msg = "Ошибка постобработки файла меток времени" + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
            }
        }

        /// <summary>
        /// Runs only when deleteTempFiles is set; the merged MKV is not in the list.
        /// </summary>
        void удалитьВременныеФайлы() {
            if (deleteTempFiles)
                deleteFiles(имяФайлаRaw, имяФайлаTimeStamps, имяФайлаSubtitles, имяФайлаWav, имяФайлаTimeStampsOld);
        }

        /// <summary>
        /// Taken by ref so that the field itself is nulled, even when Close throws.
        /// </summary>
        void closeStreamWriter(ref StreamWriter writer, string fileName) {
            if (writer != null) {
                try {
                    writer.Close();
                } catch (Exception ex) {
                    string msg = "Ошибка закрытия файла \"" + fileName + "\" : " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                } finally {
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Errors are ignored per file, so one file that cannot be deleted does not stop the
        /// others.
        /// </summary>
        void deleteFiles(params string[] files) {
            foreach (string file in files) {
                try {
                    if (File.Exists(file))
                        File.Delete(file);
                } catch { }
            }
        }

        /// <summary>
        /// Appends one frame's bytes, its timestamp and its subtitle. Source timestamps become MKV
        /// milliseconds that strictly increase: a frame earlier than the last one is held at the
        /// last time, a jump of more than 4 s is cut to 1 s, and an equal time is pushed 30 ms
        /// later.
        /// </summary>
        bool записатьВидео(byte[] data, int offset, int dataSize, long timeStamp, string camTitle, uint timeIndex, bool isDeltaWithoutGap) {
            if (fileData == null)
                return false;

            if (timeStampBase < 0)
                timeStampBase = timeStamp;

            try {
                fileData.Write(data, offset, dataSize);
                bytesWrited += (uint)dataSize;
            } catch (Exception ex) {
                string msg = "Ошибка записи файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                // A failed write ends the export; закончить still starts the merge for what was
                // written if the raw file closes.
                закончить();
                return false;
            }
            long mkvTime = Math.Max(timeStamp - timeStampBase, prevMkvTime);
            // E.g. with prevMkvTime 5000 and a relative time of 12000, mkvTime becomes 6000 and
            // timeStampBase moves so this timestamp maps to 6000; later frames continue from there
            // instead of keeping the gap.
            if (mkvTime - prevMkvTime > 4000) {
                mkvTime = prevMkvTime + 1000;
                timeStampBase = timeStamp - mkvTime;
            }
            // Equal times, including times clamped up to prevMkvTime, move from e.g. 5000 to 5030.
            if (mkvTime == prevMkvTime)
                mkvTime += 30;
            prevMkvTime = mkvTime;

            // A '+' line marks a delta frame timed only by its step byte;
            // PostProcessTimeStampsFile replaces these lines when a gap was recorded.
            if (isDeltaWithoutGap)
                writeTimeStamp("+" + mkvTime);
            else
                writeTimeStamp(mkvTime.ToString());

            writeSubtitle(camTitle, timeIndex, mkvTime);

            return true;
        }

        /// <summary>
        /// Splits one video buffer into frames and writes each one. A non-delta buffer is written
        /// as a single frame covering its whole DataSize. A delta buffer repeats a 4-byte length, a
        /// step byte and the frame; each frame is timed from the last I-frame by step*10 ms, or by
        /// the time gap when decodeStatistic reports one.
        /// </summary>
        public void записатьВидео(TBuffer buffer, string camTitle) {
            packetParser.EPacketType packetType = buffer.PacketType;
            byte[] data2 = buffer.buffer;
            int offset = 0;
            int dataSize = buffer.DataSize;
            int dataSize2 = dataSize;
            int dataSizeF = dataSize;
            const int sizeFieldLength = 4;

            int idx = 0;
            long frameTimeStamp = 0;
            byte[] buffSizeField = new byte[sizeFieldLength];

            decodeStatistic.CalcTimegap(buffer, TimeConverter.timeIndexMs2time(prevMkvTime));
            int currentTimeGap = decodeStatistic.GetCalculatedTimegap(PacketTypeHelper.IsSubstream(packetType));
            bool isTimeGap = currentTimeGap != 0;
            // Only the first non-zero gap since the last rewrite is kept; it drives the later
            // sub-frame timing and the timestamps rewrite.
            if ( isTimeGap && firstGapCorrection == null ) firstGapCorrection = currentTimeGap;

            bool isDeltaWithoutGap;

            if (PacketTypeHelper.IsDelta(packetType)) {
                if (!wasIFrame) return;
                isDeltaWithoutGap = true;
                offset = 5;
                dataSize2 = BitConverter.ToInt32(data2, 0);
                // Step byte 3 gives 30 ms after the I-frame time.
                idx = data2[4]*10;
                if (idx < 0) idx += 100;
                frameTimeStamp = IFrameTimeStamp + ( isTimeGap ? currentTimeGap : idx );
            } else {
                isDeltaWithoutGap = false;
                wasIFrame = true;
                // E.g. time 100 and speed 2 give 100080.
                frameTimeStamp = IFrameTimeStamp = buffer.ImageHeader.time*1000 + buffer.ImageHeader.speed*40;
            }

            int numPacket = 0;

            while (true) {
                // A negative length, or one that reaches past DataSize, ends the buffer.
                if ((dataSize2 < 0) ||
                    (offset + dataSize2 > dataSizeF))
                    return;

                // The 4 bytes after the frame hold the next length; they are saved and zeroed
                // while the frame is written, then restored before being read.
                if (offset + dataSize2 + sizeFieldLength <= dataSizeF) {
                    Array.Copy(data2, offset + dataSize2, buffSizeField, 0, sizeFieldLength);
                    Array.Clear(data2, offset + dataSize2, sizeFieldLength);
                }

                // Marked with '+' only for delta frames without a gap; a false result (no open
                // export or a failed write) drops the rest of the buffer.
                if (!записатьВидео(buffer.buffer, offset, dataSize2, frameTimeStamp, camTitle, buffer.ImageHeader.time, isTimeGap == false && isDeltaWithoutGap))
                    return;

                // Remaining bytes, less this frame and a 5-byte header; e.g. DataSize 205 with a
                // 100-byte first frame leaves 100, so one more frame is read, starting at offset
                // 110.
                dataSize -= dataSize2 + 5;
                if (dataSize <= 0) return;
                Array.Copy(buffSizeField, 0, data2, offset + dataSize2, sizeFieldLength);
                offset += dataSize2;
                dataSize2 = BitConverter.ToInt32(data2, offset);
                offset += 4;

                idx = data2[offset]*10;
                offset++;
                if (idx < 0) idx += 100;

                currentTimeGap = decodeStatistic.GetCalculatedTimegap(PacketTypeHelper.IsSubstream(packetType));
                // With no new gap, a positive first gap still steps each later sub-frame, so they
                // stay evenly spaced instead of falling back to the step byte.
                if ((currentTimeGap == 0) && firstGapCorrection != null && firstGapCorrection.Value > 0)
                    currentTimeGap = firstGapCorrection.Value;

                isTimeGap = currentTimeGap != 0;
                // Without a gap, the step byte times the frame from the I-frame, not from the
                // previous frame.
                if (isTimeGap)
                    frameTimeStamp += currentTimeGap;
                else
                    frameTimeStamp = IFrameTimeStamp + idx;
                numPacket++;
            }
        }

        /// <summary>
        /// Decodes one audio packet synchronously into the shared decoded buffer and appends the
        /// samples to the WAV at the decoder's sample rate; the first call creates the decoder and
        /// the WAV file.
        /// </summary>
        public void записатьЗвук(TBuffer buffer) {
            var decodeData = default(TDecodeList.DecodeData);
            decodeData.Buffer = buffer.buffer;
            decodeData.DataSize = buffer.DataSize;
            decodeData.PacketType = buffer.PacketType;
            audioDecoder.Value.DecodeSync(decodeData, decodedBuffer.Value);
            TWaveBuffer buf = decodedBuffer.Value.WavBuf;
            unsafe {
                // The sample array stays pinned only while PushWave writes from the raw pointer.
                fixed ( byte* b = buf.data ) {
                    записьWAV.Value.PushWave(b, (uint)buf.size, buffer.ImageHeader.time, (uint)buf.SamplesPerSecond);
                }
            }
        }

        /// <summary>
        /// Shows a console window that runs mkvmerge on the temporary files. For target a.mkv, with
        /// all files present and forseSoundMs 200, the arguments are: -o "a.mkv" --timecodes
        /// 0:"a.mkv.timestamps" --sub-charset 0:UTF-8 "a.mkv.raw" -y 0:-200 "a.mkv.wav"
        /// "a.mkv.srt".
        /// </summary>
        void mkvmerge() {
            Консоль my = new Консоль();
            my.Dock = DockStyle.Fill;
            my.WordWrap = false;
            Form form = new Form();
            form.Text = "mkvmerge";
            form.Icon = диалогManager.Icon;
            form.Controls.Add(my);
            form.Show();
            // The form is kept in Tag so that консоль_EndProcess can close it.
            my.Tag = form;
            my.EndProcess += консоль_EndProcess;
            string mkvmerge = Path.Combine(Application.StartupPath, @"mkv\mkvmerge.exe");
            string args = "-o \"" + имяФайла + "\"";
            try {
                if (File.Exists(имяФайлаTimeStamps))
                    args += " --timecodes 0:\"" + имяФайлаTimeStamps + "\"";
                if ( File.Exists(имяФайлаSubtitles) )
                    args += " --sub-charset 0:UTF-8";
                args += " \"" + имяФайлаRaw + "\"";
                if (File.Exists(имяФайлаWav)) {
                    if (forseSoundMs != 0)
                        args += " -y 0:" + (-forseSoundMs);
                    args += " \"" + имяФайлаWav + "\"";
                    
                }
            } catch { }
            // The subtitles path is added only when the file exists, or mkvmerge would stop on it.
            if (File.Exists(имяФайлаSubtitles))
                args += " \"" + имяФайлаSubtitles + "\"";

            try {
                my.Start(mkvmerge, args);
                // Stored only once the process has started; Начать uses it to wait for this merge.
                консоль = my;
            } catch (Exception ex) {
                string msg = "Ошибка запуска программы \"mkvmerge\" :" + ex.Message;
                System.ComponentModel.Win32Exception os_ex = ex as Win32Exception;
                if (os_ex == null) os_ex = ex.InnerException as Win32Exception;
                if ( os_ex != null ) {
                    // Win32 errors 2 and 3 are file-not-found and path-not-found, reported as a
                    // missing mkvmerge install.
                    if (os_ex.NativeErrorCode == 2 || os_ex.NativeErrorCode == 3)
                        msg = "Не удалось найти программу \"mkvmerge\" по пути \"" + mkvmerge +
                              "\". Запустите установку с диска, программа \"mkvmerge\" будет установлена автоматически.";
                }
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                // The window is closed and the temp files removed here, since no EndProcess
                // follows a failed start.
                form.Close();
                удалитьВременныеФайлы();
            }
        }

        /// <summary>
        /// Runs when mkvmerge exits, or directly from Начать; the exit code is not checked, so the
        /// temp files are removed after any exit.
        /// </summary>
        void консоль_EndProcess(Консоль sender, int errorCode) {
            консоль = null;
            ((Form)((Control)sender).Tag).Close();
            удалитьВременныеФайлы();
        }

        #endregion
    }
}
