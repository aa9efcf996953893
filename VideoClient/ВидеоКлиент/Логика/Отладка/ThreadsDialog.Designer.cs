namespace ВидеоКлиент.Логика.Отладка {
	partial class ThreadsDialog {
		#region Код, автоматически созданный конструктором компонентов

		/// <summary> 
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreadsDialog));
			this.panel_Подложка = new System.Windows.Forms.Panel();
			this.button_GetIDs = new System.Windows.Forms.Button();
			this.button_Refresh = new System.Windows.Forms.Button();
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeader_ID = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader_ManagedID = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader_Name = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader_Priority = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader_State = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader_Flags = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.button_Закрыть = new System.Windows.Forms.Button();
			this.label_Text = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.button_RemoveDead = new System.Windows.Forms.Button();
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
			this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_Подложка.Controls.Add(this.button_RemoveDead);
			this.panel_Подложка.Controls.Add(this.button_GetIDs);
			this.panel_Подложка.Controls.Add(this.button_Refresh);
			this.panel_Подложка.Controls.Add(this.listView);
			this.panel_Подложка.Controls.Add(this.button_Закрыть);
			this.panel_Подложка.Controls.Add(this.label_Text);
			this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = new System.Drawing.Size(752, 482);
			this.panel_Подложка.TabIndex = 4;
			// 
			// button_GetIDs
			// 
			this.button_GetIDs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_GetIDs.Location = new System.Drawing.Point(543, 445);
			this.button_GetIDs.Name = "button_GetIDs";
			this.button_GetIDs.Size = new System.Drawing.Size(108, 23);
			this.button_GetIDs.TabIndex = 7;
			this.button_GetIDs.Text = "Получить OS ID";
			this.button_GetIDs.UseVisualStyleBackColor = true;
			this.button_GetIDs.Click += new System.EventHandler(this.button_GetIDs_Click);
			// 
			// button_Refresh
			// 
			this.button_Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Refresh.Location = new System.Drawing.Point(670, 445);
			this.button_Refresh.Name = "button_Refresh";
			this.button_Refresh.Size = new System.Drawing.Size(75, 23);
			this.button_Refresh.TabIndex = 6;
			this.button_Refresh.Text = "Обновить";
			this.button_Refresh.UseVisualStyleBackColor = true;
			this.button_Refresh.Click += new System.EventHandler(this.button_Refresh_Click);
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_ID,
            this.columnHeader_ManagedID,
            this.columnHeader_Name,
            this.columnHeader_Priority,
            this.columnHeader_State,
            this.columnHeader_Flags});
			this.listView.FullRowSelect = true;
			this.listView.Location = new System.Drawing.Point(3, 44);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(742, 395);
			this.listView.TabIndex = 5;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader_ID
			// 
			this.columnHeader_ID.Text = "ID";
			this.columnHeader_ID.Width = 50;
			// 
			// columnHeader_ManagedID
			// 
			this.columnHeader_ManagedID.Text = "ManagedID";
			this.columnHeader_ManagedID.Width = 102;
			// 
			// columnHeader_Name
			// 
			this.columnHeader_Name.Text = "Название";
			this.columnHeader_Name.Width = 200;
			// 
			// columnHeader_Priority
			// 
			this.columnHeader_Priority.Text = "Приоритет";
			this.columnHeader_Priority.Width = 127;
			// 
			// columnHeader_State
			// 
			this.columnHeader_State.Text = "Состояние";
			this.columnHeader_State.Width = 137;
			// 
			// columnHeader_Flags
			// 
			this.columnHeader_Flags.Text = "Flags";
			this.columnHeader_Flags.Width = 101;
			// 
			// button_Закрыть
			// 
			this.button_Закрыть.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Закрыть.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_Закрыть.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.button_Закрыть.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_Закрыть.Location = new System.Drawing.Point(725, 0);
			this.button_Закрыть.Name = "button_Закрыть";
			this.button_Закрыть.Size = new System.Drawing.Size(20, 20);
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
			this.label_Text.Size = new System.Drawing.Size(720, 16);
			this.label_Text.TabIndex = 4;
			this.label_Text.Text = "Потоки";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			// 
			// button_RemoveDead
			// 
			this.button_RemoveDead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_RemoveDead.Location = new System.Drawing.Point(419, 445);
			this.button_RemoveDead.Name = "button_RemoveDead";
			this.button_RemoveDead.Size = new System.Drawing.Size(108, 23);
			this.button_RemoveDead.TabIndex = 8;
			this.button_RemoveDead.Text = "Убрать мёртвые";
			this.button_RemoveDead.UseVisualStyleBackColor = true;
			this.button_RemoveDead.Click += new System.EventHandler(this.button_RemoveDead_Click);
			// 
			// ThreadsDialog
			// 
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ThreadsDialog";
			this.Size = new System.Drawing.Size(752, 482);
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.Button button_Закрыть;
		private System.Windows.Forms.Label label_Text;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ColumnHeader columnHeader_ID;
		private System.Windows.Forms.ColumnHeader columnHeader_Name;
		private System.Windows.Forms.ColumnHeader columnHeader_Priority;
		private System.Windows.Forms.Button button_Refresh;
		private System.Windows.Forms.ColumnHeader columnHeader_Flags;
		private System.Windows.Forms.ColumnHeader columnHeader_State;
		private System.Windows.Forms.ColumnHeader columnHeader_ManagedID;
		private System.Windows.Forms.Button button_GetIDs;
		private System.Windows.Forms.Button button_RemoveDead;
	}
}
