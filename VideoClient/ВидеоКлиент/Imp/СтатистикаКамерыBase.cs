/*
 * Holds per-camera statistics that a property grid shows as rows: average frame size, traffic,
 * decode rate, resolution, codec, maximum I-frame and delta-frame sizes, decoder errors and late
 * frames dropped. The attributes on each property set its category, display name, value converter
 * and position. Resolution and codec are kept separately for the main stream and the sub-stream.
 * разрешениеИКодекПоследнегоКадра records the last frame's values and also switches which stream
 * the Разрешение and CodecType getters report. Обновить copies the decoder counters from a
 * DecodeStatistic.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using commonUtils;
using ВидеоКлиент.utils.Convertors;
using packetParser;
using Decoders;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    public class СтатистикаКамерыBase
    {
        protected int среднийРазмерКадра = 0;
        /// <summary>
        /// Defaults to false, so until разрешениеИКодекПоследнегоКадра is first called, Разрешение
        /// and CodecType report the sub-stream values, which are still an empty Size and the
        /// default EPacketType.
        /// </summary>
        private bool isMainStreamCurrent;

        protected int _кадрСумма;
        public int декодированоСумма;
        protected int декодировано;
        /// <summary>
        /// Equals the name of the IFrameMaxSize property below, so the property can be referred to
        /// by string; DeltaFrameMaxSize_PropertyName does the same for DeltaFrameMaxSize.
        /// </summary>
        public const String IFrameMaxSize_PropertyName = "IFrameMaxSize";
        protected int iFrameMaxSize = 0;
        public const String DeltaFrameMaxSize_PropertyName = "DeltaFrameMaxSize";
        protected int deltaFrameMaxSize = 0;

        public Size Разрешение1потока { get; private set; }

        public Size Разрешение2потока { get; private set; }

        /// <summary>
        /// Размер кадра
        /// </summary>
		[Description("Средний размер кадра")]
		[Category("Статистика")]
		[TypeConverter(typeof(РазмерВкБайтахConverter))]
		[DisplayName("Размер кадра")]
		[Порядок(1)]
        public int Кадр { get { return среднийРазмерКадра; } }

		[Description("Трафик")]
		[Category("Статистика")]
		[TypeConverter(typeof(ТрафикConverter))]
		[DisplayName("Трафик")]
		[Порядок(3)]
        public int КадрСумма { get { return _кадрСумма; } }

		[Description("Скорость декодирования кадров")]
		[Category("Статистика")]
		[TypeConverter(typeof(КадрыВСекундуConverter))]
		[DisplayName("Декодировано")]
		[Порядок(5)]
        public virtual int Декодировано { get { return декодировано; } }

        [Description("Разрешение кадра")]
        [Category("Статистика")]
        [TypeConverter(typeof(Статистика_Разрешение_Converter))]
        [DisplayName("Разрешение")]
        [Порядок(2)]
        public Size Разрешение
        {
            // Picks the stream of the most recently recorded frame, not necessarily the stream
            // with the larger resolution.
            get { return isMainStreamCurrent ? Разрешение1потока : Разрешение2потока; }
        }

        [Description("Максимальный размер I-кадра за всё время, пока камера выведена")]
        [Category("Статистика")]
        [TypeConverter(typeof(РазмерConverter))]
        [DisplayName("I-кадр макс. размер ")]
        [Порядок(6)]
        public int IFrameMaxSize
        {
            get
            {
                return this.iFrameMaxSize;
            }
        }

        [Description("Максимальный размер Delta-кадра за всё время, пока камера выведена")]
        [Category("Статистика")]
        [TypeConverter(typeof(РазмерConverter))]
        [DisplayName("Delta-кадр макс. размер")]
        [Порядок(7)]
        public int DeltaFrameMaxSize
        {
            get
            {
                return this.deltaFrameMaxSize;
            }
        }

        [Description("Число ошибок вызванных в декодере неверными данными.")]
        [Category("Статистика")]
        [DisplayName("Ошибок декодера")]
        [Порядок(9)]
        public int DecoderErrors { get; private set; }

        [Description("Число кадров, которые были слишком поздно декодированы, и поэтому отброшены.")]
        [Category("Статистика")]
        [DisplayName("Отброшено кадров")]
        [Порядок(10)]
        public int LatecomedFramesDropped { get; private set; }

        private EPacketType mainStreamCodecType;
        private EPacketType subStreamCodecType;

        [Category("Статистика")]
        [TypeConverter(typeof(СтатистикаCodecTypeConverter))]
        [DisplayName("Кодек")]
        [Порядок(11)]
        public EPacketType CodecType
        {
            get { return isMainStreamCurrent ? mainStreamCodecType : subStreamCodecType; }
        }

        /// <summary>
        /// предыдущееВремяОпроса is the number of milliseconds since midnight at construction,
        /// which fits in int because a day is at most 86,400,000 ms; the count restarts near zero
        /// after midnight.
        /// </summary>
        public int время = 5000, предыдущееВремяОпроса = (Int32)DateTime.Now.TimeOfDay.TotalMilliseconds;

        /// <summary>
        /// Example: a sub-stream frame (subStream true) of 640x360 with codec C sets
        /// Разрешение2потока to 640x360, sets subStreamCodecType to C and makes the getters report
        /// the sub-stream. The main-stream values are kept and are reported again after the next
        /// main-stream frame.
        /// </summary>
        public void разрешениеИКодекПоследнегоКадра(int width, int heigt, bool subStream, EPacketType codecType)
        {
            isMainStreamCurrent = !subStream;
            if(isMainStreamCurrent)
            {
                Разрешение1потока = new Size(width, heigt);
                mainStreamCodecType = codecType;
            }
            else
            {
                Разрешение2потока = new Size(width, heigt);
                subStreamCodecType = codecType;
            }
        }

        public void Обновить(DecodeStatistic decodeStatistic)
        {
            // When decodeStatistic is null, all four counters are reset to 0 instead of keeping
            // their last values.
            this.iFrameMaxSize = decodeStatistic?.IFrameMaxSize ?? 0;
            this.deltaFrameMaxSize = decodeStatistic?.DeltaFrameMaxSize ?? 0;
            DecoderErrors = decodeStatistic?.DecoderErrors ?? 0;
            LatecomedFramesDropped = decodeStatistic?.LatecomedFramesDropped ?? 0;
        }

        /// <summary>
        /// Returns an empty string, so no summary text is shown for the object itself.
        /// </summary>
        public override String ToString()
        {
            return String.Empty;
        }
    }
}
