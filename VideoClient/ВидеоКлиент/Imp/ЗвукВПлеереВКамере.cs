namespace ВидеоКлиент.Imp
{
    public partial class КамераСоЗвуком
    {
        /// <summary>
        /// The sound of a camera as the archive view shows it: it shares the display of the
        /// camera's archive object and has no tree entry of its own (the camera's entry stands for
        /// both).
        /// </summary>
        public class ЗвукВПлеереВКамере : ЗвукВПлеере
        {
            private readonly IВидеовход камера;

            public ЗвукВПлеереВКамере(IАудиоустройство звук, IВидеовход камера)
                : base(звук)
            {
                this.камера = камера;
            }

            public override УправлениеОтображением управлениеОтображением
            {
                get { return камера.ОбъектВПлеере.управлениеОтображением; }
                set { }
            }

            public override void добавитьСебяВДерево()
            {
            }

            public override void убратьСебяИзДерева()
            {
            }
        }
    }
}
