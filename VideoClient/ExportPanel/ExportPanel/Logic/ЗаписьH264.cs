/*
 * Writes raw camera packets to a file, putting a header first and discarding payload that arrives
 * before one exists. The packet type selects the path: t_DVRIP_Video writes a copied header
 * patched with the resolution read from the packet, t_DVRIP_IFrame writes it with zero size, and
 * Dahua I-frames record their resolution and roll to a new file when it changes. Video packets
 * also trigger rollover once the file would pass 648 MiB, naming files name_2.ext, name_3.ext and
 * so on. I/O failures are logged and close the file, after which записать does nothing until
 * начать runs again.
 */
using System;
using System.IO;
using Buffers;
using packetParser;
using vi;

namespace ExportPanel.ExportPanel.Logic
{
    public class ЗаписьH264
    {
        const ulong МБ = 1024 * 1024;
        /// <summary>
        /// 648 * 1024 * 1024 = 679,477,248 bytes; checked before a write, and only for
        /// t_DVRIP_Video packets.
        /// </summary>
        const ulong МаксимальныйРазмерФайла = 648 * МБ;
        ILogSystem logSystem;

        string имяФайла;
        FileStream fileStream;

        ulong bytesWrited;
        bool заголовокЗаписан;
        /// <summary>
        /// Suffix for the next rollover file; starts at 2, the first file keeping the bare name,
        /// and advances only when the new file opens.
        /// </summary>
        int индексФайла = 2;

        int prevIFrameHeight = -1, prevIFrameWidth = -1;

        public ЗаписьH264(string имяФайла, ILogSystem logSystem)
        {
            this.имяФайла = имяФайла;
            this.logSystem = logSystem;
        }

        /// <summary>
        /// Closes the current file and opens the next suffixed one, e.g. cam.h264 gives cam_2.h264.
        /// The new file starts with the header flag cleared, so the caller's packet path writes a
        /// fresh header.
        /// </summary>
        bool переходНаНовыйФайл()
        {
            закончить();

            string dir = Path.GetDirectoryName(имяФайла);
            string name = Path.GetFileNameWithoutExtension(имяФайла);
            string ext = Path.GetExtension(имяФайла);

            string new_filename = Path.Combine(dir, name + "_" + индексФайла + ext);

            if (!начать(new_filename))
            {
                return false;
            }

            индексФайла++;
            return true;
        }

        bool записатьЗаголовокHik(int width, int height)
        {
            try
            {
                byte[] header = (byte[]) Decoders.ProPlay4Lib.header.Clone();

                // Width and height go into bytes 28 to 31 as 16-bit little-endian values; e.g. 704
                // = 0x02C0 stores 0xC0 then 0x02, and values above 65535 lose their high bits.
                header[28] = (byte)(width & 0xFF);
                header[29] = (byte)((width >> 8) & 0xFF);

                header[30] = (byte)(height & 0xFF);
                header[31] = (byte)((height >> 8) & 0xFF);

                fileStream.Write(header, 0, header.Length);
                bytesWrited = (ulong)header.Length;
            }
            catch (Exception ex)
            {
                string msg = "Ошибка записи заголовка файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Ошибка, null, null));
                закончить();
                return false;
            }

            return true;
        }

        bool записатьЗаголовокDahua()
        {
            return true;
        }

