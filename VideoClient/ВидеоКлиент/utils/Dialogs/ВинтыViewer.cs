using System.ComponentModel;
using System.Windows.Forms;
using packetParser;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The disks of a server that reports no extended disk information: the disks the server
	/// described last (model, total and free space, state); the disk of the old value is selected.
	/// </summary>
	public class ВинтыViewer : ВинтыViewerBase
	{
		protected SafeListView винты;

		public ВинтыViewer(IШтукаСВинтами сервер, ВидеоКлиент.IДиалогManager диалогManager, ISynchronizeInvoke synchronizeInvoke)
			: base(диалогManager, synchronizeInvoke)
		{
			винты = new SafeListView
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				Location = new System.Drawing.Point(3, 40),
				Size = new System.Drawing.Size(214, 104),
				View = View.Details,
				FullRowSelect = true,
				GridLines = true,
				HideSelection = false,
				HeaderStyle = ColumnHeaderStyle.Nonclickable,
			};
			винты.Columns.Add("Носитель", 90);
			винты.Columns.Add("Всего/Свободно", 80);
			винты.Columns.Add("Состояние", 60);
			panel_Подложка.Controls.Add(винты);
			Bind(сервер);
			обновитьСписок();
		}

		/// <summary>State of a disk as the lists show it.</summary>
		public static string Состояние(DiskInfo di)
		{
			if (di.IsRemovable != 0) return "Съёмный";
			if (di.Stopped != 0) return "Остановлен";
			if (di.WasChecked < 0 || di.WasFormatted < 0) return "Проверяется";
			if (di.Enabled != 0) return "Работает";
			return "Неизвестно";
		}

		protected override void обновитьСписок(АнализаторСтарогоЗначенияBase анализатор)
		{
			винты.Items.Clear();
			if (сервер == null || сервер.DiskInfo == null)
				return;
			foreach (var di in сервер.DiskInfo)
			{
				// Sizes as the extended viewer shows them (the server counts in 1000*1024 bytes).
				uint total = (uint)(di.TotalSpace * 1.048576d / 1e3d);
				uint free = (uint)(di.FreeSpace * 1.048576d / 1e3d);
				var item = new ListViewItem((di.Model ?? string.Empty).TrimStart(' ').Split(' ')[0]) { Tag = di };
				item.SubItems.Add(total + " / " + free);
				item.SubItems.Add(Состояние(di));
				item.Selected = анализатор.этоСтароеЗначение(di.Index);
				винты.Items.Add(item);
			}
		}
	}
}
