using System;

namespace ВидеоКлиент
{
    /// <summary>
    /// Реальное системное время.
    /// </summary>
    public class РеальноеВремя : vi.ITimeService
    {        
        /// <summary>
        /// Gives local system time through ITimeService, which allows another time source to be
        /// used instead.
        /// </summary>
        public DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
