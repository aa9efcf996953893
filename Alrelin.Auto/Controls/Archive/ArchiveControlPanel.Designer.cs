using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.BaseControls;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net;

namespace Alrelin.Auto.Controls.Archive
{
    public partial class ArchiveControlPanel : UserControl
    {
        #region Перегрузки
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Код, созданный конструктором компонентов
        void InitializeComponent()
        {
            components = new Container();
            ResourceManager resources = new ResourceManager(typeof(ArchiveControlPanel));
            panelMain = new Panel(); //Панель с настройками
            groupBoxChannel = new GroupBox();
            panelChannelNames = new Panel();
            labelWarning = new Label();
            panelEvents = new Panel();
            groupBox4 = new GroupBox();
            groupBox5 = new GroupBox();
            buttonDBToPl = new Button();
            labelInfoDB = new Label();
            buttonTimeTkDB = new Button();
            buttonTimeT0DB = new Button();
            groupBox3 = new GroupBox();
            panelDTk = new Panel();
            groupBox1 = new GroupBox();
            panelDT0 = new Panel();
            buttonStart = new Button();
            groupBox2 = new GroupBox();
            buttonPlToDB = new Button();
            labelInfo = new Label();
            buttonTimeK = new Button();
            buttonTime0 = new Button();
            progressBar = new ProgressBar();
            toolTip1 = new ToolTip(components);
            panelMain.SuspendLayout();
            groupBoxChannel.SuspendLayout();
            groupBox4.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // panelMain
            // 
            panelMain.BorderStyle = BorderStyle.Fixed3D;
            panelMain.Controls.Add(groupBoxChannel);
            panelMain.Controls.Add(panelEvents);
            panelMain.Controls.Add(groupBox4);
            panelMain.Controls.Add(progressBar);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(872, 312);
            panelMain.TabIndex = 1;
            // 
            // groupBoxChannel
            // 
            groupBoxChannel.Controls.Add(panelChannelNames);
            groupBoxChannel.Controls.Add(labelWarning);
            groupBoxChannel.Location = new Point(528, 48);
            groupBoxChannel.Name = "groupBoxChannel";
            groupBoxChannel.Size = new Size(280, 192);
            groupBoxChannel.TabIndex = 73;
            groupBoxChannel.TabStop = false;
            groupBoxChannel.Text = "Каналы";
            // 
            // panelChannelNames
            // 
            panelChannelNames.Location = new Point(8, 24);
            panelChannelNames.Name = "panelChannelNames";
            panelChannelNames.Size = new Size(264, 88);
            panelChannelNames.TabIndex = 72;
            // 
            // labelWarning
            // 
            labelWarning.Location = new Point(16, 122);
            labelWarning.Name = "labelWarning";
            labelWarning.Size = new Size(248, 64);
            labelWarning.TabIndex = 8;
            labelWarning.Text = "Предупреждение: Зафиксированные события, после изменения соответствующего им канала, будут привязаны к некорректной камере";
            // 
            // panelEvents
            // 
            panelEvents.BorderStyle = BorderStyle.Fixed3D;
            panelEvents.Dock = DockStyle.Top;
            panelEvents.Location = new Point(0, 0);
            panelEvents.Name = "panelEvents";
            panelEvents.Size = new Size(868, 44);
            panelEvents.TabIndex = 71;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(groupBox5);
            groupBox4.Controls.Add(groupBox3);
            groupBox4.Controls.Add(groupBox1);
            groupBox4.Controls.Add(buttonStart);
            groupBox4.Controls.Add(groupBox2);
            groupBox4.Location = new Point(8, 48);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new Size(512, 224);
            groupBox4.TabIndex = 70;
            groupBox4.TabStop = false;
            groupBox4.Text = "Распознавание";
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(buttonDBToPl);
            groupBox5.Controls.Add(labelInfoDB);
            groupBox5.Controls.Add(buttonTimeTkDB);
            groupBox5.Controls.Add(buttonTimeT0DB);
            groupBox5.Location = new Point(165, 102);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new Size(184, 80);
            groupBox5.TabIndex = 70;
            groupBox5.TabStop = false;
            groupBox5.Text = "Время базы данных";
            // 
            // buttonDBToPl
            // 
            buttonDBToPl.Font = new Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            buttonDBToPl.Image = ((Image)(resources.GetObject("buttonDBToPl.Image")));
            buttonDBToPl.Location = new Point(66, 50);
            buttonDBToPl.Name = "buttonDBToPl";
            buttonDBToPl.Size = new Size(56, 23);
            buttonDBToPl.TabIndex = 66;
            buttonDBToPl.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonDBToPl, "Установить время плеера равным времени базы данных");
            buttonDBToPl.Click += buttonDBToPl_Click;
            // 
            // labelInfoDB
            // 
            labelInfoDB.Font = new Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelInfoDB.Location = new Point(8, 16);
            labelInfoDB.Name = "labelInfoDB";
            labelInfoDB.Size = new Size(168, 28);
            labelInfoDB.TabIndex = 65;
            labelInfoDB.TextAlign = ContentAlignment.TopCenter;
            // 
            // buttonTimeTkDB
            // 
            buttonTimeTkDB.Font = new Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            buttonTimeTkDB.Image = ((Image)(resources.GetObject("buttonTimeTkDB.Image")));
            buttonTimeTkDB.Location = new Point(122, 50);
            buttonTimeTkDB.Name = "buttonTimeTkDB";
            buttonTimeTkDB.Size = new Size(56, 23);
            buttonTimeTkDB.TabIndex = 64;
            buttonTimeTkDB.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonTimeTkDB, "Установить время базы данных как конечное время распознавания");
            buttonTimeTkDB.Click += buttonTimeK_Click;
            // 
            // buttonTimeT0DB
            // 
            buttonTimeT0DB.Font = new Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            buttonTimeT0DB.Image = ((Image)(resources.GetObject("buttonTimeT0DB.Image")));
            buttonTimeT0DB.Location = new Point(10, 50);
            buttonTimeT0DB.Name = "buttonTimeT0DB";
            buttonTimeT0DB.Size = new Size(56, 23);
            buttonTimeT0DB.TabIndex = 63;
            buttonTimeT0DB.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonTimeT0DB, "Установить время базы данных как начальное время распознавания");
            buttonTimeT0DB.Click += buttonTime0_Click;
            //
            // groupBox3
            // 
            groupBox3.Controls.Add(panelDTk);
            groupBox3.Location = new Point(352, 63);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(152, 80);
            groupBox3.TabIndex = 69;
            groupBox3.TabStop = false;
            groupBox3.Text = "Конечное время";
            // 
            // panelDTk
            // 
            panelDTk.Location = new Point(16, 22);
            panelDTk.Name = "panelDTk";
            panelDTk.Size = new Size(120, 48);
            panelDTk.TabIndex = 58;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(panelDT0);
            groupBox1.Location = new Point(8, 63);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(152, 80);
            groupBox1.TabIndex = 67;
            groupBox1.TabStop = false;
            groupBox1.Text = "Начальное время";
            // 
            // panelDT0
            // 
            panelDT0.Location = new Point(16, 22);
            panelDT0.Name = "panelDT0";
            panelDT0.Size = new Size(120, 48);
            panelDT0.TabIndex = 57;
            // 
            // buttonStart
            // 
            buttonStart.Location = new Point(178, 192);
            buttonStart.Name = "buttonStart";
            buttonStart.Size = new Size(160, 23);
            buttonStart.TabIndex = 61;
            buttonStart.Text = TEXT_START;
            buttonStart.Click += buttonChangeMode_Click;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(buttonPlToDB);
            groupBox2.Controls.Add(labelInfo);
            groupBox2.Controls.Add(buttonTimeK);
            groupBox2.Controls.Add(buttonTime0);
            groupBox2.Location = new Point(165, 16);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(184, 80);
            groupBox2.TabIndex = 68;
            groupBox2.TabStop = false;
            groupBox2.Text = "Время плеера";
            // 
            // buttonPlToDB
            // 
            buttonPlToDB.Font = new Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            buttonPlToDB.Image = ((Image)(resources.GetObject("buttonPlToDB.Image")));
            buttonPlToDB.Location = new Point(66, 50);
            buttonPlToDB.Name = "buttonPlToDB";
            buttonPlToDB.Size = new Size(56, 23);
            buttonPlToDB.TabIndex = 66;
            buttonPlToDB.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonPlToDB, "Установить время базы данных равным времени плеера");
            buttonPlToDB.Click += buttonPlToDB_Click;
            // 
            // labelInfo
            // 
            labelInfo.Font = new Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            labelInfo.Location = new Point(8, 16);
            labelInfo.Name = "labelInfo";
            labelInfo.Size = new Size(168, 28);
            labelInfo.TabIndex = 65;
            labelInfo.TextAlign = ContentAlignment.TopCenter;
            // 
            // buttonTimeK
            // 
            buttonTimeK.Font = new Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            buttonTimeK.Image = ((Image)(resources.GetObject("buttonTimeK.Image")));
            buttonTimeK.Location = new Point(122, 50);
            buttonTimeK.Name = "buttonTimeK";
            buttonTimeK.Size = new Size(56, 23);
            buttonTimeK.TabIndex = 64;
            buttonTimeK.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonTimeK, "Установить текущее время плеера как конечное время распознавания");
            buttonTimeK.Click += buttonTimeK_Click;
            // 
            // buttonTime0
            // 
            buttonTime0.Font = new Font("Symbol", 8.25f);
            buttonTime0.Image = ((Image)(resources.GetObject("buttonTime0.Image")));
            buttonTime0.Location = new Point(10, 50);
            buttonTime0.Name = "buttonTime0";
            buttonTime0.Size = new Size(56, 23);
            buttonTime0.TabIndex = 63;
            buttonTime0.TextAlign = ContentAlignment.TopCenter;
            toolTip1.SetToolTip(buttonTime0, "Установить текущее время плеера как начальное время распознавания");
            buttonTime0.Click += buttonTime0_Click;
            // 
            // progressBar
            // 
            progressBar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)
                                                 | AnchorStyles.Right));
            progressBar.Location = new Point(8, 280);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(856, 23);
            progressBar.TabIndex = 62;
            //
            // Control
            //
            Controls.Add(panelMain);
            Name = "ArchiveControlPanel";
            Size = new Size(872, 312);
            panelMain.ResumeLayout(false);
            groupBoxChannel.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            groupBox5.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        private Panel panelMain;
        //Панель с конфигурацией и управлением условий распознавания
        private Panel panelDT0;
        private Panel panelDTk;
        private ProgressBar progressBar;
        private Button buttonStart;
        private Button buttonTime0;
        private Button buttonTimeK;
        private Label labelInfo;
        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Panel panelEvents;
        private GroupBox groupBox5;
        private Button buttonTimeTkDB;
        private Button buttonTimeT0DB;
        private Label labelInfoDB;
        private Button buttonDBToPl;
        private Button buttonPlToDB;
        private ToolTip toolTip1;
        private Label labelWarning;
        private Panel panelChannelNames;
        private GroupBox groupBoxChannel;
        private DateTimeControl Tk;
        private DateTimeControl T0;
        private EventsPanel _eventsBar;
    }
}
