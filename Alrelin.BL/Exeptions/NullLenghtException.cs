/*
 * Exception whose only content is a fixed message about zero length.
 */
using System;

namespace Alrelin.BL.Exeptions
{
    public class NullLenghtException : Exception
    {
        public NullLenghtException()
            : base("нулевая длина")
        {
        }
    }
}
