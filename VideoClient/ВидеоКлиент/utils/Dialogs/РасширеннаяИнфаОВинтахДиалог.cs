using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using packetParser;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The detailed disk list of a server: each disk's controller and slot, model, total and free
	/// space, state, SMART, temperature and (with the quality-check columns) the write buffer and
	/// dropped frames; below, the RAID controller's state when the server has one (Areca). A disk of a server with
	/// hot-swap bays is changed through the hot-swap wizard (the list's context menu); with the quality-check commands
	/// the menu also opens the check of all the bays (HotSwapVerifyForm).
	/// </summary>
	public class РасширеннаяИнфаОВинтахДиалог : ДиалогBase
	{
		private readonly IШтукаСВинтами сервер;
		private readonly bool showOtk;
		private readonly ListView винты;
		private readonly Label areca;
		private ArecaInfo arecaInfo;

		public РасширеннаяИнфаОВинтахДиалог(IШтукаСВинтами сервер, ArecaInfo arecaInfo, bool showOtk)
		{
			this.сервер = сервер;
			this.showOtk = showOtk;
			Size = new Size(560, 320);
			var заголовок = new Label { Location = new Point(4, 2), Size = new Size(530, 28), Text = "Носители: " + сервер.ToLongNameString(), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var закрыть = new Button { Location = new Point(538, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			закрыть.Click += (s, e) => Закрыть();
			винты = new SafeListView
			{
				Location = new Point(4, 32),
				Size = new Size(552, 220),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				View = View.Details,
				FullRowSelect = true,
				GridLines = true,
				HeaderStyle = ColumnHeaderStyle.Nonclickable,
			};
			foreach (var колонка in new[] { "Контроллер/слот", "Носитель", "Всего/Свободно", "Состояние", "SMART", "t° (макс.)" })
				винты.Columns.Add(колонка, 90);
			if (showOtk)
			{
				винты.Columns.Add("Буфер", 80);
				винты.Columns.Add("Потеряно кадров", 90);
			}
			// a server with hot-swap bays: the selected disk is changed through the wizard
			if (сервер.HotSwappedHddCount > 0)
				винты.ContextMenu = new ContextMenu(new[] { new MenuItem("Заменить диск", (s, e) => заменитьДиск()) });
			// with the QC commands, the factory check of the server's hot-swap bays
			if (showOtk && сервер.HotSwappedHddCount > 0 && сервер is Сервер серверОТК)
				винты.ContextMenu.MenuItems.Add("Проверка HotSwap", (s, e) => new ВидеоКлиент.Логика.ПроверкаHotSwap.HotSwapVerifyForm(серверОТК).Show(this));
			areca = new Label { Location = new Point(4, 258), Size = new Size(552, 56), Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			Controls.AddRange(new Control[] { заголовок, закрыть, винты, areca });
			сервер.ПолучилиИнформациюОНосителях += сервер_ПолучилиИнформациюОНосителях;
			показать(сервер.DiskInfo);
			ArecaInfo = arecaInfo;
		}

		/// <summary>The RAID controller's state (null: none yet).</summary>
		public ArecaInfo ArecaInfo
		{
			get { return arecaInfo; }
			set
			{
				arecaInfo = value;
				if (value == null)
				{
					areca.Text = string.Empty;
					return;
				}
				areca.Text = string.Format("RAID: ошибки массивов 0x{0:X}, томов 0x{1:X}, состояние тома {2}, {3}%; вентилятор {4} об/мин; t° процессора {5}, контроллера {6}{7}",
					value.raidFailMask, value.volFailMask, value.volStatus, value.volProgress, value.fanSpeed, value.cpuTemp, value.controllerTemp,
					value.hddTemp == null ? string.Empty : "; t° дисков " + string.Join(", ", value.hddTemp.Select(t => t.ToString())));
			}
		}

		private void заменитьДиск()
		{
			if (винты.SelectedItems.Count == 1)
				new ВидеоКлиент.Логика.ПодключениеВинта.HDDHotExchangeLogic((DiskInfo)винты.SelectedItems[0].Tag, сервер, this, this).Run();
		}

		private void сервер_ПолучилиИнформациюОНосителях(Clients.TControlClient sender, List<DiskInfo> info)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new Clients.RecieveDiskInfoHandler(сервер_ПолучилиИнформациюОНосителях), sender, info);
				return;
			}
			показать(info);
		}

		private void показать(IEnumerable<DiskInfo> info)
		{
			винты.BeginUpdate();
			винты.Items.Clear();
			if (info != null)
				foreach (var di in info)
				{
					uint total = (uint)(di.TotalSpace * 1.048576d / 1e3d);
					uint free = (uint)(di.FreeSpace * 1.048576d / 1e3d);
					var item = new ListViewItem(di.ControllerIndex + "/" + (di.SlotIndex + 1)) { Tag = di };
					item.SubItems.Add((di.Model ?? string.Empty).Trim());
					item.SubItems.Add(total + " / " + free);
					item.SubItems.Add(ВинтыViewer.Состояние(di));
					item.SubItems.Add(di.SMARTStatus < 0 ? "Внимание" : "Норма");
					item.SubItems.Add(di.CurrentTemperature + " (" + di.MaxTemperature + ")");
					if (showOtk)
					{
						item.SubItems.Add(di.CurBufSize + " / " + di.MaxBufSize);
						item.SubItems.Add(di.DroppedFrames.HasValue ? di.DroppedFrames.Value.ToString() : "-");
					}
					if (di.SMARTStatus < 0)
						item.ForeColor = Color.Red;
					винты.Items.Add(item);
				}
			винты.EndUpdate();
		}

		public override bool Закрыть()
		{
			сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
			return base.Закрыть();
		}
	}
}
