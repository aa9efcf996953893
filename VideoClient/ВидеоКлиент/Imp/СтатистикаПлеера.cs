/*
 * Holds client-side statistics for a player, shown in a property grid: CPU load on the client and
 * traffic from the server. Both values stay at -1 until the first call to Обновить. Обновить reads
 * the current CPU load from the ЗагрузкаПроцессора singleton and stores the traffic value it is
 * given. Сброс sets only the traffic back to 0.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ВидеоКлиент.utils.Convertors;
using commonUtils;
using ВидеоКлиент.utils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public class СтатистикаПлеера
    {
        public const String СТАТИСТИКА_NAME = "Статистика";

        Плеер плеер;
        /// <summary>
        /// Both start at -1 and keep that value until Обновить is first called; Сброс later resets
        /// traffic to 0, not -1.
        /// </summary>
        private int процессорКлиента = -1;
        private int трафик = -1;

        #region Статистика о клиенте

        [Description("Загрузка процессора на клиенте")]
		[Category(СТАТИСТИКА_NAME)]
        [TypeConverter(typeof(ЗагрузкаПроцессораConverter))]
		[DisplayName("Процессор клиента")]
        [Порядок(3)]
        [СвойствоВидимоПриНехваткеПравНастройки]
        public int ПроцессорКлиента
        {
            get { return процессорКлиента; }
        }

		[Description("Трафик идущий с сервера.")]
		[Category(СТАТИСТИКА_NAME)]
		[TypeConverter(typeof(ТрафикConverter))]
		[DisplayName("Трафик")]
		[Порядок(4)]
        [СвойствоВидимоПриНехваткеПравНастройки]
		public int Трафик
		{
			get { return трафик; }
		}
        #endregion


        public СтатистикаПлеера(Imp.Плеер плеер)
        {
            this.плеер = плеер;
        }

        public void Сброс()
        {
            трафик = 0;
        }

        public void Обновить(int трафик)
        {
            // Reads a fresh CPU sample on every call and casts it to int before storing it.
            процессорКлиента = (int)ЗагрузкаПроцессора.Instance.Значение;
            this.трафик = трафик;
        }


        public override string ToString()
        {
            return string.Empty;
        }
    }
}
