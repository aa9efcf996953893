/*
 * Groups one video input's settings for one time zone: recording mode, detectors and compression
 * are built as child objects, and pre-record buffer and alarm hold are stored directly on the
 * camera under keys that end in the zone's ПорядковыйНомер. Incoming setting changes and requests
 * for setting objects go through this object and are handed on to the children in a fixed order,
 * and the first child that claims a setting ends the search. Access-rights members forward to the
 * camera. The constructor builds the children through a virtual method, so a subclass can supply
 * different ones.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using commonUtils;
using System;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(РежимРаботыВоВременнойЗонеConverter))]
    public class РежимРаботыВоВременнойЗоне: IРежимРаботыВоВременнойЗоне, IОбъектСУровнемДоступа
    {
        string IРежимРаботыВоВременнойЗоне.ИндикаторТекущейЗоны
        {
            get
            {
                if (временная_зона.Текущая)
                    return "Сейчас";
                return "";
            }
        }
        /// <summary>
        /// Hash and equality depend only on whether the zone is current. As a result, any two
        /// non-current modes compare equal, even when they belong to different zones or cameras.
        /// </summary>
        public override int GetHashCode()
        {
            return временная_зона.Текущая.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is РежимРаботыВоВременнойЗоне)
                return временная_зона.Текущая.Equals(((РежимРаботыВоВременнойЗоне)obj).временная_зона.Текущая);
            return false;
        }


        /// <summary>
        /// The fields are protected so that subclasses overriding создатьПодчинённыеОбъекты can
        /// assign their own children.
        /// </summary>
        protected IВременнаяЗона временная_зона;
        protected Видеовход камера;
        protected РежимЗаписиВидео настройкиЗаписи;
        protected ДваДетектора детекторы;
        protected КомпрессияИРазрешение компрессии;
        public const string БУФЕР_ПРЕДЗАПИСИ = "Буфер предзаписи";


        //IОбъектСУровнемДоступа
        public int Уровень_доступа { get { return Видеовход.Уровень_доступа; } }
        IДоступ IОбъектСУровнемДоступа.Права { get { return Видеовход.Права; } }
        IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности { get { return Видеовход.ПолитикаБезопасности; } }
        bool IОбъектСУровнемДоступа.МожемПодключиться { get { return Видеовход.МожемПодключиться; } }
        bool IОбъектСУровнемДоступа.МожемНастраивать { get { return Видеовход.МожемНастраивать; } }
        bool IОбъектСУровнемДоступа.МожемВоспроизводить { get { return Видеовход.МожемВоспроизводить; } }
        bool IОбъектСУровнемДоступа.МожемУправлять { get { return Видеовход.МожемУправлять; } }

        public IВременнаяЗона Временная_зона { get { return временная_зона; } }
        public Видеовход Видеовход { get { return камера; } }
        [Description("Настройки режима записи")]
        [Category("Запись")]
        [DisplayName("Запись")]
        [Порядок(2)]
        public virtual РежимЗаписиВидео Режим_записи
        {
            get { return настройкиЗаписи; }
            set { настройкиЗаписи = value; }
        }
        [Description("Настройка детекторов")]
        [Category("Детекторы")]
        [Порядок(1)]
        [DisplayName("Детекторы")]
        public ДваДетектора Детекторы
        {
            get { return детекторы; }
            set { }
        }
        [Description("Степень компрессии и разрешение")]
        [Category("Изображение")]
        [Порядок(0)]
        [DisplayName("Качество")]
        public КомпрессияИРазрешение Качество
        {
            get { return компрессии; }
            set { компрессии = value; }
        }
        [DisplayName("Буфер предзаписи")]
        [Порядок(4)]
        [Description("Размер буфера предзаписи, сек.")]
        [Editor(typeof(БуферПредзаписиEditor), typeof(UITypeEditor))]
        public int Буфер_предзаписи
        {
            get { return камера.получитьНастройкуInt("prevrectime.[" + временная_зона.ПорядковыйНомер + "]"); }
            // The value is clamped to 0..10 seconds before it is stored, so 15 becomes 10 and -2
            // becomes 0.
            set
            {
                камера.изменитьНастройку("prevrectime.[" + временная_зона.ПорядковыйНомер + "]",
                    Math.Min(Math.Max(value, 0), 10));
                // The camera-wide "va_rec_timeshift" is then limited to the smallest buffer across
                // all of the camera's modes. For example, with buffers of 3 and 5 and a timeshift
                // of 4, the timeshift is lowered to 3. A timeshift at or below that minimum is
                // left unchanged.
                int minBuffer = камера.РежимыРаботы.Min(mode => mode.Буфер_предзаписи);
                if (камера.получитьНастройкуInt("va_rec_timeshift", 0) > minBuffer)
                    камера.изменитьНастройку("va_rec_timeshift", minBuffer);
            }
        }

        [DisplayName("Удержание в режиме тревоги")]
        [Порядок(5)]
        [Description("Удержание в режиме тревоги, сек.")]
        [Editor(typeof(УдержаниеВРежимеТревогиEditor), typeof(UITypeEditor))]
        public int Удержание_в_режиме_тревоги
        {
            get { return камера.получитьНастройкуInt("alarmdelay.[" + временная_зона.ПорядковыйНомер + "]"); }
            set
            {
                // The alarm hold is clamped to 0..60 seconds, so 90 is stored as 60.
                камера.изменитьНастройку("alarmdelay.[" + временная_зона.ПорядковыйНомер + "]",
                    Math.Min(Math.Max(value, 0), 60));
            }
        }

        public РежимРаботыВоВременнойЗоне(Видеовход камера, IВременнаяЗона временная_зона)
        {
            this.временная_зона = временная_зона;
            this.камера = камера;
            // The virtual call runs before any subclass constructor body, so an override must rely
            // only on the two fields assigned above.
            создатьПодчинённыеОбъекты();
        }

        /// <summary>
        /// Asks the camera server's objects inspector to show this mode's buffer property. The path
        /// is built from the zone start text that ToString returns.
        /// </summary>
        public void OnPreRecordingBufferChangedByUser()
        {
            камера.Сервер.СистемныеОбъекты.ObjectsInspector.показатьСвойство(
                "Общие\\Режимы работы\\" + ToString() + "\\Буфер предзаписи");
        }

        protected virtual void создатьПодчинённыеОбъекты()
        {
            настройкиЗаписи = new РежимЗаписиВидео(камера, временная_зона);
            детекторы = new ДваДетектораБезЗон(камера, временная_зона);
            компрессии = new КомпрессияИРазрешение(камера,временная_зона);
        }
        public override string ToString()
        {
            return временная_зона.Начало.ToString();
        }

        public virtual bool опознатьНастройку(string настройка, string value)
        {
            // The prefix includes the closing bracket, so zone 1 matches "alarmdelay.[1]" but not
            // "alarmdelay.[10]". A match refreshes the camera.
            if (настройка.StartsWith("alarmdelay.[" + временная_зона.ПорядковыйНомер + "]"))
            {
                камера.Refresh();
                return true;
            }
            // The children are tried in order (detectors, recording, compression), and the first
            // one that recognises the setting wins. A key such as "prevrectime.[N]" is recognised
            // here only if one of the children claims it.
            if (Детекторы.опознатьНастройку(настройка, value))
                return true;
            if (настройкиЗаписи.опознатьНастройку(настройка, value))
                return true;
            if (компрессии.опознатьНастройку(настройка, value))
                return true;
            return false;
        }

        public virtual ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
        {
            // Compression is asked first and recording second; detectors are not consulted. The
            // result is null when neither child returns an object.
            ОбъектНастройки объект = компрессии.найтиОбъектНастройки(настройка, значение);
            if (объект == null)
                объект = настройкиЗаписи.найтиОбъектНастройки(настройка, значение);
            return объект;
        }
    }
}
