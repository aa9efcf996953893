using System;
using System.Collections;
using System.Collections.Generic;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The time zones of a day schedule, in zone-number order: the server has four, the last of
    /// them (the night) always on.
    /// </summary>
    public class ВременныеЗоныCollection : IEnumerable<IВременнаяЗона>
    {
        public const int ЧислоЗон = 4;

        private readonly IВременнаяЗона[] зоны;

        /// <summary>
        /// Four local zones, all off and starting at midnight, for an editor to fill in.
        /// </summary>
        public ВременныеЗоныCollection()
        {
            зоны = new IВременнаяЗона[ЧислоЗон];
            for (int i = 0; i < ЧислоЗон; i++)
                зоны[i] = new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, false);
        }

        public ВременныеЗоныCollection(IEnumerable<IВременнаяЗона> зоны)
        {
            this.зоны = new List<IВременнаяЗона>(зоны).ToArray();
        }

        public int Length
        {
            get { return зоны.Length; }
        }

        public IВременнаяЗона this[int номер]
        {
            get { return зоны[номер]; }
        }

        public IEnumerator<IВременнаяЗона> GetEnumerator()
        {
            return ((IEnumerable<IВременнаяЗона>)зоны).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return зоны.GetEnumerator();
        }
    }
}
