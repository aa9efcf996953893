/*
 * Orders macro headers by macros_id, letting a boxed int take a header's place, for example as a
 * search key; any other object type fails the cast.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using packetParser;

namespace macros
{
    public class MacrosHeaderComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            int X = x is SMacrosHeader ? ((SMacrosHeader)x).macros_id : (int)x;
            int Y = y is SMacrosHeader ? ((SMacrosHeader)y).macros_id : (int)y;

            return X.CompareTo(Y);
        }
    }
}
