namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Audio recording in one time zone: shown as the video modes are ("Сейчас" for the zone in
    /// effect).
    /// </summary>
    public class РежимЗаписиАудиоConverter : РежимРаботыВоВременнойЗонеConverter
    {
    }
}
