using System;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A camera of a storage's record info (number and name as the storage keeps them), the video
    /// sibling of АудиоЗаглушка.
    /// </summary>
    public class ВидеоЗаглушка : IЗаглушка
    {
        protected Int32 порядковыйНомер;
        protected String имя;

        public String Имя
        {
            get { return имя; }
            set { имя = value; }
        }

        public Int32 ПорядковыйНомер
        {
            get { return порядковыйНомер; }
            set { порядковыйНомер = value; }
        }

        public Domination.Net.Host Host { get; set; }

        public ВидеоЗаглушка()
        {
        }

        public ВидеоЗаглушка(Domination.Net.Host путь, Int32 порядковыйНомер)
        {
            Host = путь;
            this.порядковыйНомер = порядковыйНомер;
        }

        /// <summary>The live camera's default caption when the storage keeps no name.</summary>
        public override String ToString()
        {
            return имя ?? "Камера " + (порядковыйНомер + 1);
        }
    }
}
