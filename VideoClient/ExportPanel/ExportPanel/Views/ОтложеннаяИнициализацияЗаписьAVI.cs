/*
 * Defers starting an ЗаписьAVI recording until the player decodes the first video frame for the
 * given host and source, so the recording size comes from a real frame. The constructor subscribes
 * to PlayerEventListener.OnImageOutputCallback; the first matching, non-empty frame computes the
 * size, runs начать through панельЭкспорта.Invoke and then unsubscribes via Dispose.
 */
using System;
using ВидеоКлиент.Imp;
using Clients;
using System.Drawing;
using Decoders;
using Buffers;
using Connections;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Cells;
using ExportPanel.ExportPanel.Logic;
using ВидеоКлиент;
using vi;
using packetParser;
using Domination.Net;

namespace ExportPanel.ExportPanel.Views
{
    public class ОтложеннаяИнициализацияЗаписьAVI
    {
        PlayerEventListener playerListener;
        ЗаписьAVI записьAVI;

        string fileName;
        CodecInfo codec;
        private ПанельЭкспорта панельЭкспорта;
        Size разрешение;

        int source;
        Host host;

        private ILogSystem logSystem;

        bool disposed = false;

        public ОтложеннаяИнициализацияЗаписьAVI(ЗаписьAVI записьAVI, string fileName, CodecInfo codec, PlayerEventListener playerListener, ПанельЭкспорта панельЭкспорта, int source, Host host, ILogSystem logSystem)
        {
            this.записьAVI = записьAVI;
            this.fileName = fileName;
            this.codec = codec;
            this.панельЭкспорта = панельЭкспорта;
            this.source = source;
            this.host = host;
            this.logSystem = logSystem;
            this.playerListener = playerListener;
            playerListener.OnImageOutputCallback += new Action<IDecoder, IStreamClient>(playerListener_OnImageOutputCallback);
        }

        public void Dispose()
        {
            // Guards against a second unsubscribe; removal works because delegates built on the
            // same method and instance compare equal.
            if (disposed) return;

            playerListener.OnImageOutputCallback -= new Action<IDecoder, IStreamClient>(playerListener_OnImageOutputCallback);
            disposed = true;
        }

        void playerListener_OnImageOutputCallback(IDecoder decoder, IStreamClient client)
        {
            // Frames from other hosts, non-video packets, other sources or zero-sized bitmaps are
            // ignored and leave the subscription in place.
            if (client.Host != host || !PacketTypeHelper.IsVideo(client.OutBuffer_PacketType)) return;

            if (client.OutBuffer_ImageHeaderCopy.source != source) return;

            TBitmapBuffer buf = client.OutDecodedBuffer.BmpBuf;
            if (buf.Width == 0 || buf.Height == 0) return;

            int width, height;
            TVideoCell.calculate_CIF(buf.Width, buf.Height, out width, out height, client.OutDecodedBuffer.AnalogVideo);

            // Integer scale factor from the CIF size to the decoded bitmap; e.g. a 352x288 CIF
            // result for a 704x576 bitmap gives max(2, 2) = 2 and a size of 704x576.
            int разреш = Math.Max(buf.Width / width, buf.Height / height);

            разрешение = new Size(width * разреш, height * разреш);

            панельЭкспорта.Invoke(new NoArgsHandler(начать));
            // Unsubscribes after the first start so later frames do not start recording again.
            Dispose();
        }

        void начать()
        {
            try
            {
                записьAVI.начать(fileName, codec, разрешение);
            }
            catch (Exception exc)
            {
                string сообщение = "Ошибка экспорта в avi-файл :" + exc.Message;
                logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Ошибка, null, null));
                // On failure the panel's stop is attempted and any exception from it is swallowed,
                // leaving only the logged message.
                try
                {
                    панельЭкспорта.stop();
                }
                catch { }
            }
        }
    }
}
