/*
 * Builds the connected-clients list for an extended client-info type, adding an interface column
 * and, when debug output is requested, a notification-subscription column. For
 * ConnectedClientInfo2 entries, CreateListViewItem appends the adapter label from GetAdapterName
 * and the subscription state. Any other info object is passed to the base dialog unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using packetParser;

namespace ВидеоКлиент.utils.Dialogs
{
    public partial class ConnectedClients2Dialog : ConnectedClientsDialog
    {
        public ConnectedClients2Dialog(bool showDebug): base()
        {
            InitializeComponent();

            if (!showDebug)
            {
                // Only the column is removed. CreateListViewItem still adds the notification
                // subitem, but with no column it is not displayed.
                listView.Columns.Remove(columnHeader_Notifications);
            }
            // The handler is called directly because removing a column does not resize the
            // control, so widths would not be recomputed for the final column set.
            listView_Resize(listView, EventArgs.Empty);
        }

        protected override ListViewItem CreateListViewItem(ConnectedClientInfo clientInfo, Пользователь user)
        {
            ConnectedClientInfo2 info2 = clientInfo as ConnectedClientInfo2;
            if (info2 != null)
            {
                string интерфейс = GetAdapterName(info2.ConnectedInterface);

                // A null user passes a null name to the base overload rather than failing.
                ListViewItem item = CreateListViewItem(clientInfo, user != null ? user.Имя : null, info2.IsPlayer); 
                // These subitems must be added in column order, interface first and notifications
                // second.
                item.SubItems.Add(интерфейс);
                item.SubItems.Add(info2.IsNotificationSubscribed ? "Подписан": "Нет");
                return item;
            }
            else
            {
                return base.CreateListViewItem(clientInfo, user);
            }
        }

        /// <summary>
        /// Indexes 0 to 3 map to fixed labels whose adapter numbers do not follow the index: 1
        /// gives adapter 4 and 3 gives adapter 2. Any other value, such as 5, falls through to
        /// "Сетевой адаптер 5".
        /// </summary>
        public static string GetAdapterName(int index)
        {
            if (index == 0)
                return "Сетевой адаптер 1";
            else if (index == 1)
                return "Сетевой адаптер 4 (Клиенты)";
            else if (index == 2)
                return "Сетевой адаптер 3 (Камеры)";
            else if (index == 3)
                return "Сетевой адаптер 2 (Камеры)";
            return "Сетевой адаптер " + index;
        }
    }
}
