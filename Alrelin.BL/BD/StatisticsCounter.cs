/*
 * Keeps three separate tallies of import outcomes: plates added as recognized, plates added as
 * unrecognized, and plates rejected for conflicts. Callers raise each tally by one through its
 * increment method. They read the tallies back through read-only properties or through ToString.
 * All tallies start at zero, and no member resets them.
 */
using System;


namespace Alrelin.BL.BD
{
    /// <summary>
    /// Counts imported plates by outcome and formats the result with MASK_TOSTRING.
    /// </summary>
    public class StatisticsCounter
    {
        int _normCars;
        int _unknCars;
        int _conflictingCars;

        /// <summary>
        /// ToString fills {0}, {1} and {2} with the recognized, unrecognized and conflicting
        /// counts, in that order.
        /// </summary>
        public const String MASK_TOSTRING = "В базу данных добавлено: распознанных номеров - {0}, не распознанных - {1}. Не добавлено из-за конфликтов - {2}";


        public StatisticsCounter()
        {
            _normCars = 0;
            _unknCars = 0;
            _conflictingCars = 0;
        }

        public Int32 NormCars
        {
            get
            {
                return _normCars;
            }
        }
        public Int32 UnknCars
        {
            get
            {
                return _unknCars;
            }
        }
        public Int32 ConflictCars
        {
            get
            {
                return _conflictingCars;
            }
        }
        public void NormCarsIncr()
        {
            _normCars++;
        }
        public void UnknCarsIncr()
        {
            _unknCars++;
        }
        public void ConflictCarsIncr()
        {
            _conflictingCars++;
        }
        public override string ToString()
        {
            return String.Format(MASK_TOSTRING, _normCars, _unknCars, _conflictingCars);
        }
    }
}
