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
    /// What happened on a camera: the server's event type (detector, sequence, guard on/off,
    /// analytics ...) and, for the detector and the sequence, the zones it happened in.
    /// </summary>
    [TypeConverter(typeof(АргументыСобытияДляКамерыConvertor))]
    public class АргументыСобытияДляКамеры : LocalEventArgs
    {
        private МаркерИсточника маркерИсточника;

        public АргументыСобытияДляКамеры(МаркерИсточника маркерИсточника)
            : this(маркерИсточника, EEventType.etDetector, 0xFF)
        {
        }

        public АргументыСобытияДляКамеры(МаркерИсточника маркерИсточника, EEventType параметр, uint зоны)
        {
            this.маркерИсточника = маркерИсточника;
            Параметр = параметр;
            Зоны = зоны;
        }

        public override МаркерИсточника МаркерИсточника
        {
            get { return маркерИсточника; }
            set { маркерИсточника = value; }
        }

        [TypeConverter(typeof(СобытиеНаКамере_ПараметрConvertor))]
        public EEventType Параметр { get; set; }

        /// <summary>
        /// One bit a detector zone.
        /// </summary>
        public uint Зоны { get; set; }

        [Browsable(false)]
        public IНазванияЗонДетектора НазванияЗонДетектора { get; set; }

        /// <summary>
        /// The same event type; where zones mean something, at least one zone in common.
        /// </summary>
        public override bool пересекает(LocalEventArgs аргументы)
        {
            var другие = аргументы as АргументыСобытияДляКамеры;
            if (другие == null || другие.Параметр != Параметр)
                return false;
            if (Параметр == EEventType.GUARD_ON || Параметр == EEventType.GUARD_OFF)
                return true;
            return (Зоны & другие.Зоны) != 0;
        }

        public override void serialize(XmlSerializeHelper serializeHelper)
        {
            serializeHelper.serialize("Event", ((int)Параметр).ToString());
            serializeHelper.serialize("Zones", Зоны.ToString());
        }

        public override void deserialize(XmlDeserializeHelper deserializeHelper)
        {
            Параметр = (EEventType)deserializeHelper.deserialize("Event", (int)Параметр);
            Зоны = deserializeHelper.deserialize("Zones", Зоны);
        }

        public override LocalEventArgs Clone()
        {
            return new АргументыСобытияДляКамеры(маркерИсточника, Параметр, Зоны) { НазванияЗонДетектора = НазванияЗонДетектора };
        }

        public override string ПостроитьСообщение(IИсточникСигнала sender)
        {
            return string.Format("Камера {0}: {1}", sender, СобытиеНаКамере_ПараметрConvertor.convert2string(Параметр));
        }

        /// <summary>
        /// The camera of a rule saved in the older layout (a "ЛокСобытиеТревогаНаКамере" node): the
        /// server's address and the camera's number as child values.
        /// </summary>
        public static МаркерИсточника deserializeМаркерOldImp(XmlNode node)
        {
            var helper = new XmlDeserializeHelper(node);
            var host = Domination.Net.Host.TryParse(helper.deserialize("Host", string.Empty)) ?? Domination.Net.Host.Empty;
            int камера = helper.deserialize("Camera", -1);
            return new МаркерИсточника(host, камера, ТипИсточникаEnum.video);
        }
    }
}
