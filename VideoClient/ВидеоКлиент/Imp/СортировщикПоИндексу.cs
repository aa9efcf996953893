/*
 * Orders signal sources by ПорядковыйНомер, ascending; both objects must be IИсточникСигнала.
 */
using System.Collections;

namespace ВидеоКлиент.Imp
{
    public class СортировщикПоИндексу : IComparer
    {
        public int Compare(object x, object y)
        {
            return ((IИсточникСигнала)x).ПорядковыйНомер.CompareTo(((IИсточникСигнала)y).ПорядковыйНомер);
        }
    }
}
