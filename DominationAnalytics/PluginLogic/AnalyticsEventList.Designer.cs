using ListViewEx;

namespace DominationAnalytics.PluginLogic
{
    partial class AnalyticsEventList
    {
        private ListViewEx.ColumnHeaderEx columnHeaderEx_ServerName;
        private ListViewEx.ColumnHeaderEx columnHeaderEx_CamName;
        private ListViewEx.ColumnHeaderEx columnHeaderEx_Time;
        private ListViewEx.ColumnHeaderEx columnHeaderEx_Desc;
        private ListViewEx.ColumnHeaderEx columnHeaderEx_Lvl;
        private ListViewEx.ListViewEx listView;

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.listView = new ListViewEx.ListViewEx();
            this.columnHeaderEx_ServerName = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_CamName = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_Time = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_Desc = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx_Lvl = new ListViewEx.ColumnHeaderEx();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_ServerName,
            this.columnHeaderEx_CamName,
            this.columnHeaderEx_Time,
            this.columnHeaderEx_Desc,
            this.columnHeaderEx_Lvl});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(177, 140);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderEx_ServerName
            // 
            this.columnHeaderEx_ServerName.PropertyName = "ServerName";
            this.columnHeaderEx_ServerName.Text = "Сервер";
            this.columnHeaderEx_ServerName.ToolTipText = "Имя сервера";
            this.columnHeaderEx_ServerName.Width = 150;
            // 
            // columnHeaderEx_CamName
            // 
            this.columnHeaderEx_CamName.PropertyName = "CamName";
            this.columnHeaderEx_CamName.Text = "Камера";
            this.columnHeaderEx_CamName.ToolTipText = "Имя камеры";
            this.columnHeaderEx_CamName.Width = 150;
            // 
            // columnHeaderEx_Time
            // 
            this.columnHeaderEx_Time.PropertyName = "Time";
            this.columnHeaderEx_Time.Text = "Время";
            this.columnHeaderEx_Time.ToolTipText = "Время события";
            this.columnHeaderEx_Time.Width = 150;
            // 
            // columnHeaderEx_Desc
            // 
            this.columnHeaderEx_Desc.PropertyName = "Desc";
            this.columnHeaderEx_Desc.Text = "Описание";
            this.columnHeaderEx_Desc.ToolTipText = "Описание события";
            this.columnHeaderEx_Desc.Width = 300;
            // 
            // columnHeaderEx_Lvl
            // 
            this.columnHeaderEx_Lvl.PropertyName = "Level";
            this.columnHeaderEx_Lvl.Text = "Уровень";
            this.columnHeaderEx_Lvl.ToolTipText = "Уровень (0 или 1)";
            this.columnHeaderEx_Lvl.Width = -2;
            // 
            // AnalyticsEventList
            // 
            this.Controls.Add(this.listView);
            this.Name = "AnalyticsEventList";
            this.Size = new System.Drawing.Size(177, 140);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
