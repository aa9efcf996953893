namespace AxisCommon
{
    /// <summary>
    /// The camera's answer to a request for PTZ control: the place in its control queue (1 holds
    /// control), the seconds of control left and the period in seconds between queue queries.
    /// </summary>
    public class PTZQueryResult
    {
        public int QueuePosition { get; set; }
        public int Seconds { get; set; }
        public int QueryPeriod { get; set; }

        public override string ToString()
        {
            return "QueuePosition = " + QueuePosition + ", Seconds = " + Seconds + ", QueryPeriod = " + QueryPeriod;
        }
    }
}
