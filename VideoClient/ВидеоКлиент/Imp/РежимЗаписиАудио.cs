/*
 * Exposes the on/off audio recording setting of one audio input for one time zone, plus that
 * input's access rights, as an object that a property editor can show. Every setting key carries
 * the zone's ПорядковыйНомер, so several instances built over the same input with different zones
 * each read and write their own "recorded.[N]" value through the ПередатчикКомманды base. Incoming
 * setting changes are matched against that key, and a match refreshes the input. The rights
 * members forward to the wrapped input and add no checks of their own.
 */
using System;
using MyMenu;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.Imp.ОбъектыНастройки;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(РежимЗаписиАудиоConverter))]
    public class РежимЗаписиАудио : ПередатчикКомманды,IРежимРаботыВоВременнойЗоне, IОбъектСУровнемДоступа
    {
        private IВременнаяЗона зона;
        private IАудиоустройство аудиовход;
        public const string RECORDED = "recorded";
        public const string ЗАПИСЬ = "Запись";
        public IВременнаяЗона Зона { get { return зона; } }

        /// <summary>
        /// Shows "Сейчас" only for the zone that is currently active; every other zone shows an
        /// empty label.
        /// </summary>
        string IРежимРаботыВоВременнойЗоне.ИндикаторТекущейЗоны
        {
            get
            {
                if (зона.Текущая)
                    return "Сейчас";
                return "";
            }
        }

        // IОбъектСУровнемДоступа
        public int Уровень_доступа { get { return аудиовход.Уровень_доступа; } }
        public IДоступ Права { get { return аудиовход.Права; } }
        IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности { get { return аудиовход.ПолитикаБезопасности; } }
        bool IОбъектСУровнемДоступа.МожемПодключиться { get { return аудиовход.МожемПодключиться; } }
        bool IОбъектСУровнемДоступа.МожемНастраивать { get { return аудиовход.МожемНастраивать; } }
        bool IОбъектСУровнемДоступа.МожемВоспроизводить { get { return аудиовход.МожемВоспроизводить; } }
        bool IОбъектСУровнемДоступа.МожемУправлять { get { return аудиовход.МожемУправлять; } }

        protected override string строкаНастройки { get { return ""; } }

        [System.ComponentModel.Description("Запись")]
        [System.ComponentModel.Category("Общие")]
        [System.ComponentModel.TypeConverter(typeof(myEnumConverter))]
        [ОбъектНастройки(typeof(РежимЗаписиАудио_ОбъектНастройки))]
        [System.ComponentModel.DisplayName("Запись")]
        public ВидеоКлиент.utils.ВклВыклType Запись
        {
            get
            {
                // Missing values default to 0, so a zone reads as Выкл unless the stored integer
                // is exactly 1. Any other stored number also reads as Выкл, for example 2 or -1.
                if (получитьНастройкуInt("recorded.[" + зона.ПорядковыйНомер + "]", 0) != 1)
                    return ВидеоКлиент.utils.ВклВыклType.Выкл;
                else
                    return ВидеоКлиент.utils.ВклВыклType.Вкл;
            }
            set
            {
                // Writes the enum's integer value under the same key the getter reads. For zone
                // number 3 the key is "recorded.[3]".
                изменитьНастройку("recorded.[" + зона.ПорядковыйНомер + "]", (int)value);
            }
        }

        /// <summary>
        /// The base class receives the input with a 0 argument, and the same input is kept here so
        /// that access rights, refresh and display text can reach it.
        /// </summary>
        public РежимЗаписиАудио(Аудиовход аудиовход, IВременнаяЗона зона)
            : base(аудиовход, 0)
        {
            this.аудиовход = аудиовход; this.зона = зона; 
        }

        public override string ToString()
        {
            return зона.Начало.ToString();
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // This is an exact match on this zone's key, so "recorded.[1]" does not claim
            // "recorded.[10]". A match refreshes the input so that its displayed state picks up
            // the new value.
            if (настройка == "recorded.[" + зона.ПорядковыйНомер + "]")
            {
                аудиовход.Refresh();
                return true;
            }
            return false;
        }

        public override ОбъектНастройки найтиОбъектНастройки(string настройка, string _значение)
        {
            ВклВыклType значение = ВклВыклType.Выкл;
            // If the text is not a valid ВклВыклType name, the exception is swallowed and the
            // value stays Выкл.
            try
            {
                значение = (ВклВыклType)Enum.Parse(typeof(ВклВыклType), _значение);
            }
            catch { }
            // The key is compared with the literal pattern "recorded.[%i]", not with this zone's
            // number; any other key returns null.
            if (настройка == "recorded.[%i]")
                return new РежимЗаписиАудио_ОбъектНастройки(this, значение);
            return null;
        }
        public override string СтрокаПредставления
        {
            get { return аудиовход.ToString(); }
        }
    }
}
