/*
 * Holds the three server events a rule can react to (connect, disconnect, disk loss) as flags, and
 * decides whether two argument sets overlap by checking whether any flag is set in both. The flags
 * are written to XML under fixed keys and read back with false as the default. Clone builds a new
 * instance from the same marker and the current flags. The message names the sender and adds the
 * converter's text for the flags.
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
    /// What a server rule reacts to (or what happened to the server): it connected, it
    /// disconnected, a disk stopped working.
    /// </summary>
    [TypeConverter(typeof(АргументыСобытияДляСервераConvertor))]
    [Editor(typeof(АргументыСобытияДляСервераEditor), typeof(UITypeEditor))]
    public class АргументыСобытияДляСервера : LocalEventArgs
    {
        /// <summary>
        /// Source marker of the rule; Clone hands this same marker to the new instance.
        /// </summary>
        private МаркерИсточника маркерИсточника;

        public АргументыСобытияДляСервера(МаркерИсточника маркерИсточника)
        {
            this.маркерИсточника = маркерИсточника;
        }

        /// <summary>
        /// The chained constructor stores the marker first, then the flags are set.
        /// </summary>
        public АргументыСобытияДляСервера(МаркерИсточника маркерИсточника, bool подключение, bool отключение, bool потеряВинта)
            : this(маркерИсточника)
        {
            Подключение = подключение;
            Отключение = отключение;
            ПотеряВинта = потеряВинта;
        }

        public override МаркерИсточника МаркерИсточника
        {
            get { return маркерИсточника; }
            set { маркерИсточника = value; }
        }

        public bool Подключение { get; set; }
        public bool Отключение { get; set; }
        public bool ПотеряВинта { get; set; }

        /// <summary>
        /// True only when the other arguments are also server arguments and at least one flag is
        /// set on both sides. For example, this Connect+HddLost against the other's HddLost gives
        /// true. If either side has all flags false, or the other is null or of another type, the
        /// result is false.
        /// </summary>
        public override bool пересекает(LocalEventArgs аргументы)
        {
            var другие = аргументы as АргументыСобытияДляСервера;
            return другие != null &&
                   ((Подключение && другие.Подключение) || (Отключение && другие.Отключение) || (ПотеряВинта && другие.ПотеряВинта));
        }

        /// <summary>
        /// Each flag is written as its bool string; the keys must match those in deserialize, or
        /// the flag falls back to false on load.
        /// </summary>
        public override void serialize(XmlSerializeHelper serializeHelper)
        {
            serializeHelper.serialize("Connect", Подключение.ToString());
            serializeHelper.serialize("Disconnect", Отключение.ToString());
            serializeHelper.serialize("HddLost", ПотеряВинта.ToString());
        }

        public override void deserialize(XmlDeserializeHelper deserializeHelper)
        {
            Подключение = deserializeHelper.deserialize("Connect", false);
            Отключение = deserializeHelper.deserialize("Disconnect", false);
            ПотеряВинта = deserializeHelper.deserialize("HddLost", false);
        }

        public override LocalEventArgs Clone()
        {
            return new АргументыСобытияДляСервера(маркерИсточника, Подключение, Отключение, ПотеряВинта);
        }

        /// <summary>
        /// The converter gets the three flags separately, not this object.
        /// </summary>
        public override string ПостроитьСообщение(IИсточникСигнала sender)
        {
            return string.Format("Сервер {0}: {1}", sender, АргументыСобытияДляСервераConvertor.convert2string(Подключение, Отключение, ПотеряВинта));
        }
    }
}
