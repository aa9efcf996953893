/*
 * A dialog that shows a removable disk and a folder storage side by side, each with a calendar, a
 * day colour strip and start/end time pickers. It hands every action to the nested Логика object,
 * which does the mounting, copying, moving, deleting and description building. Логика calls back
 * into public setters and update methods here, sometimes from other threads, so the calendar,
 * strip and date updates re-post themselves with BeginInvoke. The two calendars are kept on the
 * same day. Picking a day sets all four date pickers and asks Логика for that day's records. Each
 * time control and its strip selection mirror each other.
 */
using System;
using System.Windows.Forms;
using commonUtils;
using Domination.Net;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.Логика.ПодключениеВинта;

namespace ВидеоКлиент.utils.Dialogs
{
	using FileSystemAdapter = ВидеоКлиент.Imp.Хранилище;

	public partial class СменныйНосительНаКлиентеДиалог : CommonControls.Dialogs.ДиалогBase
	{
		/// <summary>
		/// The order matters. The controls must exist before Логика fills the device list and may
		/// auto-connect a storage, which writes the folder into comboBox_Хранилище. The selection
		/// handler is attached last, so combo box changes made during construction do not reach it.
		/// </summary>
		private СменныйНосительНаКлиентеДиалог(ДиспетчерХранилищ диспетчерХранилищ, СистемныеОбъекты системныеОбъекты) {
			this.диспетчерХранилищ = диспетчерХранилищ;
			this.системныеОбъекты = системныеОбъекты;
			
			InitializeComponent();
			
			логика = new Логика(this, диспетчерХранилищ, системныеОбъекты);
			логика.заполнитьСписокНосителей(checkBox_Filter.Checked);
			заполнитьСписокХранилищ(диспетчерХранилищ);
			логика.подключитьХранилищеАвтоматически();
			
			comboBox_Хранилище.SelectedIndexChanged += comboBox_Хранилище_SelectedIndexChanged;
		}
		
		/// <summary>
		/// Reconnects to whatever text the storage combo box now holds. Typed paths are handled by
		/// comboBox_Хранилище_KeyDown on Enter instead.
		/// </summary>
		private void comboBox_Хранилище_SelectedIndexChanged(object sender, EventArgs e)
		{
			логика.подключитьХранилище(comboBox_Хранилище.Text);
		}
		
		/// <summary>
		/// Opens a virtual view titled with the dialog heading before showing the dialog. The
		/// continuation passed here later closes both the dialog and that view.
		/// </summary>
		public static void Вызвать(ДиспетчерХранилищ диспетчерХранилищ, СистемныеОбъекты системныеОбъекты) {
			var диалог = new СменныйНосительНаКлиентеДиалог(диспетчерХранилищ, системныеОбъекты);

            var кнопкаБыстрогоДоступа = new vi.ВидType(диалог.label_Text.Text);
            кнопкаБыстрогоДоступа.вРеальномВремени = true;
            системныеОбъекты.менеджерВидов.открытьВиртуальныйВид(кнопкаБыстрогоДоступа);

			системныеОбъекты.диалогManager.показатьДиалог(диалог, new Action<CommonControls.Dialogs.IДиалог, CommonControls.Dialogs.IДиалогManager>(диалог.СменныйНосительДиалогПродолжение));
		}

