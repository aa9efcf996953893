/*
 * AlertStatus packs three alert switches into the bits of one integer. ChannelAlertOptions stores
 * one such status per channel as a '$'-separated list of those integers under the "alertStatus"
 * option. The channel count comes from the server config when the type initializes, and both
 * directions require exactly that many entries. Saving first hands the array to AlertDispather and
 * then writes the option. Loading falls back to defaults for every channel if anything fails.
 */
using System;
using System.Linq;
using System.Text;
using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration.Implimentation;
using Mirivio.Extentions.Configuration;

namespace Alrelin.BL.BD.Channels
{
    public class AlertStatus
    {
        /// <summary>
        /// Bit 1 is allow, bit 2 is disallow and bit 4 is ignore; other bits are kept but not
        /// exposed.
        /// </summary>
        int _storage;

        public AlertStatus(bool alertWhenAllow, bool alertWhenDisallow, bool alertWhenIgnore)
        {
            this._storage = 0;
            this.AlertWhenAllow = alertWhenAllow;
            this.AlertWhenDisallow = alertWhenDisallow;
            this.AlertWhenIgnore = alertWhenIgnore;
        }

        /// <summary>
        /// Restores a status from a stored integer without checking its bits.
        /// </summary>
        internal AlertStatus(int storage)
        {
            this._storage = storage;
        }

        internal int Storage { get { return _storage; } }
        /// <summary>
        /// Each flag is read or set by masking its bit. For example, storage 5 reads allow=true,
        /// disallow=false, ignore=true, and setting AlertWhenDisallow then gives 7.
        /// </summary>
        public bool AlertWhenAllow { get { return (_storage & 1) == 1; } set { _storage = value ? (_storage | 1) : (_storage & ~1); } }
        public bool AlertWhenDisallow { get { return (_storage & 2) == 2; } set { _storage = value ? (_storage | 2) : (_storage & ~2); } }
        public bool AlertWhenIgnore { get { return (_storage & 4) == 4; } set { _storage = value ? (_storage | 4) : (_storage & ~4); } }
    }

    public abstract class ChannelAlertOptions
    {
        public static readonly string OptionEntryName = "alertStatus";
        public static readonly char Delimiter = '$';
        private static IServerConfig _config = ConfigManager.Instance.Current;
        /// <summary>
        /// Read once, when the type first initializes; later config changes do not alter the
        /// expected channel count.
        /// </summary>
        private static int maxChannelCount = _config.MaxChannelCount;
        /// <summary>
        /// On load failure every channel gets its own copy of this status.
        /// </summary>
        public static readonly AlertStatus DefaultStatus = new AlertStatus(false, false, false);

        public static void SaveOptions(AlertStatus[] statuses)
        {
            // A wrong-length array is rejected before anything is written or dispatched.
            if (statuses.Length != maxChannelCount)
            {
                throw new Exception("Неверное количество каналов");
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < maxChannelCount; i++)
            {
                // The delimiter goes only between entries, so storages 1, 0 and 5 become "1$0$5".
                if (sb.Length != 0)
                {
                    sb.Append(Delimiter);
                }

                sb.Append(statuses[i].Storage);
            }

            // The dispatcher is updated before the option is stored, so it holds the new statuses
            // even if storing fails.
            AlertDispather.Instance.UpdateStatuses(statuses);

            OptionsRequester.AddOption(OptionEntryName, sb);
        }

        public static AlertStatus[] GetOptions()
        {
            AlertStatus[] statuses = new AlertStatus[maxChannelCount];
            try
            {
                var answer = OptionsRequester.GetOption(OptionEntryName);

                var codedStatuses = answer.Split(Delimiter);

                // Entries beyond the channel count are ignored. Too few entries, a non-number or a
                // null answer throw into the catch.
                for (int i = 0; i < maxChannelCount; i++)
                {
                    statuses[i] = new AlertStatus(Int32.Parse(codedStatuses[i]));
                }
            }
            catch
            {
                for (int i = 0; i < maxChannelCount; i++)
                {
                    // Entries already parsed are overwritten as well, so a partly valid string
                    // still yields all defaults.
                    statuses[i] = new AlertStatus(DefaultStatus.Storage);
                }
            }

            return statuses;
        }
    }
}
