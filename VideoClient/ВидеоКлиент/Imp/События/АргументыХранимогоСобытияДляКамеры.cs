/*
 * Camera arguments that also carry the detector's zone names, so a stored rule can show zones by
 * name. Both constructors pass only the marker to the base class; the second also keeps the names.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using commonUtils;
using packetParser;
using vi;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.utils.Editors.События;

namespace ВидеоКлиент.Imp.События
{
    /// <summary>
    /// The camera arguments a rule keeps (and shows with the camera's zone names).
    /// </summary>
    public class АргументыХранимогоСобытияДляКамеры : АргументыСобытияДляКамеры
    {
        public АргументыХранимогоСобытияДляКамеры(МаркерИсточника маркерИсточника)
            : base(маркерИсточника)
        {
        }

        public АргументыХранимогоСобытияДляКамеры(МаркерИсточника маркерИсточника, IНазванияЗонДетектора названияЗонДетектора)
            : base(маркерИсточника)
        {
            НазванияЗонДетектора = названияЗонДетектора;
        }

        public override LocalEventArgs Clone()
        {
            // The base constructor takes only the marker, so Параметр and Зоны must be copied
            // here. A base property left out of this list would be lost on clone.
            return new АргументыХранимогоСобытияДляКамеры(МаркерИсточника, НазванияЗонДетектора) { Параметр = Параметр, Зоны = Зоны };
        }
    }
}
