/*
 * Registers CamSourceType with the shared enum converter, passing false to its constructor and
 * overriding the replacement character with a hyphen.
 */
using MyMenu;
using vi;
using System.Net.NetworkInformation;

namespace ВидеоКлиент.utils.Convertors
{
    public class CamSourceTypeConverter : myEnumConverter
    {
        public CamSourceTypeConverter()
            : base(typeof(CamSourceType), false)
        {
        }

        protected override char ReplacigSymbol
        {
            get { return '-'; }
        }
    }
}
