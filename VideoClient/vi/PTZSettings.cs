namespace vi
{
    /// <summary>
    /// Параметры непрерывного PTZ-управления: интервал отправки команды, способ отправки команды
    /// </summary>
    public class PTZSettings
    {
        /// <summary>
        ///  Default value - 1000 ms
        /// </summary>
        public int? TimerInterval { get; set; }
               
        /// <summary>
        /// If True - move continous, else - increment move (true by default)
        /// </summary>
        public bool? IsContinuesPTZ { get; set; }
    }
}
