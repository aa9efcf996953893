/*
 * Rule arguments that never match any event and build an empty message, so a rule without a chosen
 * or known source kind can still be stored, copied and shown. Only the source marker is kept:
 * serialize and deserialize write and read nothing, and Clone copies just the marker.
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
    /// Arguments of a rule whose source is not chosen yet (or of an unknown kind): it matches
    /// nothing and says nothing.
    /// </summary>
    public class АргументыСобытияNull : LocalEventArgs
    {
        private МаркерИсточника маркерИсточника = МаркерИсточника.Empty;

        public override МаркерИсточника МаркерИсточника
        {
            get { return маркерИсточника; }
            // A null marker becomes МаркерИсточника.Empty, so the getter never returns null.
            set { маркерИсточника = value ?? МаркерИсточника.Empty; }
        }

        public override bool пересекает(LocalEventArgs аргументы)
        {
            // Returns false even for another instance of this class, so such a rule matches no
            // event.
            return false;
        }

        public override void serialize(XmlSerializeHelper serializeHelper)
        {
        }

        public override void deserialize(XmlDeserializeHelper deserializeHelper)
        {
        }

        public override LocalEventArgs Clone()
        {
            return new АргументыСобытияNull { маркерИсточника = маркерИсточника };
        }

        public override string ПостроитьСообщение(IИсточникСигнала sender)
        {
            return string.Empty;
        }

        public override string ToString()
        {
            return "[нет]";
        }
    }
}
