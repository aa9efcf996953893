using MyMenu;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Which devices' events pass: none, all, or the chosen ones (by the names of the enum).
    /// </summary>
    public class ФильтрСложныйConvertor : myEnumConverter
    {
        public ФильтрСложныйConvertor()
            : base(typeof(ФильтрСложныйEnum))
        {
        }
    }
}
