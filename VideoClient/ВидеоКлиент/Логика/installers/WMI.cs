using System;
using System.Management;
using System.Threading;

namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Questions to Windows Management Instrumentation.
    /// </summary>
    public static class WMI
    {
        /// <summary>
        /// Whether a COM class with this ProgID is registered. The query runs on a thread of its own
        /// (MTA), so a calling UI thread does not take part in WMI's COM calls; an error of the query
        /// is thrown to the caller.
        /// </summary>
        public static bool IsCOMObjectRegisteredNoBlockingThread(string progId)
        {
            bool registered = false;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT ComponentId FROM Win32_ClassicCOMClassSetting WHERE ProgId = '" + progId.Replace("'", "\\'") + "'"))
                    using (var found = searcher.Get())
                    {
                        registered = found.Count > 0;
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
            return registered;
        }
    }
}
