/*
 * A user control shows quality-check data for one server: a property grid over a server
 * descriptor, the server's long name, a drive viewer hosted in panel_ДляВинтов, and a list of the
 * server's audio inputs. The constructor and active-server notifications both go through
 * привязатьсяКСерверу, which first unbinds (closing the drive viewer, clearing the audio list and
 * disabling the buttons) and then refills every control from the new server. The buttons act on
 * the currently bound server. Closing the dialog runs the same unbind before the base close.
 */
using System;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using CommonControls;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Quality-check panel bound to one server at a time. It rebinds when the active server
	/// changes, and every control is refilled from the newly bound server.
	/// </summary>
	public class ОТКДиалог : ДиалогBase, IСлушательСменыАктивногоСервера
	{
		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Button button_Закрыть;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Button button_ВывестиКамеры;
		private System.Windows.Forms.Button button_ВывестиЗвук;
		private System.Windows.Forms.ComboBox comboBox_Звуки;
		private System.Windows.Forms.Button button_СохрСистемные;
		private System.Windows.Forms.Panel panel_ДляВинтов;
		/// <summary>
		/// Passed on to every drive viewer that показатьНосители creates.
		/// </summary>
		private IДиалогManager диалогManager;
		/// <summary>
		/// Stays null until the first successful bind; отвязатьсяОтСервера uses that null to skip
		/// unbinding.
		/// </summary>
		private Сервер сервер;
		private System.Windows.Forms.Button button_Обновить;
		/// <summary>
		/// Created anew on each bind by показатьНосители and closed by отвязатьсяОтСервера.
		/// </summary>
		private ВинтыViewerBase винтыViewer;

		/// <summary>
		/// диалогManager is stored before binding because показатьНосители passes it to the viewer.
		/// InitializeComponent must run first so the controls exist when the bind fills them.
		/// </summary>
		public ОТКДиалог(Сервер сервер, IДиалогManager диалогManager)
		{
			this.диалогManager = диалогManager;
			
			InitializeComponent();
			
			привязатьсяКСерверу(сервер);
		}

		void IСлушательСменыАктивногоСервера.сменаСервера(Сервер сервер)
		{
			// Re-selecting the same server is ignored so the panel is not rebuilt. A null server
			// leaves the current binding in place.
			if (this.сервер == сервер) return;
			if (сервер != null)
				привязатьсяКСерверу(сервер);
		}

		/// <summary>
		/// The field сервер is not reset here, and the property grid keeps its object until the
		/// next bind replaces it.
		/// </summary>
		private void отвязатьсяОтСервера()
		{
			if (сервер == null) return;

			if (винтыViewer != null)
				винтыViewer.Закрыть();

			comboBox_Звуки.Items.Clear();
			label_Text.Text = String.Empty;
			button_Обновить.Enabled = button_СохрСистемные.Enabled = button_ВывестиКамеры.Enabled = button_ВывестиЗвук.Enabled = false;
		}

		private void привязатьсяКСерверу(Сервер сервер)
		{
			// Unbinding first closes the previous drive viewer and clears the audio list, so items
			// from two servers never mix.
			отвязатьсяОтСервера();
			
			// With a null server the buttons stay disabled after the unbind above.
			if (сервер == null) return;
			this.сервер = сервер;
			
			propertyGrid.SelectedObject = new ОписательСервераДляОТК(сервер);
			label_Text.Text = сервер.ToLongNameString();
			показатьНосители();
			// The audio device collection is enumerated under its read lock.
			using (var guard = vi.ReadLock.Lock(сервер.Аудиоустройства.SyncRoot))
			{
				foreach (var acc in сервер.Аудиоустройства)
					comboBox_Звуки.Items.Add(acc);
			}
			button_Обновить.Enabled = button_СохрСистемные.Enabled = button_ВывестиКамеры.Enabled = button_ВывестиЗвук.Enabled = true;
		}

		private void показатьНосители()
		{
			// This setting reaches only the extended and MDR viewers; the plain ВинтыViewer does
			// not take it.
			bool показатьКоманды = this.сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК;
			// MDR servers always get HddMdrViewer. Other servers get the extended viewer only when
			// their version supports extended drive info.
			if (!сервер.Версия.MDR)
			{
				if (!сервер.Версия.ПоддерживаемРасширеннуюИнформациюОНосителях)
				{
					this.винтыViewer = new ВинтыViewer(сервер, диалогManager, this);
				}
				else
				{
					this.винтыViewer = new ВинтыРасширенныйViewer(сервер, диалогManager, this, показатьКоманды);
				}
			}
			else
			{
				this.винтыViewer = new HddMdrViewer(сервер, диалогManager, this, показатьКоманды);
			}
			// Docking is set before ShowDialog so the viewer fills the host panel it is shown in.
			винтыViewer.Dock = DockStyle.Fill;
			винтыViewer.ShowDialog(panel_ДляВинтов, диалогManager, null);
		}

		public override bool Закрыть()
		{
			// The server is released before the base close, so the drive viewer is closed along
			// with the dialog.
			отвязатьсяОтСервера();
			return base.Закрыть();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ОТКДиалог));
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.button_Обновить = new System.Windows.Forms.Button();
			this.panel_ДляВинтов = new System.Windows.Forms.Panel();
			this.button_СохрСистемные = new System.Windows.Forms.Button();
			this.comboBox_Звуки = new System.Windows.Forms.ComboBox();
			this.button_ВывестиЗвук = new System.Windows.Forms.Button();
			this.button_ВывестиКамеры = new System.Windows.Forms.Button();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.button_Закрыть = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.button_Обновить);
			this.panel_Подложка.Controls.Add(this.panel_ДляВинтов);
			this.panel_Подложка.Controls.Add(this.button_СохрСистемные);
			this.panel_Подложка.Controls.Add(this.comboBox_Звуки);
			this.panel_Подложка.Controls.Add(this.button_ВывестиЗвук);
			this.panel_Подложка.Controls.Add(this.button_ВывестиКамеры);
			this.panel_Подложка.Controls.Add(this.propertyGrid);
			this.panel_Подложка.Controls.Add(this.button_Закрыть);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(488, 432);
			this.panel_Подложка.TabIndex = 3;
			// 
			// button_Обновить
			// 
			this.button_Обновить.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.button_Обновить.Enabled = false;
			this.button_Обновить.Location = new System.Drawing.Point(288, 400);
			this.button_Обновить.Name = "button_Обновить";
			this.button_Обновить.Size = new System.Drawing.Size(144, 23);
			this.button_Обновить.TabIndex = 11;
			this.button_Обновить.Text = "Обновить";
			this.button_Обновить.Click += new System.EventHandler(this.button_Обновить_Click);
			// 
			// panel_ДляВинтов
			// 
			this.panel_ДляВинтов.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel_ДляВинтов.Location = new System.Drawing.Point(248, 32);
			this.panel_ДляВинтов.Name = "panel_ДляВинтов";
			this.panel_ДляВинтов.Size = new System.Drawing.Size(232, 328);
			this.panel_ДляВинтов.TabIndex = 10;
			// 
			// button_СохрСистемные
			// 
			this.button_СохрСистемные.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.button_СохрСистемные.Enabled = false;
			this.button_СохрСистемные.Location = new System.Drawing.Point(288, 368);
			this.button_СохрСистемные.Name = "button_СохрСистемные";
			this.button_СохрСистемные.Size = new System.Drawing.Size(144, 23);
			this.button_СохрСистемные.TabIndex = 9;
			this.button_СохрСистемные.Text = "Сохранить системные";
			this.button_СохрСистемные.Click += new System.EventHandler(this.button_СохрСистемные_Click);
			// 
			// comboBox_Звуки
			// 
			this.comboBox_Звуки.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.comboBox_Звуки.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Звуки.Location = new System.Drawing.Point(128, 400);
			this.comboBox_Звуки.Name = "comboBox_Звуки";
			this.comboBox_Звуки.Size = new System.Drawing.Size(121, 21);
			this.comboBox_Звуки.TabIndex = 8;
			// 
			// button_ВывестиЗвук
			// 
			this.button_ВывестиЗвук.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.button_ВывестиЗвук.Enabled = false;
			this.button_ВывестиЗвук.Location = new System.Drawing.Point(8, 400);
			this.button_ВывестиЗвук.Name = "button_ВывестиЗвук";
			this.button_ВывестиЗвук.Size = new System.Drawing.Size(112, 23);
			this.button_ВывестиЗвук.TabIndex = 7;
			this.button_ВывестиЗвук.Text = "Вывести звук";
			this.button_ВывестиЗвук.Click += new System.EventHandler(this.button_ВывестиЗвук_Click);
			// 
			// button_ВывестиКамеры
			// 
			this.button_ВывестиКамеры.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.button_ВывестиКамеры.Enabled = false;
			this.button_ВывестиКамеры.Location = new System.Drawing.Point(8, 368);
			this.button_ВывестиКамеры.Name = "button_ВывестиКамеры";
			this.button_ВывестиКамеры.Size = new System.Drawing.Size(112, 23);
			this.button_ВывестиКамеры.TabIndex = 6;
			this.button_ВывестиКамеры.Text = "Вывести камеры";
			this.button_ВывестиКамеры.Click += new System.EventHandler(this.button_ВывестиКамеры_Click);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.propertyGrid.CommandsBackColor = System.Drawing.SystemColors.AppWorkspace;
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = new System.Drawing.Point(8, 32);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid.Size = new System.Drawing.Size(232, 328);
			this.propertyGrid.TabIndex = 5;
			this.propertyGrid.Text = "PropertyGrid";
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// button_Закрыть
			// 
			this.button_Закрыть.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.button_Закрыть.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_Закрыть.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_Закрыть.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Закрыть.Location = new System.Drawing.Point(468, 0);
			this.button_Закрыть.Name = "button_Закрыть";
			this.button_Закрыть.Size = new System.Drawing.Size(16, 16);
			this.button_Закрыть.TabIndex = 3;
			this.button_Закрыть.Text = "X";
			this.button_Закрыть.Click += new System.EventHandler(this.button_Закрыть_Click);
			// 
			// label_Text
			// 
			this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_Text.Location = new System.Drawing.Point(8, 8);
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = new System.Drawing.Size(456, 16);
			this.label_Text.TabIndex = 4;
			this.label_Text.Text = "ОТК";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ОТКДиалог
			// 
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ОТКДиалог";
			this.Size = new System.Drawing.Size(488, 432);
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		void button_Закрыть_Click(object sender, System.EventArgs e)
		{
			Закрыть();
		}

		void button_ВывестиКамеры_Click(object sender, System.EventArgs e)
		{
			// The cast assumes every video device is a Видеовход; any other type throws
			// InvalidCastException while the lock is held.
			using (var guard = vi.ReadLock.Lock(this.сервер.Видеоустройства.SyncRoot))
			{
				foreach (var vc in this.сервер.Видеоустройства)
				{
					var vch = (Видеовход) vc;
					// Every video input receives the same output command, with this dialog as the
					// sender.
					vch.комманда_Выводить(this, EventArgs.Empty);
				}
			}
		}

		void button_ВывестиЗвук_Click(object sender, System.EventArgs e)
		{
			// With no audio input selected the click does nothing.
			var ac = comboBox_Звуки.SelectedItem as Аудиовход;
            if (ac != null)
			{
				ac.комманда_Выводить(this, EventArgs.Empty);
			}
		}

		void button_СохрСистемные_Click(object sender, System.EventArgs e)
		{
			// Saves the bound server's system configuration, with this dialog as the sender.
			this.сервер.сохранитьКонфигурациюСистемную(this, EventArgs.Empty);
		}

		void button_Обновить_Click(object sender, System.EventArgs e)
		{
			// A new descriptor is built so the grid shows current server values rather than the
			// cached object.
			propertyGrid.SelectedObject = new ОписательСервераДляОТК(сервер);
		}
	}
}
