/*
 * Holds the three loop events a rule can react to (armed, disarmed, alarm) as flags, and treats
 * two argument sets as overlapping when any flag is set in both. The flags are kept in XML under
 * the keys Arm, Disarm and Alarm and read back with false as the default. Clone copies the marker
 * and flags into a new instance. The message joins the sender with the converter's text for this
 * object.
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
    /// What a loop rule reacts to: the loop was armed, disarmed, or raised an alarm.
    /// </summary>
    [TypeConverter(typeof(АргументыСобытияДляШлейфаConvertor))]
    [Editor(typeof(АргументыСобытияДляШлейфаEditor), typeof(UITypeEditor))]
    public class АргументыСобытияДляШлейфа : LocalEventArgs
    {
        private МаркерИсточника маркерИсточника;

        public АргументыСобытияДляШлейфа(МаркерИсточника маркерИсточника)
        {
            this.маркерИсточника = маркерИсточника;
        }

        /// <summary>
        /// Calls the marker-only constructor first, then sets the flags.
        /// </summary>
        public АргументыСобытияДляШлейфа(МаркерИсточника маркерИсточника, bool поставилиНаОхрану, bool снялиСОхраны, bool тревога)
            : this(маркерИсточника)
        {
            ПоставилиНаОхрану = поставилиНаОхрану;
            СнялиСОхраны = снялиСОхраны;
            Тревога = тревога;
        }

        public override МаркерИсточника МаркерИсточника
        {
            get { return маркерИсточника; }
            set { маркерИсточника = value; }
        }

        public bool ПоставилиНаОхрану { get; set; }
        public bool СнялиСОхраны { get; set; }
        public bool Тревога { get; set; }

        /// <summary>
        /// Example: this Alarm against the other's Alarm+Arm gives true. If the other has only
        /// Disarm while this has Arm and Alarm, the result is false. A null or non-loop argument
        /// also gives false.
        /// </summary>
        public override bool пересекает(LocalEventArgs аргументы)
        {
            var другие = аргументы as АргументыСобытияДляШлейфа;
            return другие != null &&
                   ((ПоставилиНаОхрану && другие.ПоставилиНаОхрану) || (СнялиСОхраны && другие.СнялиСОхраны) || (Тревога && другие.Тревога));
        }

        /// <summary>
        /// Keys here and in deserialize must stay the same; a key that is written but not read
        /// loses its flag on load.
        /// </summary>
        public override void serialize(XmlSerializeHelper serializeHelper)
        {
            serializeHelper.serialize("Arm", ПоставилиНаОхрану.ToString());
            serializeHelper.serialize("Disarm", СнялиСОхраны.ToString());
            serializeHelper.serialize("Alarm", Тревога.ToString());
        }

        public override void deserialize(XmlDeserializeHelper deserializeHelper)
        {
            ПоставилиНаОхрану = deserializeHelper.deserialize("Arm", false);
            СнялиСОхраны = deserializeHelper.deserialize("Disarm", false);
            Тревога = deserializeHelper.deserialize("Alarm", false);
        }

        public override LocalEventArgs Clone()
        {
            return new АргументыСобытияДляШлейфа(маркерИсточника, ПоставилиНаОхрану, СнялиСОхраны, Тревога);
        }

        public override string ПостроитьСообщение(IИсточникСигнала sender)
        {
            // Unlike the server arguments, the converter takes the whole object.
            return string.Format("Шлейф {0}: {1}", sender, АргументыСобытияДляШлейфаConvertor.convert2string(this));
        }
    }
}
