using System;
using System.Diagnostics.CodeAnalysis;
using Buffers;
using Clients;
using Connections;
using Decoders;
using vi;

namespace ВидеоКлиент.Imp
{
    // для изоляции кода инициализации звука
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class SoundManager : ISoundManager
    {
        public IАудиоустройство АктивныйАудиоКанал { get; set; }

        readonly ISoundWrapper звук;

        readonly ILogSystem logSystem;

        public IАудиоустройство ЗвукВВиде { get; set; }

        readonly IntPtr handle;

        public SoundManager(IntPtr handle, 
            ILogSystem logSystem,
            Func<ISoundWrapper> initSoundFunc)
        {
            this.handle = handle;

            this.logSystem = logSystem;
            // A failing sound init is logged and leaves звук null, so the client runs without
            // sound; ClearBuffer checks for null.
            try
            {
                if (initSoundFunc != null)
                    звук = initSoundFunc();
            }
            catch(Exception exc)
            {
                logSystem.log_добавитьСобытие(new Событие(
                    Сообщение.ОшибкаПриРаботеСоЗвуком + " : " + exc.Message,
                    ТипСобытияEnum.ОшибкаПриРаботе));
            }
        }

        // the volume set, given again to an output rebuilt for another segment size (a new buffer plays at full volume)
        int громкость;

        public void установитьГромкость(int громкость)
        {
            this.громкость = громкость;
            звук?.SetVolume(громкость);
        }

        /// <summary>
        /// Sound the decoders decoded (DecodersManager.SoundDecoded): the active audio input's live sound
        /// goes to the output, in the format of its buffer; every decoded buffer is then given back. An asynchronous
        /// decoder (PRO sound) hands on its own copy of the input's client.
        /// </summary>
        public void звукДекодирован(IDecoder decoder, IStreamClient client, TDecodedBuffer буфер)
        {
            var канал = АктивныйАудиоКанал;
            вывести(decoder, client, буфер, канал != null && ((client as ClientDataMemento)?.OriginalClient ?? client) is TAudioClient аудио
                && аудио.Host == канал.Host && аудио.SourceNo == канал.ПорядковыйНомер);
        }

        /// <summary>
        /// The decoded buffer goes to the output when it is to be played (the live input's, or the archive sound
        /// the players' list put out), then it is given back.
        /// </summary>
        public unsafe void вывести(IDecoder decoder, IStreamClient client, TDecodedBuffer буфер, bool играть)
        {
            var wave = буфер.WavBuf;
            if (играть && звук != null && wave.size > 0)
            {
                if (звук.GetSegmentSize() != wave.SegmentSize)
                {
                    звук.ChangeSegmentSize(handle, wave.SegmentSize, wave.SamplesPerSecond, 1);
                    звук.SetVolume(громкость);
                }
                fixed (byte* data = wave.data)
                    звук.WriteWave(data, wave.size, true);
            }
            if (decoder.IsSynchronized)
                client.OutBuffer_Release("SoundManager.звукДекодирован(" + client + ")");
            буфер.setReaded("SoundManager.звукДекодирован");
        }

        public void звук_ClearBuffer(bool logErrors)
        {
            if (звук != null)
                try
                {
                    звук.ClearBuffer();
                }
                catch (Exception exc)
                {
                    // Errors are swallowed either way; logErrors only decides whether they go to
                    // the log.
                    if(logErrors)
                        logSystem.log_добавитьСобытие(new Событие(
                            Сообщение.ОшибкаПриРаботеСоЗвуком + " : " + exc.Message,
                            ТипСобытияEnum.ОшибкаПриРаботе));
                }
        }
    }

    /// <summary>
    /// Sound manager with no device: setters drop values and getters return null.
    /// </summary>
    public class SoundManagerStub : ISoundManager
    {
        public IАудиоустройство АктивныйАудиоКанал
        {
            get { return null; }
            set { }
        }

        public IАудиоустройство ЗвукВВиде
        {
            get { return null; }
            set { }
        }

        public void установитьГромкость(int громкость)
        {
        }

        public void звук_ClearBuffer(bool logErrors)
        {
        }
    }
}
