/*
 * Gathers the same per-interval decoding figures as the live-camera statistics, but for video in
 * the player. It has no rate tables and no camInfo to update.
 */
using System;
using vi;
using System.ComponentModel;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Расширенная информация для камер (статистика)
	/// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СтатистикаКамерыBaseConverter))]
    public class СтатистикаКамерыВПлеере : СтатистикаКамерыBase
    {
        private ВидеоВПлеере камера;
        
        public readonly NamedObject SyncRoot = new NamedObject("СтатистикаКамерыВПлеере.SyncRoot");

		public СтатистикаКамерыВПлеере(ВидеоВПлеере камера) : base()
		{
			this.камера = камера;
		}

		/// <summary>
		/// Works the same way as the live-camera version: the interval comes from the gap between
		/// ms values, the averages and rates are derived, and then the decoder counters are reset
		/// before the base update runs.
		/// </summary>
		public void Обновить(int ms, Decoders.DecodeStatistic decodeStatistic)
		{
			this.время = ms - предыдущееВремяОпроса;    // прошло времени с предыдущего сброса таймера
			предыдущееВремяОпроса = ms;

			int framesAmount = decodeStatistic.FramesAmount;
			if (декодированоСумма != 0)
				среднийРазмерКадра = (int)((float)framesAmount / (float)декодированоСумма);
			if (время != 0)
				декодировано = (int)Math.Ceiling(декодированоСумма / (время / 1000.0F));

			this._кадрСумма = (int)(((double)(framesAmount)) / (double)время * 1000);
			decodeStatistic.FramesDecoded_Reset(); 
			this.Обновить(decodeStatistic);
		}
	}
}