		/// <summary>
		/// Логика is released only when the base close succeeds. If the base refuses, the
		/// connections to the disk and the storage stay alive.
		/// </summary>
		public override bool Закрыть()
		{
			if (base.Закрыть()) {
				логика.Dispose();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Lists the Host of each known storage except Винт instances, so removable disks never
		/// appear as storage choices.
		/// </summary>
		private void заполнитьСписокХранилищ(ДиспетчерХранилищ диспетчерХранилищ)
		{
			comboBox_Хранилище.Items.Clear();
			foreach (Хранилище xp in диспетчерХранилищ.все()) {
				if (xp is Винт)
					continue;
				comboBox_Хранилище.Items.Add(xp.Host);
			}
		}
		
		/// <summary>
		/// These write-only toggles let Логика enable or disable single buttons without reaching
		/// the controls directly.
		/// </summary>
		public bool ПодключитьВинтРазрешено {
			set {
				button_Mount.Enabled = value;
			}
		}
		
		public bool ПодключитьХранилищеРазрешено {
			set {
				button_ВыборПапки.Enabled = value;
			}
		}
		
		public bool Копировать_Enabled {
			set {
				button_Копировать.Enabled = value;
			}
		}
		
		public bool Перенести_Enabled {
			set {
				button_Перенести.Enabled = value;
			}
		}
		
		public bool УдалитьНаВинте_Enabled {
			set {
				button_УдалитьНаВинте.Enabled = value;
			}
		}
		
		public bool УдалитьВХранилище_Enabled {
			set {
				button_УдалитьВХранилище.Enabled = value;
			}
		}
		
		public bool ПостроитьОписание_Enabled {
			set {
				button_ПостроитьОписание.Enabled = value;
			}
		}

		/// <summary>
		/// Item type of comboBox_винты. ToString shows the title, or "hdd" plus the index when the
		/// title is null or empty; for example, Index 2 with no title shows "hdd2".
		/// </summary>
		public class HddDescriptionWithTitle {
        	public UInt32 Index { get; set; }
            public String Title { get; set; }

            public override string ToString()
            {
                if (!String.IsNullOrEmpty(Title)) {
                    return Title;
                }
                return "hdd" + Index;
            }
        }

		/// <summary>
		/// Redraws one strip from a day's records: true selects the storage strip, false the
		/// removable one. Off the UI thread it only queues itself and returns. Each record index
		/// becomes a time marker, flagged for motion or alarm when the corresponding mask is
		/// non-zero. The collection is enumerated under its read lock.
		/// </summary>
		public void деньВинтаИлиХранилища(packetParser.StorageItemRecordCollection день, bool данныеХранилища) {
			if (this.InvokeRequired) {
				this.BeginInvoke((деньВинтаИлиХранилищаInvoke)(деньВинтаИлиХранилища), день, данныеХранилища);
			} else {
				var раскраска = данныеХранилища ? раскраска_Стационарный : раскраска_Сменный;
				раскраска.Clear();
				using (var rlock = vi.ReadLock.Lock(день.Lock)) {
					foreach (packetParser.StorageItemRecord rec in день)
					{
						DateTime time = ВремяConverter.timeIndex2time(rec.Index);
						bool motion = rec.MotionMask != 0;
						раскраска.добавитьМаркер(time, motion, rec.AlarmMask != 0, false);
					}
				}
				раскраска.Refresh();
			}
		}

		private delegate void деньВинтаИлиХранилищаInvoke(packetParser.StorageItemRecordCollection день, bool данныеХранилища);

		/// <summary>
		/// Marks the removable disk's days that have records. Passing an empty array clears the
		/// marks.
		/// </summary>
		public void дниВинта(DateTime[] дни) {
			if (this.InvokeRequired) {
				this.BeginInvoke((дниВинтаИлиХранилищаInvoke)(дниВинта), дни);
			} else {
				календарь_Сменного.BoldedDates = дни;
			}
		}

		private delegate void дниВинтаИлиХранилищаInvoke(DateTime[] дни);

		/// <summary>
		/// Same as дниВинта, but for the storage calendar.
		/// </summary>
		public void дниХранилища(DateTime[] дни) {
			if (this.InvokeRequired) {
				this.BeginInvoke((дниВинтаИлиХранилищаInvoke)(дниХранилища), дни);
			} else {
				календарь_Стационарного.BoldedDates = дни;
			}
      	}

		public void очиститьРаскраскуВинта()
		{
			раскраска_Сменный.Clear();
			раскраска_Сменный.Refresh();
		}
		
		public void очиститьРаскраскуХранилища()
		{
			раскраска_Стационарный.Clear();
			раскраска_Стационарный.Refresh();
		}

		/// <summary>
		/// Only sets the combo box text; it does not connect anything.
		/// </summary>
		public String ПапкаХранилища {
			set { comboBox_Хранилище.Text = value; }
		}

		public DateTime ДатаНачалаСканирования {
			set { dateTimePicker_ПостроитьОписаниеНачало.Value = value;}
		}
		
		public DateTime ДатаКонцаСканирования {
			set { dateTimePicker_ПостроитьОписаниеКонец.Value = value;}
		}
		
		/// <summary>
		/// Runs when the dialog manager finishes the dialog. It closes the dialog and the virtual
		/// view opened in Вызвать.
		/// </summary>
		private void СменныйНосительДиалогПродолжение(CommonControls.Dialogs.IДиалог sender, CommonControls.Dialogs.IДиалогManager m)
		{
			системныеОбъекты.диалогManager.закрытьДиалог();
            системныеОбъекты.менеджерВидов.закрытьВиртуальныйВид();
		}
		
		/// <summary>
		/// Does nothing when no device is selected.
		/// </summary>
		void button_Mount_Click(object sender, EventArgs e)
		{
			if (comboBox_винты.SelectedItem != null) {
				логика.ПодключитьНоситель((HddDescriptionWithTitle)comboBox_винты.SelectedItem);
			}
		}
		
		void button_X_Click(object sender, EventArgs e)
		{
			this.Закрыть();
		}
		
		void button_ВыборПапки_Click(object sender, EventArgs e)
		{
			логика.ВыборПапки(comboBox_Хранилище.Text);
		}

		#region Интерфейс

		/// <summary>
		/// Replaces the device list and preselects the first entry. Mount is enabled only when at
		/// least one device is listed.
		/// </summary>
		public void добавитьУстройства(System.Collections.Generic.IEnumerable<HddDescriptionWithTitle> устройства)
		{
			comboBox_винты.Items.Clear();
			foreach (HddDescriptionWithTitle d in устройства)
			{
				comboBox_винты.Items.Add(d);
			}
			if (comboBox_винты.Items.Count > 0)
				comboBox_винты.SelectedIndex = 0;

			button_Mount.Enabled = comboBox_винты.Items.Count > 0;
		}

		/// <summary>
		/// The getter reads the removable calendar, which is always kept in step with the storage
		/// one.
		/// </summary>
		public DateTime ВыбраннаяДата {
			get { return календарь_Сменного.SelectionStart.Date; }
			set { setВыбраннаяДатаThreadSafe(value); }
		}

		private delegate void setВыбраннаяДатаThreadSafeInvoke(DateTime value);
		/// <summary>
		/// Sets both calendars to the single given day, then runs календарь_DateSelected, which
		/// moves the date pickers and requests that day's records. It is marshalled through the
		/// calendar's BeginInvoke when called off the UI thread.
		/// </summary>
		private void setВыбраннаяДатаThreadSafe(DateTime value)
		{
			if (this.календарь_Сменного.InvokeRequired) {
				this.календарь_Сменного.BeginInvoke((setВыбраннаяДатаThreadSafeInvoke)(setВыбраннаяДатаThreadSafe), value);
			} else {
				календарь_Сменного.SelectionStart = value;
				календарь_Сменного.SelectionEnd= value;
				
				календарь_Стационарного.SelectionStart = value;
				календарь_Стационарного.SelectionEnd= value;

				календарь_DateSelected();
			}
		}

		#endregion

		void comboBox_винты_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			button_Mount.Enabled = this.comboBox_винты.SelectedIndex >= 0;
		}
		
		/// <summary>
		/// Each bound is the picker's date plus the time control value; for example, the picked day
		/// with 01:30:00 yields 01:30 on that day. The removable-side pickers are used here and in
		/// the next two handlers.
		/// </summary>
		void button_Копировать_Click(object sender, System.EventArgs e)
		{
			логика.Копировать(dateTimePicker_НачалоСменный.Value.Date.Add(timeControl_НачалоСменный.Value), dateTimePicker_КонецСменный.Value.Date.Add(timeControl_КонецСменный.Value));
		}
		
		void button_Перенести_Click(object sender, EventArgs e)
		{
			логика.Перенести(dateTimePicker_НачалоСменный.Value.Date.Add(timeControl_НачалоСменный.Value), dateTimePicker_КонецСменный.Value.Date.Add(timeControl_КонецСменный.Value));
		}
		
		void button_УдалитьНаВинте_Click(object sender, EventArgs e)
		{
			логика.УдалитьНаВинте(dateTimePicker_НачалоСменный.Value.Date.Add(timeControl_НачалоСменный.Value), dateTimePicker_КонецСменный.Value.Date.Add(timeControl_КонецСменный.Value));
		}
		
		/// <summary>
		/// Uses the storage-side pickers, not the removable ones.
		/// </summary>
		void button_УдалитьВХранилище_Click(object sender, EventArgs e)
		{
			логика.УдалитьВХранилище(dateTimePicker_НачалоСтационарный.Value.Date.Add(timeControl_НачалоСтационарный.Value), dateTimePicker_КонецСтационарный.Value.Date.Add(timeControl_КонецСтационарный.Value));
		}

        /// <summary>
        /// Without the interval box the scan covers DateTime.MinValue to MaxValue. With it, only
        /// the pickers' date parts are used. The overwrite flag comes from
        /// radioButton_Перезаписать.
        /// </summary>
        void button_ПостроитьОписание_Click(object sender, EventArgs e) {
        	DateTime startTime = DateTime.MinValue.Date;
        	DateTime endTime = DateTime.MaxValue.Date;
        	
        	if (checkBox_Интервал.Checked) {
				startTime = dateTimePicker_ПостроитьОписаниеНачало.Value.Date;
				endTime   = dateTimePicker_ПостроитьОписаниеКонец.Value.Date;
        	}
        	
        	логика.построитьОписание(startTime, endTime, radioButton_Перезаписать.Checked);
        }

        /// <summary>
        /// Setting a calendar's selection in code raises DateChanged, not DateSelected, so this
        /// handler and the next one do not trigger each other.
        /// </summary>
        void календарь_Сменного_DateSelected(object sender, DateRangeEventArgs e) {
        	календарь_Стационарного.SelectionStart = календарь_Сменного.SelectionStart;
        	календарь_Стационарного.SelectionEnd = календарь_Сменного.SelectionEnd;

        	календарь_DateSelected();
        }

		void календарь_Стационарного_DateSelected(object sender, DateRangeEventArgs e) {
			календарь_Сменного.SelectionStart = календарь_Стационарного.SelectionStart;
			календарь_Сменного.SelectionEnd   = календарь_Стационарного.SelectionEnd;

        	календарь_DateSelected();
		}

		/// <summary>
		/// All four pickers take the removable calendar's day, since both calendars hold the same
		/// selection. The times are left as they are.
		/// </summary>
		private void календарь_DateSelected() {
			dateTimePicker_НачалоСменный.Value = календарь_Сменного.SelectionStart;
			dateTimePicker_КонецСменный.Value = календарь_Сменного.SelectionStart;
			dateTimePicker_НачалоСтационарный.Value = календарь_Сменного.SelectionStart;
			dateTimePicker_КонецСтационарный.Value = календарь_Сменного.SelectionStart;
			
			логика.выбранДень(календарь_Сменного.SelectionStart);
        }

 		/// <summary>
 		/// Copies a selection made on the strip into the time controls. Their ValueChanged handlers
 		/// then write the same values back to the strip and repaint it.
 		/// </summary>
 		private void раскраска_Сменный_Выделение(object sender, EventArgs e) {
			timeControl_НачалоСменный.Value = раскраска_Сменный.НачалоВыделения;
			timeControl_КонецСменный.Value = раскраска_Сменный.КонецВыделения;
		}

		private void timeControl_НачалоСменный_ValueChanged(object sender, EventArgs e) {
			раскраска_Сменный.НачалоВыделения = timeControl_НачалоСменный.Value;
			раскраска_Сменный.Refresh();
		}

		private void timeControl_КонецСменный_ValueChanged(object sender, EventArgs e) {
			раскраска_Сменный.КонецВыделения = timeControl_КонецСменный.Value;
			раскраска_Сменный.Refresh();
		}

		private void раскраска_Стационарный_Выделение(object sender, EventArgs e) {
			timeControl_НачалоСтационарный.Value = раскраска_Стационарный.НачалоВыделения;
			timeControl_КонецСтационарный.Value = раскраска_Стационарный.КонецВыделения;
		}

		private void timeControl_НачалоСтационарный_ValueChanged(object sender, EventArgs e) {
			раскраска_Стационарный.НачалоВыделения = timeControl_НачалоСтационарный.Value;
			раскраска_Стационарный.Refresh();
		}

		private void timeControl_КонецСтационарный_ValueChanged(object sender, EventArgs e) {
			раскраска_Стационарный.КонецВыделения = timeControl_КонецСтационарный.Value;
			раскраска_Стационарный.Refresh();
		}

		/// <summary>
		/// Rebuilds the device list, optionally filtered. The designer creates this checkbox
		/// hidden.
		/// </summary>
		void checkBox_Filter_CheckedChanged(object sender, EventArgs e) {
			логика.заполнитьСписокНосителей(checkBox_Filter.Checked);
		}

		/// <summary>
		/// Typing a path and pressing Enter connects to it.
		/// </summary>
		private void comboBox_Хранилище_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Return) {
				логика.подключитьХранилище(comboBox_Хранилище.Text);
			}
		}

		/// <summary>
		/// The scan-interval pickers are usable only while the checkbox is ticked.
		/// </summary>
		private void checkBox_Интервал_CheckedChanged(object sender, EventArgs e) {
			groupBox_ИнтервалСканирования.Enabled = checkBox_Интервал.Checked;
		}
	}
}
