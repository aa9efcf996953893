/*
 * Declares per-object rights for connecting, configuring, archive playback and control. It is
 * shown through a composite type converter and links to its object, its player-side counterpart
 * and a change event.
 */
using System;
using System.ComponentModel;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public interface IДоступ
    {
        ПраваНаПодключение Подключение { get; set; }
        ПраваНаНастройку Настройка { get; set; }
        ПраваНаПросмотрАрхива Воспроизведение_Архива { get; set; }
        ПраваНаУправление Управление { get; set; }
        IОбъектСУровнемДоступа Объект { get; }
        IДоступ ПраваВПлеере { get; }
        event Action<IДоступ> ДоступИзменён;
    }
}
