/*
 * A Windows Forms window that steps through hot-swap checks by switching hot-swapped disks off and
 * on, one diagonal group at a time. The constructor splits disk numbers 1..HotSwappedHddCount into
 * four groups with CalcColumnFor, labels the buttons from them, and loads the current disk list
 * into _disks. Each button handler schedules staggered HddHotExchange calls, then a one-shot
 * refresh of the disk list, and locks all buttons until that refresh is due. The picture box shows
 * the image for the current step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ВидеоКлиент.Логика.ПодключениеВинта;
using packetParser;

namespace ВидеоКлиент.Логика.ПроверкаHotSwap
{
	public partial class HotSwapVerifyForm : Form
	{
		private readonly ВидеоКлиент.Imp.Сервер _сервер;
		/// <summary>
		/// Disk info keyed by its image index, which is compared against the disk numbers in steps;
		/// rebuilt on every refresh.
		/// </summary>
		private readonly Dictionary<int, DiskInfo> _disks = new Dictionary<int, DiskInfo>();

		/// <summary>
		/// Four groups of disk numbers: index 0 holds the disks left on, indices 1..3 match the Tag
		/// values of Step2..Step4.
		/// </summary>
		private readonly int[][] steps;
		private readonly List<Button> _disksManagementButton;
		private const int Columns = 4;
		
		/// <summary>
		/// Gaps between successive switch commands, and the delays before the refresh and before
		/// the buttons unlock, all added to the end of the command schedule.
		/// </summary>
		private readonly TimeSpan _timeToDisableHDD = TimeSpan.FromSeconds(2);
		private readonly TimeSpan _timeToEnableHDD = TimeSpan.FromSeconds(6);
		private readonly TimeSpan _timeToUpdateDiskInfo = TimeSpan.FromSeconds(2);
		private readonly TimeSpan _timeBeforeUpdateDiskInfo = TimeSpan.FromSeconds(2);

		public HotSwapVerifyForm(ВидеоКлиент.Imp.Сервер сервер)
		{
			_сервер = сервер;

			int hddsCount = _сервер.HotSwappedHddCount;
			int caseId = _сервер.CaseId;
			// Group k holds the disks whose CalcColumnFor result is k+1, with the last group
			// taking result 0; for 12 disks that gives 1,6,11 / 2,7,12 / 3,8,9 / 4,5,10.
			steps = new[]
			                    {
			                    	Enumerable.Range(1, hddsCount).Where(item => CalcColumnFor(item) == 1).ToArray(),
			                    	Enumerable.Range(1, hddsCount).Where(item => CalcColumnFor(item) == 2).ToArray(),
			                    	Enumerable.Range(1, hddsCount).Where(item => CalcColumnFor(item) == 3).ToArray(),
			                    	Enumerable.Range(1, hddsCount).Where(item => CalcColumnFor(item) == 0).ToArray(),
			                    };


			InitializeComponent();
			// With an unknown case the only control left is the warning label, so no handler can
			// run with the button list unset.
			if (caseId < 0)
			{
				var label = new Label {Text = "Неизвестный корпус", Dock = DockStyle.Fill, TextAlign = ContentAlignment.TopCenter, ForeColor = Color.Red};
				Controls.Clear();
				Controls.Add(label);
				return;
			}

			_disksManagementButton = new List<Button>{DisableAllWithout1611, Step2, Step3, Step4, EnableAllDisks, DisableAllWithout1611};
			// Appends "n, " per disk and trims the trailing separator, e.g. {1,6,11} gives
			// "Отключить все кроме 1, 6, 11".
			DisableAllWithout1611.Text =
				steps[0].Aggregate(new StringBuilder("Отключить все кроме "), (b, i) => b.Append(i).Append(", ")).ToString().TrimEnd(new[] {',', ' '});
			for (int item = 1; item < 4; item++)
			{
				_disksManagementButton[item].Text =
					steps[item].Aggregate(new StringBuilder("Включить "), (b, i) => b.Append(i).Append(", ")).ToString().TrimEnd(new[] {',', ' '});
			}

			CreateDiskInfosList(сервер.DiskInfo);
		}

		/// <summary>
		/// Shifts each row of four back by its row number, wrapping into 0..3. Example: 12 has mod
		/// 0, row 2, so 0-2 = -2, wrapped to 2.
		/// </summary>
		private int CalcColumnFor(int value)
		{
			int mod = value % Columns;
			int row = (value - 1) / Columns;

			mod = mod - row;
			while (mod < 0)
				mod += Columns;

			return mod;
		}

		private void UpdateDiskInfo()
		{
			// The handler unsubscribes itself on the first reply, so each call rebuilds the list
			// exactly once.
			_сервер.ПолучилиИнформациюОНосителях += СерверOnПолучилиИнформациюОНосителях;
			_сервер.получитьРасширеннуюИнформацию();
		}

		private void СерверOnПолучилиИнформациюОНосителях(Clients.TControlClient sender, List<DiskInfo> info)
		{
			_сервер.ПолучилиИнформациюОНосителях -= СерверOnПолучилиИнформациюОНосителях;
			CreateDiskInfosList(info);
		}

		private void CreateDiskInfosList(IEnumerable<DiskInfo> diskInfos)
		{
			_disks.Clear();
			// Entries with HostNo 0 are skipped; Dictionary.Add throws if two disks map to the
			// same image index.
			foreach (var diskInfo in diskInfos.Where(diskInfo => diskInfo.HostNo != 0))
			{
				_disks.Add(diskInfo.GetDiskImageIndex(_сервер.CaseId, _сервер.HotSwappedHddCount, _сервер.Storage_mptnum), diskInfo);
			}
		}

		private void DisableAllButtonsForTime(TimeSpan timeToDelay)
		{
			_disksManagementButton.ForEach(b => b.Enabled = false);
			ActionExtensions.Run(() => _disksManagementButton.ForEach(b => b.Enabled = true), timeToDelay);
		}

		private void Step_Click(object sender, EventArgs e)
		{
			int step = int.Parse((string) ((Button) sender).Tag);
			var timeToEnable = TimeSpan.Zero;
			foreach (var disk in _disks)
			{
				// Only disks of this group that are currently off get switched on. Three such
				// disks are sent at 0, 6 and 12 s, so the refresh runs at 20 s.
				if (steps[step].Contains(disk.Key) && disk.Value.Enabled == 0)
				{
					ActionExtensions.Run(() => _сервер.HddHotExchange(disk.Value.Index, 1), timeToEnable);
					timeToEnable += _timeToEnableHDD;
				}
			}
			ActionExtensions.Run(UpdateDiskInfo, timeToEnable.Add(_timeBeforeUpdateDiskInfo));
			DisableAllButtonsForTime(timeToEnable.Add(_timeToUpdateDiskInfo));

			HDDsPictureBox.Image = HDDHotExchangeLogic.ChoiseImage(step + 1, _сервер.HotSwappedHddCount).Item1;
		}

		private void EnableAllHDDs_Click(object sender, EventArgs e)
		{
			TimeSpan timeToEnable = TimeSpan.Zero;

			HDDsPictureBox.Image = HDDHotExchangeLogic.ChoiseImage(1, _сервер.HotSwappedHddCount).Item2;

			_disks.Values.ToList().ForEach(disk =>
			                               {
			                               	if (disk.Enabled == 0)
			                               	{
			                               		ActionExtensions.Run(() => _сервер.HddHotExchange(disk.Index, 1), timeToEnable);
			                               		timeToEnable += _timeToEnableHDD;
			                               	}
			                               });

			ActionExtensions.Run(UpdateDiskInfo, timeToEnable.Add(_timeBeforeUpdateDiskInfo));
			DisableAllButtonsForTime(timeToEnable.Add(_timeToUpdateDiskInfo));
		}

		private void DisableAllHDDExcept_Click(object sender, EventArgs e)
		{
			var timeToDisable = TimeSpan.Zero;
			foreach (var di in _disks)
			{
				// Every disk outside group 0 is switched off whatever its current state, 2 s
				// apart.
				if (!steps[0].Contains(di.Key))
				{
					ActionExtensions.Run(() => _сервер.HddHotExchange(di.Value.Index, 0), timeToDisable);
					timeToDisable += _timeToDisableHDD;
				}
			}

			ActionExtensions.Run(UpdateDiskInfo, timeToDisable.Add(_timeBeforeUpdateDiskInfo));
			DisableAllButtonsForTime(timeToDisable.Add(_timeToUpdateDiskInfo));

			HDDsPictureBox.Image = HDDHotExchangeLogic.ChoiseImage(1, _сервер.HotSwappedHddCount).Item1;
		}
	}
}
