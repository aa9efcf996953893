/*
 * Exception with a fixed message saying no car had that number.
 */
using System;

namespace Alrelin.BL.Exeptions
{
    public class CarNotFoundException : Exception
    {
        public CarNotFoundException()
            : base("машины с таким номером не было")
        {
        }
    }
}
