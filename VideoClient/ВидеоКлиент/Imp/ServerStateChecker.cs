/*
 * Watches the link speed of the server's up to four network adapters and shows a dialog when an
 * adapter is disconnected or slower than 1 Gbit/s. During the first minute after the server
 * starts, the check reschedules itself through a 10-second delayed action. Adapter 0 is always
 * checked; adapters 1–3 are checked only when switched on and given an address other than Any. Bit
 * masks of the sets already reported keep the same dialog from repeating until the set changes.
 * Reset clears the masks and both delayed actions.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Text;
using CommonControls.Dialogs;
using commonUtils;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs;
using vi;

namespace ВидеоКлиент.Imp
{
    public class ServerStateChecker
    {
        private readonly Сервер server;
        private readonly ILogSystem logSystem;
        private readonly CommonControls.Dialogs.IДиалогManager диалогManager;
        private readonly DelayedAction checkAction;
        private readonly DelayedAction<BitArray> reportDisconnect;
        /// <summary>
        /// Bit i stands for adapter i. The field holds the last low-speed set shown, and Xor
        /// compares it against each new result.
        /// </summary>
        private BitArray reportedLowSpeedMask = new BitArray(4);
        private BitArray reportedDisconnectedMask = new BitArray(4);

        public ServerStateChecker(Сервер server, ILogSystem logSystem, CommonControls.Dialogs.IДиалогManager диалогManager)
        {
            this.server = server;
            this.logSystem = logSystem;
            this.диалогManager = диалогManager;
            checkAction = new DelayedAction(TimeSpan.FromSeconds(10), CheckEthernetInternal);
            reportDisconnect = new DelayedAction<BitArray>(TimeSpan.FromSeconds(10), ReportDisconnect);
        }

        public void DelayedCheckEthernet()
        {
            checkAction.DoAction();
        }

        public void Reset()
        {
            reportedLowSpeedMask = new BitArray(4);
            reportedDisconnectedMask = new BitArray(4);
            checkAction.Reset();
            reportDisconnect.Reset();
        }

        public void CheckEthernet(string настройка, string value)
        {
            // If the delayed check has already been invoked, the immediate check is skipped; the
            // настройка and value arguments are never read.
            if (checkAction.IsActionInvoked)
                return;
            CheckEthernetInternal();
        }

        private void CheckEthernetInternal()
        {

            // Less than a minute after Запущен, the check reschedules itself through checkAction
            // instead of evaluating speeds.
            if (server.Now.Subtract(server.Статистика.Запущен) < TimeSpan.FromMinutes(1))
            {
                checkAction.DoAction();
                return;
            }
            // The whole check runs only when the server version reports Ethernet speed statistics
            // and at least one IP camera is configured.
            if (server.Версия.SupportEthernetSpeedStatistic && server.ЧислоIPКамер > 0)
            {
                BitArray lowSpeed = new BitArray(4);
                BitArray disconnect = new BitArray(4);

                bool e2 = server.Сетевуха2 == ВклВыклType.Вкл && !server.IP_reg2.Equals(IPAddress.Any);
                bool e3 = server.Сетевуха3 == ВклВыклType.Вкл && !server.IP_reg3.Equals(IPAddress.Any);
                bool e4 = server.Сетевуха4 == ВклВыклType.Вкл && !server.IP_reg4.Equals(IPAddress.Any);

                // The disconnect test runs first, so a value below 100 counts as disconnected and
                // never as low speed. For example, spid 50 means disconnected, 100 or 999 means
                // low speed, and 1000 means neither.
                if (IsDisconnected(server.Статистика.Ethernet0.Spid))
                    disconnect[0] = true;
                else if (IsLowSpeed(server.Статистика.Ethernet0.Spid))
                    lowSpeed[0] = true;

                if (e2)
                {
                    if (IsDisconnected(server.Статистика.Ethernet1.Spid))
                        disconnect[1] = true;
                    else if (IsLowSpeed(server.Статистика.Ethernet1.Spid))
                        lowSpeed[1] = true;
                }
                if (e3)
                {
                    if (IsDisconnected(server.Статистика.Ethernet2.Spid))
                        disconnect[2] = true;
                    else if (IsLowSpeed(server.Статистика.Ethernet2.Spid))
                        lowSpeed[2] = true;
                }
                if (e4)
                {
                    if (IsDisconnected(server.Статистика.Ethernet3.Spid))
                        disconnect[3] = true;
                    else if (IsLowSpeed(server.Статистика.Ethernet3.Spid))
                        lowSpeed[3] = true;
                }

                // If any adapter is disconnected, the mask goes to the delayed report; if none is,
                // the pending report is reset.
                if (!IsEmpty(disconnect))
                    reportDisconnect.DoAction(disconnect);
                else
                    reportDisconnect.Reset();

                // The dialog appears only for a non-empty set that differs from the last one
                // shown. With {0} already reported, {0} again shows nothing, while {0,1} shows
                // both. An empty result leaves the stored mask unchanged, so the same set
                // returning later is not shown again.
                if (!IsEmpty(lowSpeed) && !IsEmpty(Xor(lowSpeed, reportedLowSpeedMask)))
                {
                    reportedLowSpeedMask = lowSpeed;

                    string message = GetNames(lowSpeed) + " подключен к оборудованию, скорость работы которого менее 1 Гбит/сек. Это может привести к нестабильному получению данных с камер.";
                    // The dialog has only an OK button, and its result is ignored.
                    диалогManager.QuestionAsync(message, server.ToLongNameString(), System.Windows.Forms.MessageBoxButtons.OK, result => { });
                }
            }
        }

        private void ReportDisconnect(BitArray disconnectMask)
        {
            // Same rule as for low speed: an empty mask, or one equal to the last reported mask,
            // produces no dialog.
            if (IsEmpty(disconnectMask) || IsEmpty(Xor(disconnectMask, reportedDisconnectedMask)))
                return;
            reportedDisconnectedMask = disconnectMask;
            string message = GetNames(disconnectMask) + " не подключен.";
            диалогManager.QuestionAsync(message, server.ToLongNameString(), System.Windows.Forms.MessageBoxButtons.OK, result => { });
        }


        /// <summary>
        /// Joins the adapter names for the set bits in index order, separated by ", ". Bits 0 and 2
        /// give "name0, name2". Only the first four bits are read.
        /// </summary>
        private static string GetNames(BitArray ethernetMask)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                if (ethernetMask[i])
                {
                    if (builder.Length > 0)
                        builder.Append(", ");
                    builder.Append(ConnectedClients2Dialog.GetAdapterName(i));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// True when no bit is set; a zero-length array also counts as empty.
        /// </summary>
        private bool IsEmpty(BitArray mask)
        {
            return mask.Cast<bool>().All(i => !i);
        }
        private BitArray Xor(BitArray x, BitArray y)
        {
            // x is copied first because BitArray.Xor changes the instance it is called on. Both
            // arrays must have the same length, otherwise ArgumentException is thrown.
            return new BitArray(x).Xor(y);
        }

        private static bool IsLowSpeed(int spid)
        {
            return spid < 1000 && spid > 10;
        }

        private static bool IsDisconnected(int spid)
        {
            return spid < 100;
        }

    }
}
