/*
 * A small dialog control lists the file names in the "Калибровка камер" folder under the
 * application data path. When the user picks one, it reads calibration points from that file with
 * ТочкиКалибровки.LoadFrom and writes them to each camera it was given. Folder, file and camera
 * errors are logged as server-error events through the ILogSystem and are not rethrown. Both the
 * install button and a double-click apply the selection and then close the dialog. The X button
 * closes it without applying anything.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using CommonControls.Dialogs;
using System.Drawing;
using vi;
using System.Collections.Generic;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Lists the calibration files found in the application data folder and writes the chosen one
	/// into every camera passed in.
	/// </summary>
	public class ПараметрыПоворотнойКамерыДиалог : ДиалогBase
	{
		#region Константы

		/// <summary>
		/// Shown in label_Text by the constructor.
		/// </summary>
		public const string Caption = "Выберите файл со значениями калибровки, подготовленный программой Domination Zoom Calibration";

		#endregion

		#region Поля

		/// <summary>
		/// Every camera in this array receives the chosen calibration, in array order.
		/// </summary>
		private Видеовход[] камеры;

		#endregion

		#region Конструкторы и методы

		public ПараметрыПоворотнойКамерыДиалог(Видеовход[] камеры, ILogSystem logSystem)
		{
			this.камеры = камеры;
			// logSystem must be set before the folder scan below, since a missing or unreadable
			// folder is logged.
			this.logSystem = logSystem;
			
			InitializeComponent();
			
			label_Text.Text = Caption;
			
			// A width of -2 makes the single column stretch to the list's width.
			columnHeader.Width = -2;
			// If GetFiles throws, this stays null and the list stays empty.
			String[] файлы = null;
			try
			{
				if (!Directory.Exists(путьККалибровкам))
				{
					var сообщение = "Каталог с файлами калибровок отсутствует.";
					logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОшибкаСервера));
					// When the folder is missing, the constructor returns here and skips both the
					// list fill and the button-state call below.
					return;
				}
				файлы = Directory.GetFiles(путьККалибровкам);
			}
			catch (Exception ex)
			{
				var msg = "Ошибка чтения каталога с файлами калибровок: " + ex.Message;
				logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаСервера));
			}
			if (файлы != null)
			{
				foreach (var файл in файлы)
				{
					// Only the bare file name is shown. присвоитьЗначенияИзПрофиля rebuilds the
					// full path from путьККалибровкам and this text.
					listView.Items.Add(Path.GetFileName(файл));
				}
			}
			// Sets the install button's initial state; it is disabled when nothing is selected.
			listView_SelectedIndexChanged(listView, EventArgs.Empty);
		}

		#region private методы

		private static String путьККалибровкам
		{
			// Recomputed on each access. For example, it yields the "Калибровка камер" subfolder
			// of Helpers.AppDataPath.
			get { return Path.Combine(Helpers.AppDataPath, "Калибровка камер"); }
		}

		private void присвоитьЗначенияИзПрофиля()
		{
			// Applies only when exactly one file is selected; otherwise nothing happens.
			if (listView.SelectedItems.Count != 1) return;

			var фильтр = listView.SelectedItems[0].Text;

			FileStream fileStream; 
			try
			{
				// The path is the calibration folder, a directory separator, and the selected
				// item's text.
				fileStream = File.OpenRead	(путьККалибровкам + Path.DirectorySeparatorChar + фильтр);
			}
			catch (Exception ex)
			{
				var msg = "Ошибка открытия файла \"" + фильтр + "\": " + ex.Message;
				logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаСервера));
				return;
			}
			
			ТочкиКалибровки настр;
			try
			{
				// The stream is closed explicitly on each exit after this point, since no using
				// block wraps it.
				настр = ТочкиКалибровки.LoadFrom(new BinaryReader(fileStream));
			}
			catch (Exception ex)
			{
				var msg = "Ошибка чтения файла \"" + фильтр + "\": " + ex.Message;
				logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаСервера));
				fileStream.Close();
				return;
			}

			// Files with fewer than 4 calibration points are rejected before any camera is
			// changed.
			if (настр.ЧислоТочек < 4)
			{
				var msg = "Файл \"" + фильтр + "\" содержит недостаточно точек калибровки и не может быть использован.";
				logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаСервера));
				fileStream.Close();
				return;
			}
			
			// A failure on one camera stops the loop. Cameras earlier in the array keep the
			// calibration already written to them.
			foreach	(var камера in камеры)
			{
				try
				{
					камера.ПараметрыПоворотнойКамеры.записатьКалибровку(настр);
				}
				catch (Exception ex)
				{
					// Only the exception message is logged here, without the file name.
					logSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ОшибкаСервера));
					fileStream.Close();
					return;
				}
			}
			fileStream.Close();
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			// The dialog closes even when applying failed; errors are only written to the log.
			присвоитьЗначенияИзПрофиля();
			Закрыть();
		}

		private void button_X_Click(object sender, EventArgs e)
		{
			Закрыть();
		}

		private void button_Установить_Click(object sender, EventArgs e)
		{
			присвоитьЗначенияИзПрофиля();
			Закрыть();
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// MultiSelect is false in the designer, so the count is 0 or 1. The button is enabled
			// exactly when one file is selected.
			button_Установить.Enabled = listView.SelectedItems.Count == 1;
		}
		#endregion

		#endregion

		#region Компоненты и методы, автоматически сгенерированные Дизайнером

		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Label label_Text;
		private SafeListView listView;
		private System.Windows.Forms.ColumnHeader columnHeader;
		private System.Windows.Forms.Button button_Установить;
		private System.Windows.Forms.Button button_X;

		private vi.ILogSystem logSystem;

		#region Код, автоматически созданный Windows.Forms Designer

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.button_Установить = new System.Windows.Forms.Button();
			this.listView = new SafeListView();
			this.columnHeader = new System.Windows.Forms.ColumnHeader();
			this.button_X = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.button_Установить);
			this.panel_Подложка.Controls.Add(this.listView);
			this.panel_Подложка.Controls.Add(this.button_X);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(160, 192);
			this.panel_Подложка.TabIndex = 6;
			// 
			// button_Установить
			// 
			this.button_Установить.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Установить.Location = new System.Drawing.Point(30, 160);
			this.button_Установить.Name = "button_Установить";
			this.button_Установить.Size = new System.Drawing.Size(96, 23);
			this.button_Установить.TabIndex = 4;
			this.button_Установить.Text = "Установить";
			this.button_Установить.Click += new System.EventHandler(this.button_Установить_Click);
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader});
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.Location = new System.Drawing.Point(1, 64);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(154, 88);
			this.listView.TabIndex = 3;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_X.Location = new System.Drawing.Point(140, 0);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(16, 16);
			this.button_X.TabIndex = 0;
			this.button_X.Text = "X";
			this.button_X.Click += new System.EventHandler(this.button_X_Click);
			// 
			// label_Text
			// 
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point(7, 8);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(135, 56);
			this.label_Text.TabIndex = 2;
			// 
			// ПараметрыПоворотнойКамерыДиалог
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ПараметрыПоворотнойКамерыДиалог";
			this.Size = new System.Drawing.Size(160, 192);
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
