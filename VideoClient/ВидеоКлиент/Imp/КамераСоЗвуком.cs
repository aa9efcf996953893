// A camera with its own sound input (same number, AudioChannel(N, false)), which never gets a tree
// entry of its own; the live counterpart of КамераСоЗвукомВХранилище.
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(utils.Convertors.КамераСоЗвукомConverter))]
    public partial class КамераСоЗвуком : Видеовход, IКамераСоЗвуком
    {
        private readonly ЗвукВКамере аудиовход;

        public КамераСоЗвуком(Сервер сервер, ПередатчикКомманды передатчик, int порядковыйНомер)
            : base(сервер, передатчик, порядковыйНомер)
        {
            аудиовход = new ЗвукВКамере(сервер, передатчик, this);
            ОбъектВПлеере = new КамераСоЗвукомВПлеере(this, (ЗвукВПлеере)аудиовход.ОбъектВПлеере);
        }

        public Аудиовход Аудиовход
        {
            get { return аудиовход; }
        }

        IАудиоустройство IКамераСоЗвуком.Аудиовход
        {
            get { return аудиовход; }
        }

        /// <summary>The camera's sound is taken (its sound input is on).</summary>
        public virtual ВклВыклType СостояниеЗвука
        {
            get { return аудиовход.Состояние; }
            set { аудиовход.Состояние = value; }
        }

        public virtual bool ПоддерживаемЗвук
        {
            get { return true; }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // the sound's keys are "audio.input.[N].", offered to it as well
            bool свой = base.опознатьНастройку(настройка, value);
            return аудиовход.опознатьНастройку(настройка, value) || свой;
        }

        /// <summary>The sound of the camera: shares the camera's display, has no tree entry.</summary>
        public class ЗвукВКамере : Аудиовход, IОбъектВДереве
        {
            private readonly КамераСоЗвуком камера;

            public ЗвукВКамере(Сервер сервер, ПередатчикКомманды передатчик, КамераСоЗвуком камера)
                : base(сервер, передатчик, камера.ПорядковыйНомер, new AudioChannel(камера.ПорядковыйНомер, false))
            {
                this.камера = камера;
                права = new ДоступЗависимогоОбъекта(this, камера, сервер.Версия);
                звукВПлеере = new ЗвукВПлеереВКамере(this, камера);
            }

            УправлениеОтображением IОбъектВДереве.управлениеОтображением
            {
                get { return камера.управлениеОтображением; }
                set { }
            }

            void IОбъектВДереве.добавитьСебяВДерево()
            {
            }

            void IОбъектВДереве.убратьСебяИзДерева()
            {
            }
        }
    }
}
