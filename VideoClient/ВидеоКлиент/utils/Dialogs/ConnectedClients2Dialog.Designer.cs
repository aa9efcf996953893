namespace ВидеоКлиент.utils.Dialogs
{
    partial class ConnectedClients2Dialog
    {
        private System.Windows.Forms.ColumnHeader columnHeader_ConnectedInterface;
        private System.Windows.Forms.ColumnHeader columnHeader_Notifications;

        private void InitializeComponent()
        {
            this.columnHeader_ConnectedInterface = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Notifications = new System.Windows.Forms.ColumnHeader();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.Size = new System.Drawing.Size(419, 256);
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_ConnectedInterface,
            this.columnHeader_Notifications});
            this.listView.Size = new System.Drawing.Size(411, 166);
            // 
            // columnHeader_UserName
            // 
            this.columnHeader_UserName.Width = 43;
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(394, 1);
            this.button_OK.Size = new System.Drawing.Size(18, 18);
            // 
            // label_Text
            // 
            this.label_Text.Size = new System.Drawing.Size(390, 28);
            // 
            // button_Refresh
            // 
            this.button_Refresh.Location = new System.Drawing.Point(305, 220);
            // 
            // columnHeader_ConnectedInterface
            // 
            this.columnHeader_ConnectedInterface.Text = "Интерфейс";
            this.columnHeader_ConnectedInterface.Width = 163;
            // 
            // columnHeader_Notifications
            // 
            this.columnHeader_Notifications.Text = "Уведомления";
            this.columnHeader_Notifications.Width = 100;
            // 
            // ConnectedClients2Dialog
            // 
            this.Name = "ConnectedClients2Dialog";
            this.Size = new System.Drawing.Size(419, 256);
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
