/*
 * Arguments of a contact rule: two flags for which transitions of an input the rule reacts to,
 * closing and opening. Matching, XML persistence, cloning and the log message all read these two
 * flags. The source marker is cloned but not written by serialize. The one-argument constructor,
 * and deserialize when a value is missing, both default to closing only.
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
    /// What a contact (input pin) rule reacts to: the contact closed or opened.
    /// </summary>
    [TypeConverter(typeof(АргументыСобытияДляКонтактаConvertor))]
    [Editor(typeof(АргументыСобытияДляКонтактаEditor), typeof(UITypeEditor))]
    public class АргументыСобытияДляКонтакта : LocalEventArgs
    {
        private МаркерИсточника маркерИсточника;

        public АргументыСобытияДляКонтакта(МаркерИсточника маркерИсточника)
            : this(маркерИсточника, true, false)
        {
        }

        public АргументыСобытияДляКонтакта(МаркерИсточника маркерИсточника, bool замыкание, bool размыкание)
        {
            this.маркерИсточника = маркерИсточника;
            Замыкание = замыкание;
            Размыкание = размыкание;
        }

        public override МаркерИсточника МаркерИсточника
        {
            get { return маркерИсточника; }
            set { маркерИсточника = value; }
        }

        public bool Замыкание { get; set; }
        public bool Размыкание { get; set; }

        public override bool пересекает(LocalEventArgs аргументы)
        {
            var другие = аргументы as АргументыСобытияДляКонтакта;
            // Matches when both sides ask for at least one same transition. For example, {close}
            // against {close, open} matches through closing, while {close} against {open} does
            // not. A rule with both flags false matches nothing.
            return другие != null && ((Замыкание && другие.Замыкание) || (Размыкание && другие.Размыкание));
        }

        public override void serialize(XmlSerializeHelper serializeHelper)
        {
            serializeHelper.serialize("Close", Замыкание.ToString());
            serializeHelper.serialize("Open", Размыкание.ToString());
        }

        public override void deserialize(XmlDeserializeHelper deserializeHelper)
        {
            // The fallbacks, closing on and opening off, are the same as in the one-argument
            // constructor.
            Замыкание = deserializeHelper.deserialize("Close", true);
            Размыкание = deserializeHelper.deserialize("Open", false);
        }

        public override LocalEventArgs Clone()
        {
            return new АргументыСобытияДляКонтакта(маркерИсточника, Замыкание, Размыкание);
        }

        public override string ПостроитьСообщение(IИсточникСигнала sender)
        {
            return string.Format("Контакт {0}: {1}", sender, АргументыСобытияДляКонтактаConvertor.convert2string(Замыкание, Размыкание));
        }
    }
}
