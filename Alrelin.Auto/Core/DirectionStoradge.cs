/*
 * Keeps a short-lived, thread-shared history of movement records per number and answers which way
 * a number is moving. Callers add records with AddDirection and query GetResultDirection. That
 * method first takes a majority vote over the stored direction codes and, only when the vote is
 * undecided, compares the top positions of the earliest record and a later one. A low-priority
 * background thread started in the constructor wakes every 20 seconds and drops records older than
 * its previous wake-up, while ClearDirection drops all records of one number on demand. Every
 * access to the list happens under a lock on the list itself.
 */
namespace Alrelin.Auto.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    internal sealed class DirectionStoradge
    {
        /// <summary>
        /// Background thread, so it does not keep the process alive; it runs Cleaner until an
        /// exception ends it.
        /// </summary>
        private readonly Thread _thread;
        /// <summary>
        /// Pause between cleaning passes, in milliseconds (20 seconds).
        /// </summary>
        private const int Interval = 20000;
        /// <summary>
        /// Plain list shared by callers and the cleaner thread; access is guarded by locking the list.
        /// </summary>
        private readonly IList<DirectionInfo> Storadge = new List<DirectionInfo>();
        /// <summary>
        /// Immutable record: every property is set once in the constructor.
        /// </summary>
        private class DirectionInfo
        {
            public DirectionInfo(string number, int direction, int topPostintion, DateTime date)
            {
                this.Number = number;
                this.Direction = direction;
                this.Date = date;
                this.TopPosition = topPostintion;
            }

            public string Number { get; private set; }
            public int Direction { get; private set; }
            public DateTime Date { get; private set; }
            public int TopPosition { get; private set; }
        }

        internal DirectionStoradge()
        {
            this._thread = new Thread(this.Cleaner) { IsBackground = true, Priority = ThreadPriority.Lowest };
            this._thread.Start();
        }

        internal void AddDirection(string number, int direction, int topPosition, DateTime date)
        {
            var info = new DirectionInfo(number, direction, topPosition, date);
            lock (this.Storadge)
            {
                this.Storadge.Add(info);
            }
        }

        /// <summary>
        /// Direction codes used by both votes; any other value passed to AddDirection falls into
        /// none of the three vote counts.
        /// </summary>
        private const int DownDirection = 1;
        private const int UpDirection = -1;
        private const int UnknownDirection = 0;
        /// <summary>
        /// Holds the lock across both steps so the cleaner cannot remove records between the vote
        /// and the coordinate fallback, which reads the list without locking it.
        /// </summary>
        internal int GetResultDirection(string number)
        {
            lock (this.Storadge)
            {
                int dir = this.GetDirectionBySoredDirections(number);
                if (dir == UnknownDirection)
                {
                    return GetDirectionByCoords(number);
                }

                return dir;
            }
        }

        internal void ClearDirection(string number)
        {
            lock (this.Storadge)
            {
                // Iterates a snapshot so that removing from the list does not break the
                // enumeration.
                foreach (DirectionInfo info in this.Storadge.ToArray())
                {
                    if (info.Number == number)
                    {
                        this.Storadge.Remove(info);
                    }
                }
            }
        }

        /// <summary>
        /// Caller must already hold the list lock. first becomes the earliest-dated record of the
        /// number; last starts as the first one in list order and ends as the final record in list
        /// order dated after that earliest one. A falling top means upward movement: first top 300
        /// and last top 120 gives -1, while equal tops or a single record give 0.
        /// </summary>
        private int GetDirectionByCoords(string number)
        {
            DirectionInfo firstOrDefault = this.Storadge.FirstOrDefault(s => s.Number == number);
            if (firstOrDefault == null)
            {
                return UnknownDirection;
            }

            DirectionInfo[] infos = this.Storadge.Where(info => info.Number == number).ToArray();
            var first = firstOrDefault;
            foreach (DirectionInfo info in infos)
            {
                if (info.Date < first.Date)
                {
                    first = info;
                }
            }

            DirectionInfo last = firstOrDefault;
            foreach (DirectionInfo info in infos)
            {
                if (info.Date > first.Date)
                {
                    last = info;
                }
            }

            if (first.TopPosition > last.TopPosition)
            {
                return UpDirection;
            }

            if (first.TopPosition < last.TopPosition)
            {
                return DownDirection;
            }

            return UnknownDirection;
        }

        /// <summary>
        /// Strict majority among up, down and unknown codes: 3 up, 2 down and 1 unknown gives -1,
        /// while 2 up and 2 unknown tie and give 0, sending GetResultDirection to the coordinate
        /// check. No records also gives 0.
        /// </summary>
        private int GetDirectionBySoredDirections(string number)
        {
            int[] directs = this.Storadge.Where(info => info.Number == number)
                .Select(info => info.Direction)
                .ToArray();
            int up = directs.Where(dir => dir == UpDirection).Count();
            int down = directs.Where(dir => dir == DownDirection).Count();
            int none = directs.Where(dir => dir == UnknownDirection).Count();
            if (up > down && up > none)
            {
                return UpDirection;
            }

            if (down > up && down > none)
            {
                return DownDirection;
            }

            return UnknownDirection;
        }

        private void Cleaner()
        {
            while (true)
            {
                // The cut-off is taken before the sleep, so a pass removes only records dated
                // before that wait began; a record with a current date can survive until the
                // following pass, up to two intervals later.
                DateTime current = DateTime.Now;
                try
                {
                    Thread.Sleep(Interval);
                    this.CleanOldRecords(current);
                }
                catch (Exception)
                {
                    // Any exception from the sleep or the cleaning ends the loop and aborts this
                    // thread, so no further cleaning passes run.
                    this._thread.Abort();
                    break;
                }
            }
        }

        private void CleanOldRecords(DateTime currentDate)
        {
            lock (this.Storadge)
            {
                // Snapshot iteration, for the same reason as in ClearDirection.
                foreach (DirectionInfo info in this.Storadge.ToArray())
                {
                    if (info.Date < currentDate)
                    {
                        this.Storadge.Remove(info);
                    }
                }
            }
        }
    }
}
