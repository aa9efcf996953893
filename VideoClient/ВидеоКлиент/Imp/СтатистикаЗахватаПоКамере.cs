using System;
using System.ComponentModel;
using System.Drawing;
using ВидеоКлиент.utils.Convertors;
using vi;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Статистика захвата видеоизображения по камере. Предоставляет подробную
    /// информацию о двух потоках захвата по камере (основной и дополнительный)
    /// </summary>
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public class СтатистикаЗахватаПоКамере
    {
        /// <summary>
        /// Статистический класс, содержащий данные о захвате по определённому потоку захвата
        /// на определённой камере.
        /// </summary>
        [TypeConverter(typeof(СложныйОбъектConverter))]
        public class СтатистикаЗахватаПоПотоку
        {
            [DisplayName("FPS")]
            [Description("Скорость захвата, кадр/сек.")]
            public int Fps { get; private set; }

            [DisplayName("GOV")]
            [Description("Stream group of pictures parameter")]
            public int Gov { get; private set; }

            [DisplayName("Разрешение")]
            [TypeConverter(typeof(Статистика_Разрешение_Converter))]
            public Size Resolution { get; private set; }

            [DisplayName("Трафик ключевых кадров")]
            [TypeConverter(typeof(ТрафикConverter))]
            public int? TrafficKeyFrames { get; private set; }

            [DisplayName("Трафик дельта-кадров")]
            [TypeConverter(typeof(ТрафикConverter))]
            public int? TrafficDeltaFrames { get; private set; }

            /// <summary>
            /// Перегруженный оператор ToString
            /// </summary>
            /// <returns>пустая строка</returns>
            public override string ToString()
            {
                return String.Empty;
            }

            /// <summary>
            /// Copies one stream snapshot; the traffic values stay null when the source reports
            /// none.
            /// </summary>
            public void Update(VideoStreamStatistic statistic)
            {
                Fps = statistic.Fps;
                Gov = statistic.Gov;
                Resolution = new Size(statistic.Width, statistic.Height);

                TrafficKeyFrames = statistic.TrafficKeyFrames;
                TrafficDeltaFrames = statistic.TrafficDeltaFrames;
            }
        }

        private readonly Видеовход видеовход;

        /// <summary>
        /// Subscribes to the server's statistics event for the lifetime of this object; the handler
        /// filters by channel.
        /// </summary>
        public СтатистикаЗахватаПоКамере(Видеовход видеовход)
        {
            this.видеовход = видеовход;
            Stream1 = new СтатистикаЗахватаПоПотоку();
            Stream2 = new СтатистикаЗахватаПоПотоку();
            видеовход.Сервер.CamStatistic += OnCameraStatistic;
        }

        /// <summary>
        /// Статистика захвата по камере. Первый поток
        /// </summary>
        [DisplayName("Поток 1")]
        public СтатистикаЗахватаПоПотоку Stream1 { get; private set; }

        /// <summary>
        /// Статистика захвата по камере. Второй поток
        /// </summary>
        [DisplayName("Поток 2")]
        public СтатистикаЗахватаПоПотоку Stream2 { get; private set; }

        /// <summary>
        /// Перегруженный оператор ToString
        /// </summary>
        /// <returns>пустая строка</returns>
        public override string ToString()
        {
            return String.Empty;
        }

        private void OnCameraStatistic(CameraStatistic statistic)
        {
            // The server sends statistics for all channels; only this camera's channel is used,
            // matched by ПорядковыйНомер.
            if (statistic.ChannelID == видеовход.ПорядковыйНомер)
            {
                Stream1.Update(statistic.Main);
                Stream2.Update(statistic.Sub);

                // Refresh happens after both streams are updated, so the display never shows one
                // stream new and the other old.
                видеовход.Refresh();
            }
        }
    }
}
