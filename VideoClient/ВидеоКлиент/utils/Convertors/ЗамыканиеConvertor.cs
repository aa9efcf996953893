namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// What a contact event waits for: the contact closing (true) or opening.
    /// </summary>
    public class ЗамыканиеConvertor : СостояниеПинаConvertor
    {
        public static string convert2string(bool замыкание)
        {
            return замыкание ? "Замыкание" : "Размыкание";
        }

        protected override string ТекстДа { get { return convert2string(true); } }
        protected override string ТекстНет { get { return convert2string(false); } }
    }
}
