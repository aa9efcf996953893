using System.ComponentModel;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A camera with its own sound input as the archive view shows it: one tree entry, the
    /// camera's filter for its video and the sound's filter for its audio.
    /// </summary>
    [TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ВидеоВПлеереConvertor))]
    public class КамераСоЗвукомВПлеере : ВидеоВПлеере, IКамераСоЗвуком
    {
        private readonly ЗвукВПлеере звукВПлеере;

        public КамераСоЗвукомВПлеере(IВидеовход камера, ЗвукВПлеере звукВПлеере)
            : base(камера)
        {
            this.звукВПлеере = звукВПлеере;
        }

        public ЗвукВПлеере ЗвукВПлеере
        {
            get { return звукВПлеере; }
        }

        IАудиоустройство IКамераСоЗвуком.Аудиовход
        {
            get { return звукВПлеере; }
        }

        [Description("Воспроизводить ли звук камеры из архива")]
        [Category("Воспроизведение")]
        [System.ComponentModel.DisplayName("Фильтр звука")]
        public ФильтрПростойEnum ФильтрЗвука
        {
            get { return звукВПлеере.ФильтрЗвука; }
            set { звукВПлеере.ФильтрЗвука = value; }
        }

        protected override Decorators создатьДекораторы()
        {
            return DecoratorsFactory.createDecorators(this);
        }
    }
}
