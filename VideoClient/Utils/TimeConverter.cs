/*
 * Converts between DateTime and integer indexes: day indexes that reserve 366 days per year
 * counted from 1900, and second or millisecond counts from the Unix epoch.
 */
using System;

namespace Utils {
    public class TimeConverter {
        /// <summary>
        /// Every year gets 366 slots, so date2dayIndex never produces slot 365 of a non-leap year;
        /// e.g. 733 splits into year offset 2 and day offset 1.
        /// </summary>
        public static DateTime dayIndex2Date(int day_index){
            int year=1900+day_index/366;
            DateTime date=new DateTime(year,1,1);
            date=date.AddDays(day_index%366);
            return date;
        }

        public static int date2dayIndex(DateTime дата){
            return (дата.Year-1900)*366+дата.DayOfYear-1;
        }

        public static DateTime timeIndex2time(int time_index){
            return new DateTime(1970,1,1).AddSeconds(time_index);
        }

        public static DateTime timeIndex2time(uint time_index){
            return new DateTime(1970,1,1).AddSeconds(time_index);
        }

        public static int time2timeIndex(DateTime time){
            return (int)time.Subtract(new DateTime(1970,1,1)).TotalSeconds;
        }

        /// <summary>
        /// Whole seconds and the millisecond remainder are added separately; e.g. 1500 becomes 1 s
        /// plus 500 ms.
        /// </summary>
        public static DateTime timeIndexMs2time(long time_indexMs){
            DateTime time=new DateTime(1970,1,1).AddSeconds(time_indexMs/1000L);
            time=time.AddMilliseconds(time_indexMs%1000L);
            return time;
        }
    }
}
