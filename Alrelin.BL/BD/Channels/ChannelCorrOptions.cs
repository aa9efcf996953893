/*
 * Stores and loads one CorrectionStatus per channel, using the same scheme as the alert options.
 * Values are written as their integer codes joined by '$' under the "corrStatus" option. The array
 * length must equal the configured channel count. Saving first passes the statuses to
 * AlertDispather and then stores them. Loading returns Disallow for every channel if reading or
 * parsing fails.
 */
using System;
using System.Linq;
using System.Text;
using Alrelin.BL.BD.Requests;

using Mirivio.Extentions.Configuration.Implimentation;
using Mirivio.Extentions.Configuration;
using Alrelin.BL.BD;

namespace Alrelin.BL.BD.Channels
{
    public abstract class ChannelCorrOptions
    {
        public static readonly string OptionEntryName = "corrStatus";
        public static readonly char Delimiter = '$';
        private static IServerConfig _serverConfig = ConfigManager.Instance.Current;
        private static int maxChannelCount = _serverConfig.MaxChannelCount;
        /// <summary>
        /// Value given to every channel when the stored option cannot be read or parsed.
        /// </summary>
        public static readonly CorrectionStatus DefaultStatus = CorrectionStatus.Disallow;

        public static void SaveOptions(CorrectionStatus[] statuses)
        {
            if (statuses.Length != maxChannelCount)
            {
                throw new Exception("Неверное количество каналов");
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < maxChannelCount; i++)
            {
                if (sb.Length != 0)
                {
                    sb.Append(Delimiter);
                }

                // The enum's integer code is written, e.g. three channels with codes 0, 1, 0
                // become "0$1$0".
                sb.Append((int)statuses[i]);
            }

            AlertDispather.Instance.UpdateStatuses(statuses);

            OptionsRequester.AddOption(OptionEntryName, sb);
        }

        public static CorrectionStatus[] GetOptions()
        {
            CorrectionStatus[] statuses = new CorrectionStatus[maxChannelCount];
            try
            {
                var answer = OptionsRequester.GetOption(OptionEntryName);

                var codedStatuses = answer.Split(Delimiter);

                for (int i = 0; i < maxChannelCount; i++)
                {
                    // The cast does not check the range, so any parsed integer becomes a
                    // CorrectionStatus value, even one with no named member.
                    statuses[i] = (CorrectionStatus)Int32.Parse(codedStatuses[i]);
                }
            }
            catch
            {
                for (int i = 0; i < maxChannelCount; i++)
                {
                    statuses[i] = DefaultStatus;
                }
            }

            return statuses;
        }
    }
}
