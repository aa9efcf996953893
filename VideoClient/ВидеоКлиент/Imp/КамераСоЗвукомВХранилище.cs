/*
 * Models a stored camera that also carries an audio input and presents both as one composite
 * object. The creation override builds the nested audio object first, then the decorators, then
 * the player-side camera, which is given the audio's player object, and finally the composite
 * array. The nested audio class builds its own player object in its constructor rather than in its
 * factory method, and takes its display control from the camera.
 */
using System;
using vi;
using static ВидеоКлиент.utils.Decorators;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using System.ComponentModel;
using System.Drawing.Design;

namespace ВидеоКлиент.Imp
{
    [TypeConverter(typeof(СложныйОбъектConverter))]
    public class КамераСоЗвукомВХранилище : ВидеоВХранилище, IКамераСоЗвуком, IОбъектВДереве, IИсточникСигнала, IComparable, IОбъектСМаркером, IКомпозитныйОбъект
    {

        private ЗвукВХранилище аудиовход;

        Domination.Net.Host IИсточникСигнала.Host
        {
            get
            {
                return Host;
            }
        }

        private object[] объекты;
        object[] IКомпозитныйОбъект.Объекты
        {
            get
            {
                return объекты;
            }
        }

        public КамераСоЗвукомВХранилище(Хранилище сервер, int порядковыйНомер) : base(сервер, порядковыйНомер)
        {
        }

        protected override void создатьВнутренниеОбъекты()
        {
            // Must run first: the player camera and the composite array below both read this
            // field.
            аудиовход = new ЗвукВКамереВХранилище(сервер, this);
            decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators(this);
            // Casting through object lets the audio's player object be converted to ЗвукВПлеере;
            // an InvalidCastException is thrown if it is another type.
            видеоВПлеере = new КамераСоЗвукомВПлеере(this, (ЗвукВПлеере)(object)аудиовход.ОбъектВПлеере);
            // The composite lists the camera first, then its audio.
            объекты = new object[] { this, аудиовход };
        }

        public ЗвукВХранилище Аудиовход
        {
            get
            {
                return аудиовход;
            }
        }
        IАудиоустройство IКамераСоЗвуком.Аудиовход
        {
            get
            {
                return аудиовход;
            }
        }

        public class ЗвукВКамереВХранилище : ЗвукВХранилище, IОбъектВДереве
        {
            private КамераСоЗвукомВХранилище камера;
            
            public ЗвукВКамереВХранилище(Хранилище сервер, КамераСоЗвукомВХранилище камера)
                : base(сервер, камера.ПорядковыйНомер, new AudioChannel(камера.ПорядковыйНомер, false))
            {
                this.камера = камера;
                // The player object is created here because it needs the camera, which the base
                // factory method cannot receive.
                this.звукВПлеере = new КамераСоЗвуком.ЗвукВПлеереВКамере(this, камера);
            }

            protected override void создатьЗвукВПлеере()
            {
                // you must to override because creation is happened in other place - see ctor
            }

            УправлениеОтображением IОбъектВДереве.управлениеОтображением
            {
                get
                {
                    // Display control always comes from the owning camera, and the setter discards
                    // any assigned value.
                    return камера.управлениеОтображением;
                }
                set
                {

                }
            }

            /// <summary>
            /// Both tree methods do nothing, so the audio never enters the tree as a separate node.
            /// </summary>
            void IОбъектВДереве.добавитьСебяВДерево()
            {

            }

            void IОбъектВДереве.убратьСебяИзДерева()
            {

            }
        }
    }
}
