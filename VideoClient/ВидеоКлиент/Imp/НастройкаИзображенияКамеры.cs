using System.ComponentModel;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The picture settings the client's decoder applies to one camera (brightness, contrast,
    /// gamma; the cell copies them into its CellType). A change goes back to the camera as
    /// СменаНастроекДекомпрессора.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class НастройкаИзображенияКамеры : IОбъектСоСтрокойНастройки
    {
        private readonly IВидеовход камера;
        private sbyte яркость;
        private sbyte контраст;
        private double гамма = 1;

        public НастройкаИзображенияКамеры(IВидеовход камера)
        {
            this.камера = камера;
        }

        public IВидеовход Камера
        {
            get { return камера; }
        }

        public sbyte ЯркостьДекодера
        {
            get { return яркость; }
            set { яркость = value; изменено(); }
        }

        public sbyte КонтрастДекодера
        {
            get { return контраст; }
            set { контраст = value; изменено(); }
        }

        public double ГаммаДекодера
        {
            get { return гамма; }
            set { гамма = value; изменено(); }
        }

        /// <summary>The camera's own (board) brightness: the value a macro sets.</summary>
        public int Яркость
        {
            get { return ((Видеовход)камера).Яркость; }
            set { ((Видеовход)камера).Яркость = value; }
        }

        /// <summary>The camera's own (board) contrast: the value a macro sets.</summary>
        public int Контраст
        {
            get { return ((Видеовход)камера).Контраст; }
            set { ((Видеовход)камера).Контраст = value; }
        }

        string IОбъектСоСтрокойНастройки.ПолнаяСтрокаНастройки
        {
            get { return ((IОбъектСоСтрокойНастройки)камера).ПолнаяСтрокаНастройки; }
        }

        string IОбъектСоСтрокойНастройки.СтрокаПредставления
        {
            get { return камера.ToString(); }
        }

        IОбъектСоСтрокойНастройки IОбъектСоСтрокойНастройки.Parent
        {
            get { return камера as IОбъектСоСтрокойНастройки; }
        }

        private void изменено()
        {
            if (камера != null)
                камера.OnСменаНастроекДекомпрессора(this);
        }

        public override string ToString()
        {
            return яркость + "; " + контраст + "; " + гамма;
        }
    }
}
