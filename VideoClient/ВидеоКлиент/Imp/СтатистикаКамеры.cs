/*
 * Collects decoding statistics for one camera and shows them in a property grid. The constructor
 * picks an allowed frame-rate table for the kind of camera, wraps it in an EstimateCamInfo and
 * tags that with the camera. Each Обновить call turns the decoder counters gathered since the
 * previous call into per-second values. It also pushes the viewing limit and the effective
 * requested rate into camInfo, then resets the decoder counters. Clear sets a fresh time baseline
 * and zeroes the derived values, so the next Обновить measures from that moment. The timing and
 * decoded-count fields are inherited from СтатистикаКамерыBase, and the base
 * Обновить(decodeStatistic) is called last.
 */
using System;

using System.Drawing.Imaging;
using System.ComponentModel;
using ВидеоКлиент.utils;
using commonUtils;
using vi;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Расширенная информация для камер (статистика)
	/// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СтатистикаКамерыConverter))]
    public class СтатистикаКамеры : СтатистикаКамерыBase
	{
		/// <summary>
		/// Данные о камере
		/// </summary>
        public EstimateCamInfo camInfo;

        private Видеовход камера;
        public Видеовход Камера
        {
            get { return камера; }
        }

        /// <summary>
        /// Public lock object with a name, for callers that need to read or update these statistics
        /// together.
        /// </summary>
        public readonly NamedObject SyncRoot = new NamedObject("СтатистикаКамеры.SyncRoot");
        public const string СТАТИСТИКА_NAME = "Статистика";
        [Description("Скорость захвата кадров")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(utils.Convertors.КадрыВСекундуConverter))]
        [DisplayName("Захвачено")]
        [ПорядокAttribute(0)]
        public float Захвачено { get { return захвачено; } }
        /// <summary>
        /// Backing value for the read-only Захвачено property, which widens it to float. Обновить
        /// does not set it here, and Clear resets it to 0.
        /// </summary>
        public byte захвачено;
        public const string Захвачено_PropertyName = "Захвачено";
        [Description("Было запрошено кадров")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(utils.Convertors.СтатистикаЗапрошеноConverter))]
        [DisplayName("Запрошено")]
        [ПорядокAttribute(4)]
        public vi.VideoStreamSpeed Запрошено { get { return запрошено; } }
        public vi.VideoStreamSpeed запрошено;

        public override int Декодировано
        {
            get { return декодировано; }
        }

        /// <summary>
        /// Ограничение скорости просмотра
        /// </summary>
        [Description("Ограничение скорости просмотра")]
        [Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(utils.Convertors.СтатистикаЗапрошеноConverter))]
        [DisplayName("Ограничение")]
        [ПорядокAttribute(3)]
        public vi.VideoStreamSpeed Ограничение
        {
            // Recomputed on every read from the camera's current viewing-speed setting, so it
            // always follows changes made to the camera.
            get { return vi.VideoStreamSpeed.FromTimegap(камера.Скорость_просмотра); }
        }
        public const string Ограничение_PropertyName = "Ограничение";

        [Description("Число пакетов, которые " +
            " были отброшены. Ситуация обычно вызвана медленной работой декодера.")]
        [Category(СТАТИСТИКА_NAME)]
        [DisplayName("Отброшено пакетов")]
        [ПорядокAttribute(8)]
        public int PacketsDropped
        {
            // Copied from the decoder statistic on each Обновить, so it holds the decoder's
            // running value as of the last poll.
            get;
            protected set;
        }

		/// <summary>
		/// Default rate table, used when the camera matches none of the other checks in the
		/// constructor. Each table lists the only VideoStreamSpeed values EstimateCamInfo may
		/// choose for that kind of camera.
		/// </summary>
		static readonly VideoStreamSpeed[] JPEGAvailableRates = 
			new VideoStreamSpeed[] { (VideoStreamSpeed)1,
                                     (VideoStreamSpeed)2,
                                     (VideoStreamSpeed)3,
                                     (VideoStreamSpeed)4,
                                     (VideoStreamSpeed)5,
									 (VideoStreamSpeed)6,
                                     (VideoStreamSpeed)8,
                                     (VideoStreamSpeed)12,
                                     (VideoStreamSpeed)25 };

		static readonly VideoStreamSpeed[] MPEGAvailableRates = 
			new VideoStreamSpeed[] { (VideoStreamSpeed)1,
                                     (VideoStreamSpeed)2,
                                     (VideoStreamSpeed)4,
                                     (VideoStreamSpeed)25 };

		static readonly VideoStreamSpeed[] HLAvailableRates = 
			new VideoStreamSpeed[] { (VideoStreamSpeed)1,
                                     (VideoStreamSpeed)2,
                                     (VideoStreamSpeed)4,
                                     (VideoStreamSpeed)8,
                                     (VideoStreamSpeed)12 };

		/// <summary>
		/// Every step from 1 to 25 is allowed, and the constructor selects this table for any
		/// IPКамера that is not caught by an earlier check.
		/// </summary>
		static readonly VideoStreamSpeed[] IPCamAvailableRates = 
			new VideoStreamSpeed[] { (VideoStreamSpeed)1,
                                     (VideoStreamSpeed)2,
                                     (VideoStreamSpeed)3,
                                     (VideoStreamSpeed)4,
                                     (VideoStreamSpeed)5,
									 (VideoStreamSpeed)6,
                                     (VideoStreamSpeed)7,
                                     (VideoStreamSpeed)8,
                                     (VideoStreamSpeed)9,
                                     (VideoStreamSpeed)10,
                                     (VideoStreamSpeed)11,
                                     (VideoStreamSpeed)12,
                                     (VideoStreamSpeed)13,
                                     (VideoStreamSpeed)14,
                                     (VideoStreamSpeed)15,
                                     (VideoStreamSpeed)16,
                                     (VideoStreamSpeed)17,
                                     (VideoStreamSpeed)18,
                                     (VideoStreamSpeed)19,
                                     (VideoStreamSpeed)20,
                                     (VideoStreamSpeed)21,
                                     (VideoStreamSpeed)22,
                                     (VideoStreamSpeed)23,
                                     (VideoStreamSpeed)24,
                                     (VideoStreamSpeed)25 };

        static readonly VideoStreamSpeed[] EvveDex = { (VideoStreamSpeed)8, (VideoStreamSpeed)25 };
		static readonly VideoStreamSpeed[] DahuaNewAvailableRates = 
			new VideoStreamSpeed[] { (VideoStreamSpeed)1,
                                     (VideoStreamSpeed)25 };

		/// <summary>
		/// Конструктор
		/// </summary>
		public СтатистикаКамеры(Видеовход камера) : base()
		{
			this.камера = камера;

			// Order matters: the Garnelio H.264 and new Dahua checks must run before the general
			// IsH264 check, or those cameras would get the MPEG rate table. Only the H.264
			// branches pass VideoStreamSpeed.MaxValue as a second argument.
			if (камера.IsEvveDex)
				this.camInfo = new EstimateCamInfo(СтатистикаКамеры.EvveDex, VideoStreamSpeed.MaxValue);
			else if (камера.IsDahuaNew)
				this.camInfo = new EstimateCamInfo(СтатистикаКамеры.DahuaNewAvailableRates, VideoStreamSpeed.MaxValue);
            else if (камера.IsH264)
                this.camInfo = new EstimateCamInfo(СтатистикаКамеры.MPEGAvailableRates, VideoStreamSpeed.MaxValue);
            else if (камера is IPКамера)
                this.camInfo = new EstimateCamInfo(СтатистикаКамеры.IPCamAvailableRates);
            else if (камера.IsHLorD7)
                this.camInfo = new EstimateCamInfo(СтатистикаКамеры.HLAvailableRates);
            else
				this.camInfo = new EstimateCamInfo(СтатистикаКамеры.JPEGAvailableRates);

			// The tag lets consumers of camInfo get back to the camera it describes.
			this.camInfo.Tag = камера;
		}

		public void Обновить(int ms, Decoders.DecodeStatistic decodeStatistic)
		{
			// ms must be on the same clock as the baseline set by Clear, which is milliseconds
			// since midnight. For example, a baseline of 10000 and ms = 12000 give an interval of
			// 2000.
			this.время = ms - предыдущееВремяОпроса;    // прошло времени с предыдущего сброса таймера
			предыдущееВремяОпроса = ms;

			int framesAmount = decodeStatistic.FramesAmount;
			// The count is checked first to avoid dividing by zero. For example, an amount of
			// 500000 over 50 decoded frames gives an average of 10000.
			if (декодированоСумма!= 0)
				среднийРазмерКадра = (int)((float)framesAmount / (float)декодированоСумма);
			// Rounds up the decoded frames per second. For example, 50 frames in 2000 ms give 50 /
			// 2.0 = 25.
			if (время != 0)
				декодировано = (int)Math.Ceiling(декодированоСумма / (время / 1000.0F));

			// The amount per second. For example, 500000 in 2000 ms gives 250000.
			this._кадрСумма = (int)(((double)(framesAmount)) / (double)время * 1000);
			// The decoder counters are reset only after every value above has been read from them,
			// so the next call sees only the new interval.
			decodeStatistic.FramesDecoded_Reset(); 

			camInfo.rate_max = this.Ограничение;
			// The effective rate is the smaller of the requested rate and the viewing limit.
			camInfo.rate_s = VideoStreamSpeed.Min(this.Запрошено, this.Ограничение);

            PacketsDropped = decodeStatistic.PacketsDropped;
			this.Обновить(decodeStatistic);
		}

        /// <summary>
        /// Получилось декодировано с учётом costyl
        /// from decoder
        /// </summary>
        private int подмухлевать_декодировано()
        {
            if ((мухлевать && (this.Запрошено == (VideoStreamSpeed)25)) && (this.декодировано < 25) && (this.декодировано > 19))
                return 25;

            return this.декодировано;
        }

		public void Clear(Decoders.DecodeStatistic decodeStatistic)
		{
            // Takes the current time of day as the start of the next measuring interval.
            предыдущееВремяОпроса = (int)DateTime.Now.TimeOfDay.TotalMilliseconds;    // время последнего сброса таймера (очень приближенно)
            среднийРазмерКадра = 0;
			int framesAmount = decodeStatistic.FramesAmount;
			this._кадрСумма = 0;
			this.декодировано = 0;
			// Clears the decoder counters as well, so the next interval does not carry frames from
			// before the reset.
			decodeStatistic.FramesDecoded_Reset();
			this.захвачено = 0;
		}

        private bool мухлевать = false;
	}
}
