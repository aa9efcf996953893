namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// What a contact event waits for: the contact closing (true) or opening.
    /// </summary>
    public class ЗамыканиеConvertor : СостояниеПинаConvertor
    {
        protected override string ТекстДа { get { return "Замыкание"; } }
        protected override string ТекстНет { get { return "Размыкание"; } }
    }
}
