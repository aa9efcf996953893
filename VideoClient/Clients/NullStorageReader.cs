/*
 * A storage reader that holds no records. Both frame reads report a stop with no frame, the day
 * lists come back empty, and the direction, rewind and filter calls do nothing.
 */
namespace Clients
{
    using packetParser;

    public class NullStorageReader : IStorageReader
    {
        #region IStorageReader Members

        public void Destroy()
        {
        }

        public int GetNewFrame(byte[] header, ref System.IntPtr buffer, ref byte stopptr, ref int timeposptr)
        {
            stopptr = 1;
            timeposptr = 0;
            // -1 and stop = 1 match how StorageReader treats a failed frame read.
            return -1;
        }

        public TPacket GetNewFrame(ref byte stop)
        {
            // Callers get stop = 1 together with a null packet, so they must check the stop flag
            // before using the result.
            stop = 1;
            return null;
        }

        public void SetDirection(sbyte direction)
        {
        }

        public void Rewind(int timepos)
        {
        }

        public void SetFilter(ref SStorageFilter filter)
        {
        }

        public void GetDaysList(StorageItemRecordCollection daysList)
        {
            // The days list is cleared under its own write lock; GetSpecificDayList below clears
            // its list without taking one and reports a count of 0.
            using (vi.WriteLock _ = vi.WriteLock.Lock(daysList.Lock))
                daysList.Clear();
        }

        public int GetSpecificDayList(int dayIndex, ref StorageItemRecordCollection dayList)
        {
            dayList.Clear();
            return 0;
        }

        public void SetFilter2(ref byte[] ptr)
        {
        }

        #endregion
    }
}
