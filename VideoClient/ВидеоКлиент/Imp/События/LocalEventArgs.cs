/*
 * Abstract contract for local event arguments: a source marker, an overlap test against other
 * arguments, XML save and load, cloning, and building a message for a signal source.
 */
using commonUtils;
using vi;

namespace ВидеоКлиент.Imp.События
{
    public abstract class LocalEventArgs
    {
        public abstract МаркерИсточника МаркерИсточника { get; set; }
        public abstract bool пересекает(LocalEventArgs аргументы);
        public abstract void serialize(XmlSerializeHelper serializeHelper);
        public abstract void deserialize(XmlDeserializeHelper deserializeHelper);
        public abstract LocalEventArgs Clone();
        public abstract string ПостроитьСообщение(IИсточникСигнала sender);
    }
}
