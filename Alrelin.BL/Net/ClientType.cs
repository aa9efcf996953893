namespace Alrelin.BL.Net
{
    /// <summary>
    /// The values are explicit because notConnected (2) is not the zero default.
    /// </summary>
    public enum ClientType
    {
        /// <summary>
        /// <para>Клиент подключился по базе.</para>
        /// </summary>
        archiveOnly = 0,
        /// <summary>
        /// <para>Клиент подключился к событиям.</para>
        /// </summary>
        fullRealtime = 1,
        /// <summary>
        /// <para>Клиент ещё не подключался.</para>
        /// </summary>
        notConnected = 2
    }
}
