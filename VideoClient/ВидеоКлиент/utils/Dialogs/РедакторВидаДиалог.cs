/*
 * Edits a ВидType without changing it. The constructor loads the name and the live flag, the grid
 * size from the first panel (PanelConfiguration.OneToOne when there is none) and the hold time,
 * clamping each number into its spinner's range. OK refuses a blank name with a message box and
 * otherwise closes with DialogResult.OK, and Cancel closes with DialogResult.Cancel. The caller
 * then reads Вид, which builds a fresh ВидType from the controls on every read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi;
using CommonControls.Dialogs;
using IMessageBoxManager = vi.IMessageBoxManager;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The view's editor at the side of the main form (Вид / Создать, Редактировать): its name,
	/// live or archive, the grid of its panel and how long the timer holds it. OK gives the edited
	/// view in Вид (the cells of the view are kept).
	/// </summary>
	public class РедакторВидаДиалог : ДиалогBase
	{
		private readonly ВидType вид;
		private readonly TextBox имя;
		private readonly CheckBox вРеальномВремени;
		private readonly NumericUpDown строк;
		private readonly NumericUpDown колонок;
		private readonly NumericUpDown удержание;
		private readonly IMessageBoxManager messageBoxManager;

		public РедакторВидаДиалог(ВидType вид, IMessageBoxManager messageBoxManager)
		{
			this.вид = вид;
			this.messageBoxManager = messageBoxManager;
			// Only the first panel's grid is edited.
			var панель = вид.Panels != null && вид.Panels.Length > 0 ? вид.Panels[0] : PanelConfiguration.OneToOne;
			Size = new Size(200, 230);

			имя = new TextBox { Location = new Point(8, 24), Size = new Size(184, 20), Text = (string)вид.имя };
			вРеальномВремени = new CheckBox { Text = "В реальном времени", Location = new Point(8, 50), Size = new Size(184, 22), Checked = вид.вРеальномВремени };
			// Values outside 1..8 are clamped, so 10 rows become 8 and 0 becomes 1; NumericUpDown
			// throws on an out-of-range Value.
			строк = new NumericUpDown { Location = new Point(100, 78), Size = new Size(60, 20), Minimum = 1, Maximum = 8, Value = Math.Max(1, Math.Min(8, панель.Rows)) };
			колонок = new NumericUpDown { Location = new Point(100, 104), Size = new Size(60, 20), Minimum = 1, Maximum = 8, Value = Math.Max(1, Math.Min(8, панель.Columns)) };
			// A stored hold time of 0 shows as 1 second.
			удержание = new NumericUpDown { Location = new Point(100, 130), Size = new Size(60, 20), Minimum = 1, Maximum = 3600, Value = Math.Max(1, Math.Min(3600, вид.ВремяУдержания)) };
			var ok = new Button { Text = "OK", Location = new Point(36, 164), Size = new Size(75, 25) };
			var отмена = new Button { Text = "Отмена", Location = new Point(117, 164), Size = new Size(75, 25) };
			ok.Click += (s, e) =>
			{
				// A name of only whitespace is refused too, and the dialog stays open.
				if (string.IsNullOrWhiteSpace(имя.Text))
				{
					messageBoxManager.MessageBox("Поле \"имя\" должно быть заполнено", "Вид");
					return;
				}
				dialogResult = DialogResult.OK;
				Закрыть();
			};
			отмена.Click += (s, e) =>
			{
				dialogResult = DialogResult.Cancel;
				Закрыть();
			};
			Controls.AddRange(new Control[]
			{
				new Label { Text = "Имя вида", Location = new Point(8, 6), Size = new Size(184, 16) }, имя, вРеальномВремени,
				new Label { Text = "Строк", Location = new Point(8, 80), Size = new Size(90, 16) }, строк,
				new Label { Text = "Колонок", Location = new Point(8, 106), Size = new Size(90, 16) }, колонок,
				new Label { Text = "Удержание, с", Location = new Point(8, 132), Size = new Size(90, 16) }, удержание,
				ok, отмена,
			});
		}

		/// <summary>The edited view.</summary>
		public ВидType Вид
		{
			get
			{
				// The grid type is always RowsByColumns, and the name is trimmed of surrounding
				// spaces.
				var результат = new ВидType(GridType.RowsByColumns, имя.Text.Trim(), вРеальномВремени.Checked, (int)строк.Value, (int)колонок.Value)
				{
					ВремяУдержания = (int)удержание.Value,
				};
				// The original view's Cells are carried over as they are, since this editor does
				// not touch them.
				результат.Cells = вид.Cells;
				return результат;
			}
		}
	}
}
