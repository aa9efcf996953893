/*
 * Builds the presets dialog in code and ties it to one user settings object. The constructor
 * copies each setting into a control, wires the colour and sound-file pickers, and fills the
 * monitor list from the connected screens and the acceleration list from the enum. OK first offers
 * to create any missing snapshot or record folder, then writes every control back into the same
 * object and closes with DialogResult.OK. Cancel only closes, so the settings stay as they were. A
 * static helper runs the same folder check for other callers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The project's presets (Проект / Предустановки): searching for servers, titles (time, date,
	/// colour, background), the alarm sound, the monitor and graphics acceleration of the video
	/// panel; on the second page the folders for snapshots and records. OK writes the values into
	/// the user settings it was given.
	/// </summary>
	public class СвойстваПроекта : Form
	{
		/// <summary>The aspect ratios the video panel may keep (offered by the keep-ratio buttons).</summary>
		public static readonly Size[] VideoPanelRatios = { new Size(4, 3), new Size(5, 4), new Size(16, 9), new Size(16, 10) };

		protected System.ComponentModel.IContainer components;
		protected TabControl tabControl;
		protected TabPage tabPage_Общие;
		protected TabPage tabPage_СнимкиЗаписи;
		protected Panel подложка;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected CheckBox checkBox_АвтопоискСерверов;
		protected GroupBox groupBox3;
		protected CheckBox checkBox_ВремяВтитрах;
		protected CheckBox checkBox_ДатаВтитрах;
		protected GroupBox groupBox_ЦветТитров;
		protected GroupBox groupBox_ФонТитров;
		protected GroupBox groupBox_СигналТревоги;
		protected GroupBox groupBoxMonitors;
		protected GroupBox groupBox_ГрафУскорение;
		protected ComboBox сomboBox_Ускорение;
		protected GroupBox groupBox1;
		protected GroupBox groupBox2;

		/// <summary>
		/// These controls are kept in fields because построитьУстановки reads them again after the
		/// constructor has finished.
		/// </summary>
		private readonly Button цветТитров;
		private readonly CheckBox фонСтандартный;
		private readonly Button цветФона;
		private readonly TextBox звукТревоги;
		private readonly ComboBox монитор;
		private readonly TextBox путьДляСнимков;
		private readonly TextBox путьДляЗаписей;

		/// <summary>
		/// This object is both the source of the initial values and the target written on OK. It is
		/// changed in place, so the caller sees the new values through its own reference.
		/// </summary>
		private readonly ПользовательскиеУстановкиType установки;
		private readonly IMessageBoxManager messageBoxManager;

		/// <param name="толькоЧтение">the values are shown but cannot be applied (anonymous login)</param>
		public СвойстваПроекта(ПользовательскиеУстановкиType установки, bool толькоЧтение, IMessageBoxManager messageBoxManager)
		{
			this.установки = установки;
			this.messageBoxManager = messageBoxManager;
			components = new System.ComponentModel.Container();
			Text = "Предустановки";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(440, 380);

			tabControl = new TabControl { Location = new Point(8, 8), Size = new Size(424, 328) };
			tabPage_Общие = new TabPage("Общие");
			tabPage_СнимкиЗаписи = new TabPage("Снимки и запись");
			tabControl.TabPages.Add(tabPage_Общие);
			tabControl.TabPages.Add(tabPage_СнимкиЗаписи);

			checkBox_АвтопоискСерверов = new CheckBox { Text = "Автопоиск серверов", Location = new Point(16, 16), Size = new Size(184, 24), Checked = установки.АвтопоискСерверов };

			groupBox3 = new GroupBox { Text = "Титры", Location = new Point(208, 8), Size = new Size(200, 72) };
			checkBox_ВремяВтитрах = new CheckBox { Text = "Время", Location = new Point(8, 18), Size = new Size(180, 22), Checked = установки.ВремяВТитрах };
			checkBox_ДатаВтитрах = new CheckBox { Text = "Дата", Location = new Point(8, 42), Size = new Size(180, 22), Checked = установки.ДатаВТитрах };
			groupBox3.Controls.AddRange(new Control[] { checkBox_ВремяВтитрах, checkBox_ДатаВтитрах });

			groupBox_ЦветТитров = new GroupBox { Text = "Цвет титров", Location = new Point(8, 88), Size = new Size(196, 56) };
			цветТитров = new Button { Location = new Point(8, 20), Size = new Size(180, 26), BackColor = установки.ЦветТитров };
			// The colour dialog opens with the button's current colour, and the chosen colour is
			// stored only as the button's BackColor until OK.
			цветТитров.Click += (s, e) => выбратьЦвет(цветТитров);
			groupBox_ЦветТитров.Controls.Add(цветТитров);

			groupBox_ФонТитров = new GroupBox { Text = "Фон титров", Location = new Point(208, 88), Size = new Size(200, 56) };
			фонСтандартный = new CheckBox { Text = "Стандартный", Location = new Point(8, 20), Size = new Size(100, 26), Checked = установки.ЦветФонаТитровСтандартный };
			// The background colour button is enabled only when the standard background is off.
			// Its colour is still saved on OK, so a custom colour survives while the standard
			// background is on.
			цветФона = new Button { Location = new Point(112, 20), Size = new Size(80, 26), BackColor = установки.ЦветФонаТитров, Enabled = !установки.ЦветФонаТитровСтандартный };
			// This keeps the button's enabled state matched to the checkbox after construction;
			// the initializer above covers only the initial state.
			фонСтандартный.CheckedChanged += (s, e) => цветФона.Enabled = !фонСтандартный.Checked;
			цветФона.Click += (s, e) => выбратьЦвет(цветФона);
			groupBox_ФонТитров.Controls.AddRange(new Control[] { фонСтандартный, цветФона });

			groupBox_СигналТревоги = new GroupBox { Text = "Сигнал тревоги", Location = new Point(8, 152), Size = new Size(400, 52) };
			// A null sound path is shown as empty, and on OK the empty text is written back, so a
			// null setting becomes an empty string.
			звукТревоги = new TextBox { Location = new Point(8, 20), Size = new Size(352, 20), Text = установки.ЗвукТревоги ?? string.Empty };
			var обзорЗвука = new Button { Text = "...", Location = new Point(364, 18), Size = new Size(28, 23) };
			обзорЗвука.Click += (s, e) =>
			{
				using (var dialog = new OpenFileDialog { Filter = "Звук (*.wav)|*.wav" })
					if (dialog.ShowDialog(this) == DialogResult.OK)
						звукТревоги.Text = dialog.FileName;
			};
			groupBox_СигналТревоги.Controls.AddRange(new Control[] { звукТревоги, обзорЗвука });

			groupBoxMonitors = new GroupBox { Text = "Монитор", Location = new Point(8, 212), Size = new Size(196, 52) };
			монитор = new ComboBox { Location = new Point(8, 20), Size = new Size(180, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			монитор.Items.AddRange(Screen.AllScreens.Select(screen => (object)screen.DeviceName).ToArray());
			// The stored monitor is selected only if a connected screen still has that device
			// name. A stored name of a disconnected screen, or a null name, falls back to the
			// primary screen.
			монитор.SelectedItem = монитор.Items.Contains(установки.Monitor ?? string.Empty) ? установки.Monitor : Screen.PrimaryScreen?.DeviceName;
			groupBoxMonitors.Controls.Add(монитор);

			groupBox_ГрафУскорение = new GroupBox { Text = "Графическое ускорение", Location = new Point(208, 212), Size = new Size(200, 52) };
			сomboBox_Ускорение = new ComboBox { Location = new Point(8, 20), Size = new Size(184, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			сomboBox_Ускорение.Items.AddRange(Enum.GetValues(typeof(SurfacesAllocation)).Cast<object>().ToArray());
			// The selection matches the stored value against the boxed enum items added above,
			// which include every declared value.
			сomboBox_Ускорение.SelectedItem = установки.ГрафУскорение;
			groupBox_ГрафУскорение.Controls.Add(сomboBox_Ускорение);

			// The checkbox is added to the page before the fill panel, so it stays in front of it.
			// The group boxes leave the panel's top-left corner free for the checkbox.
			подложка = new Panel { Dock = DockStyle.Fill };
			подложка.Controls.AddRange(new Control[] { groupBox3, groupBox_ЦветТитров, groupBox_ФонТитров, groupBox_СигналТревоги, groupBoxMonitors, groupBox_ГрафУскорение });
			tabPage_Общие.Controls.Add(checkBox_АвтопоискСерверов);
			tabPage_Общие.Controls.Add(подложка);

			groupBox1 = new GroupBox { Text = "Папка для снимков", Location = new Point(8, 8), Size = new Size(400, 52) };
			путьДляСнимков = new TextBox { Location = new Point(8, 20), Size = new Size(384, 20), Text = установки.ПутьДляСнимков ?? string.Empty };
			groupBox1.Controls.Add(путьДляСнимков);
			groupBox2 = new GroupBox { Text = "Папка для записей", Location = new Point(8, 68), Size = new Size(400, 52) };
			путьДляЗаписей = new TextBox { Location = new Point(8, 20), Size = new Size(384, 20), Text = установки.ПутьДляЗаписей ?? string.Empty };
			groupBox2.Controls.Add(путьДляЗаписей);
			tabPage_СнимкиЗаписи.Controls.AddRange(new Control[] { groupBox1, groupBox2 });

			// In read-only mode OK is disabled, so the dialog can only be cancelled and the
			// settings are never written.
			buttonOK = new Button { Text = "OK", Location = new Point(272, 344), Size = new Size(75, 25), Enabled = !толькоЧтение };
			// Cancel closes the modal dialog through its DialogResult with no handler. OK has no
			// DialogResult and sets one in buttonOK_Click after saving.
			buttonCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(356, 344), Size = new Size(75, 25) };
			buttonOK.Click += buttonOK_Click;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { tabControl, buttonOK, buttonCancel });
		}

		private void выбратьЦвет(Button кнопка)
		{
			using (var dialog = new ColorDialog { Color = кнопка.BackColor })
				if (dialog.ShowDialog(this) == DialogResult.OK)
					кнопка.BackColor = dialog.Color;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// The folder check runs before saving, but a refused or failed creation does not stop
			// the save: the paths are stored as typed.
			проверкаПапокСнимковИЗаписей();
			построитьУстановки(установки);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// A folder for snapshots or records that does not exist is offered to be made.
		/// </summary>
		protected virtual void проверкаПапокСнимковИЗаписей()
		{
			// Snapshot folder first, then record folder. If both fields hold the same missing path
			// and the user agrees the first time, the second pass finds it existing and does not
			// ask again.
			foreach (var путь in new[] { путьДляСнимков.Text, путьДляЗаписей.Text })
			{
				// Blank paths are skipped, so an empty field never triggers a prompt.
				if (string.IsNullOrWhiteSpace(путь) || Directory.Exists(путь))
					continue;
				if (messageBoxManager.Question(string.Format("Папка {0} не существует. Создать?", путь), Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
					continue;
				try
				{
					Directory.CreateDirectory(путь);
				}
				catch (Exception ex)
				{
					// A creation error is reported and the loop continues with the next folder.
					messageBoxManager.MessageBox(ex.Message, Text);
				}
			}
		}

		/// <summary>
		/// The folder exists, or the user agrees to make it and it is made (e.g. an export folder
		/// before the export); a folder that cannot be made is reported and gives false.
		/// </summary>
		public static bool проверкаКаталога(CommonControls.Dialogs.IMessageBoxManager messageBoxManager, Domination.Net.PathString путь, string название)
		{
			// The path object is turned into a string once and used for both the existence test
			// and the creation.
			var папка = путь.ToString();
			if (Directory.Exists(папка))
				return true;
			// If the user declines, it returns false and no folder is made.
			if (messageBoxManager.Question(название + " не существует. Создать?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return false;
			try
			{
				Directory.CreateDirectory(папка);
				return true;
			}
			catch (Exception ex)
			{
				// The error is shown through Question with a single OK button and an error icon;
				// the answer is ignored.
				messageBoxManager.Question(название + " не может быть создана: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>Writes the dialog's values into the user settings.</summary>
		protected virtual void построитьУстановки(ПользовательскиеУстановкиType установки)
		{
			// Each control is copied into the settings object with no validation.
			установки.АвтопоискСерверов = checkBox_АвтопоискСерверов.Checked;
			установки.ВремяВТитрах = checkBox_ВремяВтитрах.Checked;
			установки.ДатаВТитрах = checkBox_ДатаВтитрах.Checked;
			установки.ЦветТитров = цветТитров.BackColor;
			установки.ЦветФонаТитровСтандартный = фонСтандартный.Checked;
			установки.ЦветФонаТитров = цветФона.BackColor;
			установки.ЗвукТревоги = звукТревоги.Text;
			// An empty selection leaves the previous monitor and acceleration values in place
			// instead of writing null or a default.
			if (монитор.SelectedItem != null)
				установки.Monitor = (string)монитор.SelectedItem;
			if (сomboBox_Ускорение.SelectedItem != null)
				установки.ГрафУскорение = (SurfacesAllocation)сomboBox_Ускорение.SelectedItem;
			установки.ПутьДляСнимков = путьДляСнимков.Text;
			установки.ПутьДляЗаписей = путьДляЗаписей.Text;
		}

		/// <summary>
		/// Disposing the container releases anything registered in it; the child controls are
		/// disposed by the base Form through its Controls collection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				components?.Dispose();
			base.Dispose(disposing);
		}
	}
}
