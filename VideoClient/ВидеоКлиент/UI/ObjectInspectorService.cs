/*
 * Exposes an ИнспекторОбъектов through the IObjectsInspector interface. The properties and
 * показатьСвойство pass straight through to the wrapped inspector. ПоказатьЭлементВДереве first
 * turns a source marker into an object using the delegate given at construction, and only then
 * asks the inspector to mark that object in the tree.
 */
using System;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using vi;

namespace ВидеоКлиент.UI
{
    public class ObjectInspectorService : IObjectsInspector
    {
        private ИнспекторОбъектов инспекторОбъектов;
        private Func<МаркерИсточника, IОбъектСМаркером> найтиОбъектПоМаркеру;

        public ObjectInspectorService(ИнспекторОбъектов инспекторОбъектов, Func<МаркерИсточника, IОбъектСМаркером> найтиОбъектПоМаркеру)
        {
            this.инспекторОбъектов = инспекторОбъектов;
            this.найтиОбъектПоМаркеру = найтиОбъектПоМаркеру;
        }

        public void показатьСвойство(string properyName)
        {
            инспекторОбъектов.показатьСвойство(properyName);
        }

        public ImageList ImageList
        {
            get { return инспекторОбъектов.ImageList; }
        }

        public IОбъектВДереве ВыбранныйОбъект
        {
            get { return инспекторОбъектов.ВыбранныйОбъект; }
        }

        public bool НоваяСтратегияПеретаскивания
        {
            get { return инспекторОбъектов.НоваяСтратегияПеретаскивания; }
            set { инспекторОбъектов.НоваяСтратегияПеретаскивания = value; }
        }

        public GridItem SelectedGridItem
        {
            get { return инспекторОбъектов.SelectedGridItem; }
        }

        public void ПоказатьЭлементВДереве(МаркерИсточника маркер)
        {
            // The lookup result is cast with as, so a marker that resolves to nothing, or to an
            // object that is not an IОбъектВДереве, is silently ignored.
            IОбъектВДереве объект = найтиОбъектПоМаркеру(маркер) as IОбъектВДереве;
            if (объект != null)
                инспекторОбъектов.отметитьВДереве(объект);
        }
    }
}
