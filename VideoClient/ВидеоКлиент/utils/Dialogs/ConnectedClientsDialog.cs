/*
 * Lists the clients connected to one server in a details list view. Bind takes the server's client
 * collection, subscribes to its Changed event, draws what the collection holds and asks for a
 * fresh list. Every Changed event rebuilds the list from scratch, on the UI thread. Закрыть drops
 * the subscription, so a reply that comes after closing no longer reaches the dialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CommonControls.Dialogs;
using packetParser;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The clients connected to a server: user, address and kind (client or player) of each; the
	/// list is asked of the server when the dialog is bound and on "Обновить".
	/// </summary>
	public class ConnectedClientsDialog : ДиалогBase
	{
		protected Panel panel_Подложка;
		protected Label label_Text;
		protected Button button_OK;
		protected ListView listView;
		protected ColumnHeader columnHeader_UserName;
		protected ColumnHeader columnHeader_Address;
		protected ColumnHeader columnHeader_Kind;
		protected Button button_Refresh;

		private Сервер server;
		private ServerObjectsCollection<ConnectedClientInfo> clients;

		public ConnectedClientsDialog()
		{
			panel_Подложка = new Panel { Dock = DockStyle.Fill, Size = new Size(320, 256) };
			label_Text = new Label { Location = new Point(4, 2), Size = new Size(290, 28), Text = "Подключённые клиенты", Font = new Font(Font, FontStyle.Bold) };
			button_OK = new Button { Location = new Point(298, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			columnHeader_UserName = new ColumnHeader { Text = "Пользователь", Width = 100 };
			columnHeader_Address = new ColumnHeader { Text = "Адрес", Width = 120 };
			columnHeader_Kind = new ColumnHeader { Text = "Тип", Width = 70 };
			listView = new SafeListView
			{
				Location = new Point(4, 32),
				Size = new Size(312, 184),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				View = View.Details,
				FullRowSelect = true,
			};
			listView.Columns.AddRange(new[] { columnHeader_UserName, columnHeader_Address, columnHeader_Kind });
			button_Refresh = new Button { Location = new Point(216, 222), Size = new Size(100, 25), Text = "Обновить", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			button_OK.Click += (s, e) => Закрыть();
			button_Refresh.Click += (s, e) => обновить();
			listView.Resize += listView_Resize;
			panel_Подложка.Controls.AddRange(new Control[] { label_Text, button_OK, listView, button_Refresh });
			Controls.Add(panel_Подложка);
			Size = panel_Подложка.Size;
		}

		/// <summary>Shows the clients of the server and asks it for the list.</summary>
		public void Bind(Сервер server)
		{
			this.server = server;
			label_Text.Text = "Подключённые клиенты: " + server;
			// With no connection, or a connection without a server object, the dialog keeps only
			// its title: clients stays null, so показать and обновить do nothing.
			var tserver = server.соединение != null ? server.соединение.Server : null;
			if (tserver == null)
				return;
			clients = tserver.ClientsInfo;
			// The subscription is made before обновить so the reply to Update is not missed.
			clients.Changed += clients_Changed;
			показать();
			обновить();
		}

		public override bool Закрыть()
		{
			// Unsubscribing here stops later replies from calling показать on a closed dialog.
			if (clients != null)
				clients.Changed -= clients_Changed;
			clients = null;
			return base.Закрыть();
		}

		private void обновить()
		{
			if (clients != null)
				clients.Update();
		}

		private void clients_Changed(ServerObjectsCollection<ConnectedClientInfo> sender)
		{
			// Changed can arrive on a non-UI thread. The dialog may already be disposed then, and
			// BeginInvoke would fail on it.
			if (IsDisposed)
				return;
			if (InvokeRequired)
				BeginInvoke(new Action(показать));
			else
				показать();
		}

		private void показать()
		{
			if (clients == null)
				return;
			// BeginUpdate/EndUpdate keep the list from repainting once per added row while it is
			// rebuilt.
			listView.BeginUpdate();
			listView.Items.Clear();
			foreach (var info in clients)
			{
				// A client is matched to a user by the user's ПорядковыйНомер equal to the
				// client's UserId. No match gives null, which shows as "#" plus the id.
				var user = server.Пользователи.OfType<Пользователь>().FirstOrDefault(u => u.ПорядковыйНомер == info.UserId);
				listView.Items.Add(CreateListViewItem(info, user));
			}
			listView.EndUpdate();
		}

		/// <summary>The row of one client.</summary>
		protected virtual ListViewItem CreateListViewItem(ConnectedClientInfo clientInfo, Пользователь user)
		{
			// The base class never marks a row as a player. A subclass can override this and use
			// the other overload's isPlayer.
			return CreateListViewItem(clientInfo, user != null ? user.Имя : null, false);
		}

		/// <summary>User (its number when the server has no such user), address:port and kind.</summary>
		protected ListViewItem CreateListViewItem(ConnectedClientInfo clientInfo, string userName, bool isPlayer)
		{
			// Going through uint keeps the value in 0..4294967295, the range IPAddress(long)
			// accepts, even when the raw value has its top bit set.
			var address = new IPAddress((long)(uint)clientInfo.HostIP) + ":" + clientInfo.Port;
			return new ListViewItem(new[]
			{
				userName ?? ("#" + clientInfo.UserId),
				address,
				isPlayer ? "Плеер" : "Клиент",
			}) { Tag = clientInfo };
		}

		/// <summary>The last column takes the width the others leave.</summary>
		protected void listView_Resize(object sender, EventArgs e)
		{
			if (listView.Columns.Count == 0)
				return;
			int others = 0;
			for (int i = 0; i < listView.Columns.Count - 1; i++)
				others += listView.Columns[i].Width;
			var last = listView.Columns[listView.Columns.Count - 1];
			// Example: column widths 100 and 120 and a client width of 312 give the last column
			// 92. A client width of 200 would give -20, so 40 is used instead.
			last.Width = Math.Max(40, listView.ClientSize.Width - others);
		}
	}
}
