/*
 * Shows a server's disks in a list with a status icon and a total/free column, and on request
 * opens a detailed disk dialog. Each refresh subscribes the disk-info handler and asks the server
 * for extended info. The handler removes itself on the reply, moves to the UI thread, and then
 * either fills the list or, if the Advanced button set the flag, opens the detail dialog with the
 * last Areca reply. Icons with a SMART warning overlay are built on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using packetParser;
using ВидеоКлиент.Imp;
using CommonControls.Dialogs;
using Clients;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ВинтыРасширенныйViewer : ВинтыViewerBase
	{
		const int ДискРаботаетImgIndex = 0;
		const int ДискОстановленImgIndex = 1;
		const int ДискПроверяетсяImgIndex = 2;
		const int ДискНеизвImgIndex = 3;
		const int ДискСъёмныйImgIndex = 4;
		const int ПредупреждениеSMART = 5;

		/// <summary>
		/// Maps a status to an image index. Statuses 0–4 are plain; 5–9 are the same statuses with
		/// a SMART warning. Entries 5–9 start at -1 until their composite icon is built.
		/// </summary>
		int[] imageIndexTranslateTable = new int[10];

		private readonly bool showOtk;

		/// <summary>
		/// Set by the Advanced button. The next disk reply opens the detail dialog and clears the
		/// flag; any reply without the flag refills the list.
		/// </summary>
		private bool будемПоказыватьПодробныйСписок;
		protected Button button_Advanced;
		protected ColumnHeader columnHeader_Носитель;
		private ColumnHeader columnHeader_Размер;
		protected SafeListView винты;
		private ImageList imageList;
		private РасширеннаяИнфаОВинтахДиалог диалог;
		/// <summary>
		/// Last Areca reply; passed to a newly built detail dialog and pushed into one already
		/// open.
		/// </summary>
		private ArecaInfo arecaInfo;

		protected ВинтыРасширенныйViewer(IДиалогManager диалогManager, ВидеоКлиент.Imp.IШтукаСВинтами сервер, ISynchronizeInvoke synchronizeInvoke, bool showOtk)
			:
			base(диалогManager, synchronizeInvoke)
		{
			// The table and the controls are set up before Bind subscribes the reply handler,
			// which uses both.
			this.showOtk = showOtk;

			InitImageIndexTranslateTable();
			
			InitializeComponent();

			Bind(сервер);
		}

		public ВинтыРасширенныйViewer(ВидеоКлиент.Imp.IШтукаСВинтами сервер,
		    IДиалогManager диалогManager, ISynchronizeInvoke synchronizeInvoke, bool showOtk)
			:
			this(диалогManager, сервер, synchronizeInvoke, showOtk)
		{
			обновитьСписок();

		}

		public ВинтыРасширенныйViewer(ВидеоКлиент.Imp.IШтукаСВинтами сервер, int староеЗначение,
		    IДиалогManager диалогManager, ISynchronizeInvoke synchronizeInvoke, bool showOtk)
			:
			this(диалогManager, сервер, synchronizeInvoke, showOtk)
		{
			обновитьСписок(староеЗначение);
		}

		public override void Bind(ВидеоКлиент.Imp.IШтукаСВинтами server)
		{
			base.Bind(server);

			server.ПолучилиИнформациюОНосителях += сервер_ПолучилиИнформациюОНосителях;
			server.ПолучилиИнформациюОбAreca += сервер_ПолучилиИнформациюОбAreca;

			if (диалог != null)
			{
				// оно может быть, если мы делаем rebind
				диалогManager.закрытьДиалог();
				диалог = null;
			}
		}

		public override void UnBind()
		{
			if (сервер != null)
			{
				сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
				сервер.ПолучилиИнформациюОбAreca -= сервер_ПолучилиИнформациюОбAreca;
			}

			base.UnBind();
		}

		private void InitImageIndexTranslateTable()
		{
			for (int i = 0; i < imageIndexTranslateTable.Length; i++)
				imageIndexTranslateTable[i] = i < 5 ? i : -1;
		}

		protected override void обновитьСписок(ВинтыViewerBase.АнализаторСтарогоЗначенияBase анализатор)
		{
			винты.Items.Clear();

			будемПоказыватьПодробныйСписок = false;
			// The disk handler removes itself after a reply, so it is subscribed again (once: Bind
			// subscribes it before the first request).
			сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
			сервер.ПолучилиИнформациюОНосителях += сервер_ПолучилиИнформациюОНосителях;
			сервер.получитьРасширеннуюИнформацию();
		}

		private void заполнитьСписок(List<packetParser.DiskInfo> info)
		{
			try
			{
				винты.Items.Clear();
			}
			catch
			{
			}

			foreach (DiskInfo di in info)
			{
				int status;
				// Checks run in priority order: removable, stopped, negative check or format flag,
				// enabled, otherwise unknown. A removable disk that is also stopped shows as
				// removable.
				if (di.IsRemovable != 0)
					status = ДискСъёмныйImgIndex;
				else if (di.Stopped != 0)
					status = ДискОстановленImgIndex;
				else if (di.WasChecked < 0 || di.WasFormatted < 0)
					status = ДискПроверяетсяImgIndex;
				else if (di.Enabled != 0)
					status = ДискРаботаетImgIndex;
				else
					status = ДискНеизвImgIndex;

				// A negative SMART status moves the status into the warning range, e.g. a stopped
				// disk (1) becomes 6.
				if (di.SMARTStatus < 0)
					status += 5;

				int imgID = imageIndexTranslateTable[status];

				try
				{
					// The first use of a warning status builds its icon and stores the index, e.g.
					// status 6 lays image 5 over image 1. On failure the row gets -1 but the table
					// keeps -1, so the build is retried for the next such row.
					if (imgID < 0)
						imgID = imageIndexTranslateTable[status] = создатьИконкуСоЗначкомSMART(status - 5);
				}
				catch
				{
					// ArgumentException может лететь из-за того что imageList неуправляемая гавнина!
					imgID = -1;
				}

				// Multiplies by 1.048576, divides by 1000 and truncates, so 953870 gives 1000.
				// PadLeft only pads values under three digits.
				uint total = (uint)(di.TotalSpace * 1.048576d/1e3d);
				uint free = (uint)(di.FreeSpace * 1.048576d/1e3d);

				// Only the first word of the model is shown, after leading spaces are dropped.
				var item = new ListViewItem(di.Model.TrimStart(' ').Split(' ')[0], imgID);
				item.SubItems.Add(total.ToString().PadLeft(3, ' ') + " / " + free.ToString().PadLeft(3, ' '));
				
				винты.Items.Add(item);
			}

			// Если у нас полоса прокрутки - то надо увеличить размер чтобы не
			// было её
			try
			{
				// Grows the control by 10 pixels while the list's window style still has a
				// vertical scrollbar, at most 100 times (1000 pixels).
				for (int retries = 0; retries < 100 && (GetWindowLong(винты.Handle, GWL_STYLE) &
					WS_VSCROLL) != 0; retries++)
					Height += 10;
			}
			catch (Exception)
			{
				// может на Win98 второй не будет работать
				// на восьмой не пашет
			}
		}

		private int создатьИконкуСоЗначкомSMART(int состояние)
		{
			// Copies the plain icon, draws the warning image over it and appends the copy. Its
			// index is then the image list's last one.
			System.Drawing.Image im = (System.Drawing.Image)imageList.Images[состояние].Clone();
			using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(im))
			{
				gr.DrawImage(imageList.Images[ПредупреждениеSMART], 0, 0);
				imageList.Images.Add(im);
			}
			return imageList.Images.Count - 1;
		}

		#region Методы генерируемые дизайнером
		/// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ВинтыРасширенныйViewer));
			this.button_Advanced = new System.Windows.Forms.Button();
			this.винты = new SafeListView();
			this.columnHeader_Носитель = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_Размер = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panel_Подложка.SuspendLayout();
			this.button_OK.Name = "button_OK";
			this.label_Text.Name = "label_Text";
			this.panel_Подложка.Controls.Add(this.button_Advanced);
			this.panel_Подложка.Controls.Add(this.винты);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Controls.SetChildIndex(this.label_Text, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_OK, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.винты, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_Advanced, 0);
			// 
			// button_Advanced
			// 
			this.button_Advanced.Anchor =
			    ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			                                           | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Advanced.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Advanced.Location = new System.Drawing.Point(5, 40);
			this.button_Advanced.Name = "button_Advanced";
			this.button_Advanced.Size = new System.Drawing.Size(210, 23);
			this.button_Advanced.TabIndex = 5;
			this.button_Advanced.Text = "Дополнительно";
			this.button_Advanced.Click += new System.EventHandler(this.button_Advanced_Click);
			// 
			// винты
			// 
			this.винты.Anchor =
			    ((System.Windows.Forms.AnchorStyles)
			     ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			        | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.винты.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			                                                                    	this.columnHeader_Носитель,
			                                                                    	this.columnHeader_Размер
			                                                                    });
			this.винты.FullRowSelect = true;
			this.винты.GridLines = true;
			this.винты.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.винты.Location = new System.Drawing.Point(3, 64);
			this.винты.Name = "винты";
			this.винты.Size = new System.Drawing.Size(214, 80);
			this.винты.SmallImageList = this.imageList;
			this.винты.TabIndex = 4;
			this.винты.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader_Носитель
			// 
			this.columnHeader_Носитель.Text = "Носитель";
			this.columnHeader_Носитель.Width = 106;
			// 
			// columnHeader_Размер
			// 
			this.columnHeader_Размер.Text = "Всего/Свободно";
			this.columnHeader_Размер.Width = 102;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ВинтыРасширенныйViewer
			// 
			this.Name = "ВинтыРасширенныйViewer";
			this.panel_Подложка.ResumeLayout(false);
		}
		#endregion Методы генерируемые дизайнером

		private void button_Advanced_Click(object sender, EventArgs e)
		{
			// With this flag set, the next disk reply opens the detailed dialog instead of
			// refilling the list. Both handlers remove themselves after one reply, so they have to
			// be subscribed again here (the disk one once: a list request may still wait for its reply).
			будемПоказыватьПодробныйСписок = true;

			сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
			сервер.ПолучилиИнформациюОНосителях += сервер_ПолучилиИнформациюОНосителях;
			сервер.ПолучилиИнформациюОбAreca += сервер_ПолучилиИнформациюОбAreca;
			сервер.получитьРасширеннуюИнформацию();
		}

		public override bool Закрыть()
		{
			if (сервер != null)
			{
				сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
				сервер.ПолучилиИнформациюОбAreca -= сервер_ПолучилиИнформациюОбAreca;
			}
			// the details go with the list: their continuation needs the list's server, which the close lets go
			if (диалог != null)
				диалогManager.закрытьДиалог();
			return base.Закрыть();
		}

		private void сервер_ПолучилиИнформациюОбAreca(TControlClient sender, ArecaInfo arecaInfo)
		{
			// отписались раньше чтобы не было race в случае если данные пришли очень быстро.
			сервер.ПолучилиИнформациюОбAreca -= сервер_ПолучилиИнформациюОбAreca;

			this.arecaInfo = arecaInfo;
			if (диалог != null)
				диалог.ArecaInfo = arecaInfo;
		}

		private void сервер_ПолучилиИнформациюОНосителях(TControlClient sender, List<packetParser.DiskInfo> info)
		{
			// Replies may arrive on another thread, so the handler reposts itself to the UI thread
			// and does all its work there.
			if (synchronizeInvoke.InvokeRequired)
				synchronizeInvoke.BeginInvoke(new сервер_ПолучилиИнформациюОНосителяхInvoke(сервер_ПолучилиИнформациюОНосителях), new object[] { sender, info });
			else
			{
				// Removed so each request is handled once; обновитьСписок and the Advanced button
				// subscribe it again.
				сервер.ПолучилиИнформациюОНосителях -= сервер_ПолучилиИнформациюОНосителях;
			
				if (будемПоказыватьПодробныйСписок)
				{
					// one reply opens the details; a reply after it (to the list's own request) fills the list
					будемПоказыватьПодробныйСписок = false;
					// The listener is told about this dialog, and told null again in the
					// continuation.
					диалог = new РасширеннаяИнфаОВинтахДиалог(this.сервер, arecaInfo, showOtk);
					if (this.сервер.ОтпалВинтListener != null)
						this.сервер.ОтпалВинтListener.показываемДиалог(диалог);

					диалогManager.показатьДиалог(диалог, расширеннаяИнфаОВинтахПродолжение);
				}
				else
					заполнитьСписок(info);
			}
		}

		/// <summary>
		/// Runs when the detail dialog ends. It forgets the dialog so that Bind and Закрыть do not
		/// close it a second time.
		/// </summary>
		private void расширеннаяИнфаОВинтахПродолжение(IДиалог sender,
		                                               IДиалогManager диалогManager)
		{
			if (this.сервер.ОтпалВинтListener != null)
				this.сервер.ОтпалВинтListener.показываемДиалог(null);
			диалогManager.закрытьДиалог();
			диалог = null;
		}

		private delegate void сервер_ПолучилиИнформациюОНосителяхInvoke(TControlClient sender, List<packetParser.DiskInfo> info);
	}
}
