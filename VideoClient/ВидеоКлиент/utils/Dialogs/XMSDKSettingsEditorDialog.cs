/*
 * Lets the user log in to a recorder on an SDK port and then edit its motion zones, motion
 * detector and alarm server. All recorder work goes through callbacks handed in by the caller.
 * After login, the dialog reads the current settings back from the registrator manager. The three
 * groups stay disabled until a login leaves the manager logged in. Each button's step runs through
 * выполнить, so an exception is logged instead of escaping the click handler. Closing during zone
 * editing first ends the cell's mask edit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp.ZenroRixRegistrator;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Settings of a recorder channel reached through the encoder SDK: login on the SDK port, the
	/// motion mask (edited on the video cell), the motion sensitivity and the alarm server the
	/// recorder reports to. Every change is made by the callbacks the editor hands in.
	/// </summary>
	public class XMSDKSettingsEditorDialog : ДиалогBase
	{
		private readonly Action startMaskEdit;
		private readonly Action saveZones;
		private readonly Action<int, bool> setSensitivity;
		private readonly Action<int> login;
		private readonly Action exitFromCellMaskEdit;
		private readonly XMSDKRegistratorManager registrator;
		private readonly ILogSystem logSystem;
		private readonly Action fillMotionConfig;
		private readonly Action fillAlarmServerConfig;
		private readonly Action<bool, string, bool> setAlarmServerConfig;
		private readonly Func<bool> isCameraBoundToCell;

		private readonly NumericUpDown порт;
		private readonly Button войти;
		private readonly GroupBox группаМаски;
		private readonly GroupBox группаДетектора;
		private readonly GroupBox группаСервера;
		private readonly Button редактироватьЗоны;
		private readonly Button сохранитьЗоны;
		private readonly Button отменитьЗоны;
		private readonly CheckBox детекторВключён;
		private readonly TrackBar чувствительность;
		private readonly CheckBox серверВключён;
		private readonly TextBox имяСервера;
		private readonly CheckBox тревогиНаСервер;

		public XMSDKSettingsEditorDialog(Action startMaskEdit, Action saveZones, Action<int, bool> setSensitivity, Action<int> login,
			Action exitFromCellMaskEdit, XMSDKRegistratorManager registrator, ILogSystem logSystem, Action fillMotionConfig,
			Action fillAlarmServerConfig, Action<bool, string, bool> setAlarmServerConfig, Func<bool> isCameraBoundToCell)
		{
			this.startMaskEdit = startMaskEdit;
			this.saveZones = saveZones;
			this.setSensitivity = setSensitivity;
			this.login = login;
			this.exitFromCellMaskEdit = exitFromCellMaskEdit;
			this.registrator = registrator;
			this.logSystem = logSystem;
			this.fillMotionConfig = fillMotionConfig;
			this.fillAlarmServerConfig = fillAlarmServerConfig;
			this.setAlarmServerConfig = setAlarmServerConfig;
			this.isCameraBoundToCell = isCameraBoundToCell;

			Size = new Size(240, 400);
			var заголовок = new Label { Location = new Point(4, 2), Size = new Size(210, 28), Text = "Настройки регистратора" };
			var закрыть = new Button { Location = new Point(218, 1), Size = new Size(18, 18), Text = "X" };
			закрыть.Click += (s, e) => Закрыть();
			Controls.Add(new Label { Text = "Порт SDK", Location = new Point(4, 38), Size = new Size(70, 20) });
			// The default port is taken from the manager. The box allows 1..65535.
			порт = new NumericUpDown { Location = new Point(76, 36), Size = new Size(70, 20), Minimum = 1, Maximum = 65535, Value = XMSDKRegistratorManager.ПортSDKПоУмолчанию };
			войти = new Button { Text = "Войти", Location = new Point(152, 34), Size = new Size(84, 23) };
			войти.Click += (s, e) => войтиНаРегистратор();

			группаМаски = new GroupBox { Text = "Зоны детектора", Location = new Point(4, 64), Size = new Size(232, 80), Enabled = false };
			редактироватьЗоны = new Button { Text = "Редактировать", Location = new Point(6, 18), Size = new Size(106, 23) };
			сохранитьЗоны = new Button { Text = "Сохранить", Location = new Point(118, 18), Size = new Size(106, 23), Enabled = false };
			отменитьЗоны = new Button { Text = "Отмена", Location = new Point(118, 46), Size = new Size(106, 23), Enabled = false };
			// Zone editing is drawn on a video cell, so nothing starts unless the caller reports
			// the camera is shown in one. Otherwise a user error is logged and the buttons stay
			// unchanged.
			редактироватьЗоны.Click += (s, e) => выполнить(() =>
			{
				if (!isCameraBoundToCell())
				{
					logSystem.log_добавитьСобытие(new Событие("Для редактирования зон камеру нужно вывести в ячейку.", ТипСобытияEnum.ОшибкаПользователя));
					return;
				}
				startMaskEdit();
				редактированиеЗон(true);
			});
			// The order matters: the zones are saved before the cell leaves mask edit. If
			// saveZones throws, the later steps are skipped and the buttons stay in editing mode.
			сохранитьЗоны.Click += (s, e) => выполнить(() =>
			{
				saveZones();
				exitFromCellMaskEdit();
				редактированиеЗон(false);
			});
			// Cancel leaves mask edit without saving the zones.
			отменитьЗоны.Click += (s, e) => выполнить(() =>
			{
				exitFromCellMaskEdit();
				редактированиеЗон(false);
			});
			группаМаски.Controls.AddRange(new Control[] { редактироватьЗоны, сохранитьЗоны, отменитьЗоны });

			группаДетектора = new GroupBox { Text = "Детектор движения", Location = new Point(4, 150), Size = new Size(232, 100), Enabled = false };
			детекторВключён = new CheckBox { Text = "Включён", Location = new Point(6, 18), Size = new Size(100, 20) };
			группаДетектора.Controls.Add(new Label { Text = "Чувствительность", Location = new Point(6, 44), Size = new Size(100, 20) });
			// The range 0..5 bounds the level read back from the recorder, which
			// войтиНаРегистратор clamps into it.
			чувствительность = new TrackBar { Location = new Point(106, 40), Size = new Size(120, 30), Minimum = 0, Maximum = 5, TickStyle = TickStyle.BottomRight };
			var применитьДетектор = new Button { Text = "Применить", Location = new Point(140, 72), Size = new Size(84, 23) };
			// The detector's on/off state and level are sent together in one call.
			применитьДетектор.Click += (s, e) => выполнить(() => setSensitivity(чувствительность.Value, детекторВключён.Checked));
			группаДетектора.Controls.AddRange(new Control[] { детекторВключён, чувствительность, применитьДетектор });

			группаСервера = new GroupBox { Text = "Сервер тревог", Location = new Point(4, 256), Size = new Size(232, 124), Enabled = false };
			серверВключён = new CheckBox { Text = "Включён", Location = new Point(6, 18), Size = new Size(100, 20) };
			группаСервера.Controls.Add(new Label { Text = "Имя", Location = new Point(6, 44), Size = new Size(40, 20) });
			имяСервера = new TextBox { Location = new Point(50, 42), Size = new Size(174, 20) };
			тревогиНаСервер = new CheckBox { Text = "Передавать тревоги", Location = new Point(6, 68), Size = new Size(160, 20) };
			var применитьСервер = new Button { Text = "Применить", Location = new Point(140, 94), Size = new Size(84, 23) };
			// The state, name and alarm flag are sent together, as shown in the group.
			применитьСервер.Click += (s, e) => выполнить(() => setAlarmServerConfig(серверВключён.Checked, имяСервера.Text, тревогиНаСервер.Checked));
			группаСервера.Controls.AddRange(new Control[] { серверВключён, имяСервера, тревогиНаСервер, применитьСервер });

			Controls.AddRange(new Control[] { заголовок, закрыть, порт, войти, группаМаски, группаДетектора, группаСервера });
		}

		/// <summary>Runs a step of the recorder's SDK; a failure is logged and the dialog stays.</summary>
		private void выполнить(Action шаг)
		{
			try
			{
				шаг();
			}
			catch (Exception ex)
			{
				logSystem.log_добавитьСобытие(new Событие("Ошибка регистратора: " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
			}
		}

		private void редактированиеЗон(bool идёт)
		{
			// Edit is available only while no edit is running, and Save/Cancel only while one is.
			// Закрыть relies on сохранитьЗоны.Enabled to tell that an edit is running.
			редактироватьЗоны.Enabled = !идёт;
			сохранитьЗоны.Enabled = отменитьЗоны.Enabled = идёт;
		}

		private void войтиНаРегистратор()
		{
			выполнить(() =>
			{
				// Login comes first, then both configs are fetched, and only then are the
				// manager's MotionMask and AlarmServerConfig read. An exception at any step leaves
				// the controls and groups as they were.
				login((int)порт.Value);
				fillMotionConfig();
				fillAlarmServerConfig();
				var motion = registrator.MotionMask;
				детекторВключён.Checked = motion.bEnable;
				// The recorder's level is clamped into the track bar's range: 7 shows as 5, -1 as
				// 0.
				чувствительность.Value = Math.Max(чувствительность.Minimum, Math.Min(чувствительность.Maximum, motion.iLevel));
				var servers = registrator.AlarmServerConfig.vAlarmServerConfigAll;
				// Only the first alarm server entry is shown. With no entries, the server controls
				// keep their current values.
				if (servers != null && servers.Length > 0)
				{
					серверВключён.Checked = servers[0].bEnable;
					тревогиНаСервер.Checked = servers[0].bAlarm;
					var name = servers[0].Server.ServerName;
					// The name comes as a char array padded with '\0', and the trailing padding is
					// cut off.
					имяСервера.Text = name == null ? string.Empty : new string(name).TrimEnd('\0');
				}
				// Group access follows the manager's LoggedIn, so a login that does not throw but
				// fails to log in still keeps the groups disabled.
				группаМаски.Enabled = группаДетектора.Enabled = группаСервера.Enabled = registrator.LoggedIn;
			});
		}

		public override bool Закрыть()
		{
			// An unfinished zone edit is ended before the dialog closes. A failure there is
			// logged, and closing goes on.
			if (сохранитьЗоны.Enabled)
				выполнить(exitFromCellMaskEdit);
			return base.Закрыть();
		}
	}
}
