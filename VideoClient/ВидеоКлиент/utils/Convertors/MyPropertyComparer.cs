/*
 * Orders property descriptors by the absolute value of Порядок when either of the two has a
 * non-negative order, and by ordinal display name when both are negative.
 */
using System;
using System.Collections.Generic;

namespace ВидеоКлиент.utils.Convertors
{
    public class MyPropertyComparer : IComparer<MyPropertyDescriptor>
    {
        #region IComparer<MyPropertyDescriptor> Members

        int IComparer<MyPropertyDescriptor>.Compare(MyPropertyDescriptor x, MyPropertyDescriptor y)
        {
            if (x.Порядок >= 0 || y.Порядок >= 0)
            {
                // A descriptor without ПорядокAttribute reports Int32.MinValue + 1, whose absolute
                // value is Int32.MaxValue. Comparing order 3 with such a descriptor gives 3 <
                // 2147483647, so the ordered one comes first.
                return Math.Abs(x.Порядок).CompareTo(Math.Abs(y.Порядок));
            }
            return string.Compare(x.DisplayName, y.DisplayName, StringComparison.Ordinal);
        }

        #endregion
    }
}
