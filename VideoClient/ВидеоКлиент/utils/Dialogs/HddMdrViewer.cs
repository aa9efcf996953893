/*
 * Shows the disks of a server in a list view and lets the user switch the selected disk off and
 * on. The constructor builds the controls, binds to the server's disk-information event and asks
 * for the list. Each reply replaces the rows on the UI thread. The analyzer given to the latest
 * обновитьСписок decides which row comes back selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Clients;
using packetParser;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The disks of a mobile (MDR) server: slot, model, total and free space, temperature and
	/// state of each, asked of the server on "Обновить". With the commands shown, the selected
	/// disk can be switched off for a hot swap and on again.
	/// </summary>
	public class HddMdrViewer : ВинтыViewerBase
	{
		protected SafeListView винты;
		private АнализаторСтарогоЗначенияBase анализатор = new АнализаторСтарогоЗначенияBase();

		public HddMdrViewer(IШтукаСВинтами сервер, ВидеоКлиент.IДиалогManager диалогManager, ISynchronizeInvoke synchronizeInvoke, bool показатьКоманды)
			: base(диалогManager, synchronizeInvoke)
		{
			винты = new SafeListView
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				Location = new System.Drawing.Point(3, 40),
				Size = new System.Drawing.Size(214, показатьКоманды ? 76 : 104),
				View = View.Details,
				FullRowSelect = true,
				GridLines = true,
				HideSelection = false,
				MultiSelect = false,
				HeaderStyle = ColumnHeaderStyle.Nonclickable,
			};
			винты.Columns.Add("Слот", 36);
			винты.Columns.Add("Носитель", 70);
			винты.Columns.Add("Всего/Свободно", 70);
			винты.Columns.Add("t°", 30);
			винты.Columns.Add("Состояние", 60);
			panel_Подложка.Controls.Add(винты);
			var обновить = new Button { Text = "Обновить", Location = new System.Drawing.Point(3, 150), Size = new System.Drawing.Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			обновить.Click += (s, e) => обновитьСписок(анализатор);
			panel_Подложка.Controls.Add(обновить);
			if (показатьКоманды)
			{
				var отключить = new Button { Text = "Отключить", Location = new System.Drawing.Point(3, 120), Size = new System.Drawing.Size(105, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
				var подключить = new Button { Text = "Подключить", Location = new System.Drawing.Point(112, 120), Size = new System.Drawing.Size(105, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
				// 0 and 1 are passed to HddHotExchange as the command for the selected disk: 0
				// from "Отключить", 1 from "Подключить".
				отключить.Click += (s, e) => переключить(0);
				подключить.Click += (s, e) => переключить(1);
				panel_Подложка.Controls.Add(отключить);
				panel_Подложка.Controls.Add(подключить);
			}
			// Binding comes after винты is created because the reply handler fills it.
			Bind(сервер);
			обновитьСписок();
		}

		private void переключить(int cmd)
		{
			if (сервер == null || винты.SelectedItems.Count == 0)
				return;
			var di = (DiskInfo)винты.SelectedItems[0].Tag;
			сервер.HddHotExchange(di.Index, cmd);
			// The list is asked for again right after the command, so the disk's new state shows.
			обновитьСписок(анализатор);
		}

		public override void Bind(IШтукаСВинтами server)
		{
			base.Bind(server);
			if (server != null)
				server.ПолучилиИнформациюОНосителях += сервер_ПолучилиИнформациюОНосителях;
		}

		public override void UnBind()
		{
			if (сервер != null)
				сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
			base.UnBind();
		}

		protected override void обновитьСписок(АнализаторСтарогоЗначенияBase анализатор)
		{
			// The analyzer is kept so that the reply handler, which runs later, uses the one from
			// this request.
			this.анализатор = анализатор;
			if (сервер != null)
				сервер.получитьРасширеннуюИнформацию();
		}

		private void сервер_ПолучилиИнформациюОНосителях(TControlClient sender, List<DiskInfo> info)
		{
			if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
			{
				// The handler posts itself to the synchronizing object's thread with the same
				// arguments and returns. The rest then runs a second time there.
				synchronizeInvoke.BeginInvoke(new RecieveDiskInfoHandler(сервер_ПолучилиИнформациюОНосителях), new object[] { sender, info });
				return;
			}
			if (IsDisposed)
				return;
			винты.Items.Clear();
			foreach (var di in info)
			{
				// Both figures are scaled the same way and truncated by the uint cast. Example: a
				// TotalSpace of 1000000 shows as 1048.
				uint total = (uint)(di.TotalSpace * 1.048576d / 1e3d);
				uint free = (uint)(di.FreeSpace * 1.048576d / 1e3d);
				var item = new ListViewItem((di.SlotIndex + 1).ToString()) { Tag = di };
				// Only the first word of the model is kept. Example: "  WDC WD10EZRX" becomes
				// "WDC", and a null model becomes an empty cell.
				item.SubItems.Add((di.Model ?? string.Empty).TrimStart(' ').Split(' ')[0]);
				item.SubItems.Add(total + " / " + free);
				item.SubItems.Add(di.CurrentTemperature.ToString());
				item.SubItems.Add(ВинтыViewer.Состояние(di));
				// Which rows are selected is left to the analyzer's этоСтароеЗначение for each
				// disk's Index.
				item.Selected = анализатор.этоСтароеЗначение(di.Index);
				винты.Items.Add(item);
			}
		}
	}
}