        /// <summary>
        /// Expects начать to have succeeded; with no open file the packet is ignored.
        /// </summary>
        public void записать(TBuffer buffer)
        {
            if (fileStream == null) return;

            // When rollover fails, the video packet is dropped and no file stays open, so later
            // calls return at the null check.
            if (bytesWrited + (ulong)buffer.DataSize > МаксимальныйРазмерФайла && buffer.PacketType == EPacketType.t_DVRIP_Video && !переходНаНовыйФайл())
            {
                return;
            }

            EPacketType packetType = buffer.PacketType;

            switch (packetType)
            {
                case EPacketType.t_DVRIP_Video:
                    {
                        int width, height;
                        извлечьРазрешениеHik(buffer, out width, out height);

                        // A header is written again in the same file whenever the resolution
                        // differs from the last one.
                        if (!заголовокЗаписан || prevIFrameHeight != height || prevIFrameWidth != width)
                        {
                            if (!записатьЗаголовокHik(width, height))
                            {
                                заголовокЗаписан = false;
                                return;
                            }

                            prevIFrameHeight = height;
                            prevIFrameWidth = width;

                            заголовокЗаписан = true;
                        }
                    }
                    break;

                // The stored resolution stays at -1 here, so the next t_DVRIP_Video packet sees a
                // difference and writes another header.
                case EPacketType.t_DVRIP_IFrame:
                    if (!заголовокЗаписан)
                    {
                        if (!записатьЗаголовокHik(0, 0))
                        {
                            заголовокЗаписан = false;
                            return;
                        }
                        заголовокЗаписан = true;
                    }
                    break;

                case EPacketType.t_DVRIP_Audio:
                    break;

                default:
                    // Dahua I-frames: the first sets the header flag and records the size; a later
                    // size change closes this file and continues in a new suffixed one.
                    if (PacketTypeHelper.IsDahuaI(packetType))
                    {
                        // Вытащить размер кадра.
                        int width, height;
                        извлечьРазрешениеDahua(buffer, out width, out height);

                        if (!заголовокЗаписан)
                        {
                            if (!записатьЗаголовокDahua())
                            {
                                заголовокЗаписан = false;
                                return;
                            }

                            prevIFrameHeight = height;
                            prevIFrameWidth = width;

                            заголовокЗаписан = true;
                        }
                        else if (prevIFrameHeight != height || prevIFrameWidth != width)
                        {
                            if (!переходНаНовыйФайл() || !записатьЗаголовокDahua())
                            {
                                return;
                            }

                            prevIFrameHeight = height;
                            prevIFrameWidth = width;

                            заголовокЗаписан = true;
                        }
                    }
                    else
                    {
                        // t_AudioVideo only sets the header flag; Dahua delta frames pass through
                        // unchanged, and every other type is dropped here.
                        if (packetType == EPacketType.t_AudioVideo)
                        {
                            if (!заголовокЗаписан)
                            {
                                if (!записатьЗаголовокDahua())
                                {
                                    заголовокЗаписан = false;
                                    return;
                                }

                                заголовокЗаписан = true;
                            }
                        }
                        else if (!PacketTypeHelper.IsDahuaDelta(packetType))
                            return;
                    }
                    break;
            }

            // Payload before any header is discarded, e.g. audio or a Dahua delta frame arriving
            // ahead of the first I-frame.
            if (!заголовокЗаписан) return;

            try
            {
                fileStream.Write(buffer.buffer, 0, buffer.DataSize);
                bytesWrited += (ulong)buffer.DataSize;
            }
            catch (Exception ex)
            {
                string msg = "Ошибка записи файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Ошибка, null, null));
                закончить();
            }
        }

        /// <summary>
        /// Closes any open file and recreates the original name, truncating it if it exists;
        /// индексФайла is not reset, so rollover numbering continues.
        /// </summary>
        public bool начать()
        {
            if (fileStream != null)
            {
                закончить();
            }

            return начать(имяФайла);
        }

        /// <summary>
        /// Resets per-file state before opening, so a failed open still leaves the header flag
        /// false and returns false after logging.
        /// </summary>
        bool начать(string имяФайла)
        {
            bytesWrited = 0;
            заголовокЗаписан = false;
            prevIFrameHeight = prevIFrameWidth = -1;

            try
            {
                fileStream = File.Create(имяФайла);
            }
            catch (Exception ex)
            {
                string msg = "Ошибка создания файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Ошибка, null, null));
                return false;
            }

            return true;
        }

        public bool закончить()
        {
            if (fileStream == null) return true;

            try
            {
                fileStream.Close();
            }
            catch (Exception ex)
            {
                string msg = "Ошибка закрытия файла \"" + имяФайла + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Ошибка, null, null));
                return false;
            }
            finally
            {
                // Runs even when Close throws, so after this call the instance has no open file
                // and no header.
                fileStream = null;
                заголовокЗаписан = false;
            }

            return true;
        }

        /// <summary>
        /// Width is 352 times the low two bits of byte 21, giving 0, 352, 704 or 1056.
        /// </summary>
        void извлечьРазрешениеHik(TBuffer buffer, out int width, out int height)
        {
            if (buffer.PacketType != EPacketType.t_DVRIP_Video)
            {
                width = 0;
                height = 0;
                return;
            }

            int idx = buffer.buffer[21] & 0x03;
            width = 352 * idx;
            
            int W = 0;
            int H = 0;
            // Byte 22 is read as signed: negative values give 240 * (-byte22 / 16), others 288 *
            // (byte22 / 32), with integer division; e.g. 0x40 gives 288 * 2 = 576 and 0xE0 (-32)
            // gives 240 * 2 = 480.
            sbyte byte22 = (sbyte)buffer.buffer[22];
            if (byte22 < 0)
            {
                W = 240;
                H = -byte22 / 16;
            }
            else
            {
                W = 288;
                H = byte22 / 32;
            }
            
            height = W * H;
        }

        /// <summary>
        /// Bytes 6 and 7 hold width and height in units of 8, e.g. 88 and 72 give 704 x 576.
        /// </summary>
        bool извлечьРазрешениеDahua(TBuffer buffer, out int width, out int height)
        {
            if (!PacketTypeHelper.IsDahuaI(buffer.PacketType))
            {
                width = 0;
                height = 0;
                return false;
            }

            width = buffer.buffer[6] * 8;
            height = buffer.buffer[7] * 8;

            return true;
        }
    }
}
