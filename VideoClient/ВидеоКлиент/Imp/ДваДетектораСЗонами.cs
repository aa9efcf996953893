using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The detectors of a board with named detector zones: the field is edited zone by zone, one
    /// of them current (the camera's zone names).
    /// </summary>
    public class ДваДетектораСЗонами : ДваДетектора, IОбъектСЗонами
    {
        private int текущаяЗона;

        public event ТекущаяЗонаИзмененаHandler ТекущаяЗонаИзменена;

        public ДваДетектораСЗонами(Видеовход камера, IВременнаяЗона временная_зона) : base(камера, временная_зона)
        {
        }

        public override void создатьДетекторы()
        {
            детекторДвижения = new ДетекторДвиженияСЗонами(this);
            детекторТревоги = new ДетекторТревоги(this);
        }

        [Browsable(false)]
        public int ТекущаяЗона
        {
            get { return текущаяЗона; }
            set
            {
                if (текущаяЗона == value) return;
                текущаяЗона = value;
                if (ТекущаяЗонаИзменена != null)
                    ТекущаяЗонаИзменена(this);
            }
        }

        [Browsable(false)]
        public НазванияЗонДетектора НазванияЗон
        {
            get { return (НазванияЗонДетектора)камера.НазванияЗонДетектора; }
        }
    }
}
