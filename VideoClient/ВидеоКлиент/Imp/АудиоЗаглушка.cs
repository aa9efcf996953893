/*
 * Placeholder for one audio source: it holds a number, an optional name, an audio channel and a
 * host. ToString supplies a generated label when no name is set.
 */
using System;
using Domination.Net;
using commonUtils;
using vi;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.Imp
{
    public class АудиоЗаглушка : IЗаглушка
    {
        protected Int32 порядковыйНомер;
        protected String имя;
        private AudioChannel audioChannel;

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

        public vi.AudioChannel AudioChannel
        {
            get { return audioChannel; }
            set { audioChannel = value; }
        }

        public Domination.Net.Host Host { get; set; }

        public АудиоЗаглушка()
        {
        }

        public АудиоЗаглушка(Domination.Net.Host путь, Int32 порядковыйНомер, AudioChannel audioChannel)
        {
            Host = путь;
            this.порядковыйНомер = порядковыйНомер;
            this.audioChannel = audioChannel;
        }

        public override String ToString()
        {
            // Because ?? binds looser than +, the whole "Звук " + … expression is the fallback.
            // For example, number 17 with no name gives 17 % 16 + 1 = "Звук 2".
            return имя ?? "Звук " + ((порядковыйНомер % 16) + 1);
        }
    }
}
