using System.Windows.Forms;
using System.Drawing;
using Alrelin.Common.Video;
using System;

namespace Alrelin.Auto.Controls {
    
    partial class RecognizerControlBase {
        private Panel panelMain;

        private System.Windows.Forms.CheckBox CheckBoxNumberplateSize128x32;
        private System.Windows.Forms.CheckBox CheckBoxNumberplateSize96x24;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.HScrollBar hScrollBarrZonethreshold;
        private System.Windows.Forms.HScrollBar hScrollBarObjectthreshold;
        private System.Windows.Forms.Label labelZonethreshold;
        private System.Windows.Forms.Label labelObjectthreshold;
        private System.Windows.Forms.HScrollBar hScrollBarHorizontthreshold;
        private System.Windows.Forms.HScrollBar hScrollBarVerticalthreshold;
        private System.Windows.Forms.HScrollBar hScrollBarBinarizationlevel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.HScrollBar hScrollBarMinPlateW;
        private System.Windows.Forms.HScrollBar hScrollBarMaxPlateW;
        private System.Windows.Forms.TextBox textBoxZT;
        private System.Windows.Forms.TextBox textBoxOT;
        private System.Windows.Forms.TextBox textBoxHT;
        private System.Windows.Forms.TextBox textBoxVT;
        private System.Windows.Forms.TextBox textBoxBL;
        private System.Windows.Forms.TextBox textBoxMPW;
        private System.Windows.Forms.TextBox textBoxMxPW;
        private System.Windows.Forms.GroupBox GBParameters;
        protected Panel panelI;

        private TextBox textBoxQuality;
        private Panel panelAdj;

        private Panel panelImage;
        private DebugPictureBox pictureBoxCarN;
		
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxFps;
        private System.Windows.Forms.HScrollBar hScrollBarFPS;
        private System.Windows.Forms.Button buttonShowAdditionalOpt;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelHint;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxAngle;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxSymbolHeight;
        private System.Windows.Forms.Label labelImageSize;
        private Domination.IImageDispatcher6 _imageDisp;
        private Alrelin.DominationWrapper.ISubscriber _subscr;

        private System.Windows.Forms.CheckBox CheckBoxNumberplateSize192x48;
        private VideoPanelBase _videoPanel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.HScrollBar hScrollBarRecInterval;
		private System.Windows.Forms.TextBox textBoxRecInterval;
		private System.Windows.Forms.Label labelRecInterval;
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelImage = new System.Windows.Forms.Panel();
            this.panelI = new System.Windows.Forms.Panel();
            this.panelAdj = new System.Windows.Forms.Panel();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.textBoxSymbolHeight = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxAngle = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.pictureBoxCarN = new DebugPictureBox();
            this.label9 = new System.Windows.Forms.Label();
            this.GBParameters = new System.Windows.Forms.GroupBox();
            this.labelRecInterval = new System.Windows.Forms.Label();
            this.textBoxRecInterval = new System.Windows.Forms.TextBox();
            this.hScrollBarRecInterval = new System.Windows.Forms.HScrollBar();
            this.labelImageSize = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxOT = new System.Windows.Forms.TextBox();
            this.textBoxZT = new System.Windows.Forms.TextBox();
            this.hScrollBarrZonethreshold = new System.Windows.Forms.HScrollBar();
            this.labelZonethreshold = new System.Windows.Forms.Label();
            this.hScrollBarObjectthreshold = new System.Windows.Forms.HScrollBar();
            this.labelObjectthreshold = new System.Windows.Forms.Label();
            this.textBoxFps = new System.Windows.Forms.TextBox();
            this.hScrollBarFPS = new System.Windows.Forms.HScrollBar();
            this.textBoxMxPW = new System.Windows.Forms.TextBox();
            this.hScrollBarVerticalthreshold = new System.Windows.Forms.HScrollBar();
            this.hScrollBarMinPlateW = new System.Windows.Forms.HScrollBar();
            this.textBoxBL = new System.Windows.Forms.TextBox();
            this.textBoxVT = new System.Windows.Forms.TextBox();
            this.textBoxMPW = new System.Windows.Forms.TextBox();
            this.hScrollBarHorizontthreshold = new System.Windows.Forms.HScrollBar();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxHT = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.hScrollBarBinarizationlevel = new System.Windows.Forms.HScrollBar();
            this.label5 = new System.Windows.Forms.Label();
            this.hScrollBarMaxPlateW = new System.Windows.Forms.HScrollBar();
            this.label2 = new System.Windows.Forms.Label();
            this.CheckBoxNumberplateSize128x32 = new System.Windows.Forms.CheckBox();
            this.CheckBoxNumberplateSize96x24 = new System.Windows.Forms.CheckBox();
            this.CheckBoxNumberplateSize192x48 = new System.Windows.Forms.CheckBox();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonShowAdditionalOpt = new System.Windows.Forms.Button();
            this.labelHint = new System.Windows.Forms.Label();
            this.textBoxQuality = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelMain.SuspendLayout();
            this.panelImage.SuspendLayout();
            this.panelAdj.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCarN)).BeginInit();
            this.GBParameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelImage);
            this.panelMain.Controls.Add(this.panelAdj);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(912, 800);
            this.panelMain.TabIndex = 27;
            // 
            // panelImage
            // 
            this.panelImage.Controls.Add(this.panelI);
            this.panelImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelImage.Location = new System.Drawing.Point(208, 0);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(704, 800);
            this.panelImage.TabIndex = 75;
            // 
            // panelI
            // 
            this.panelI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelI.Location = new System.Drawing.Point(0, 0);
            this.panelI.Name = "panelI";
            this.panelI.Size = new System.Drawing.Size(704, 800);
            this.panelI.TabIndex = 0;
            // 
            // panelAdj
            // 
            this.panelAdj.Controls.Add(this.groupBox);
            this.panelAdj.Controls.Add(this.GBParameters);
            this.panelAdj.Controls.Add(this.buttonShowAdditionalOpt);
            this.panelAdj.Controls.Add(this.labelHint);
            this.panelAdj.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelAdj.Location = new System.Drawing.Point(0, 0);
            this.panelAdj.Name = "panelAdj";
            this.panelAdj.Size = new System.Drawing.Size(208, 800);
            this.panelAdj.TabIndex = 73;
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.textBoxSymbolHeight);
            this.groupBox.Controls.Add(this.label10);
            this.groupBox.Controls.Add(this.textBoxAngle);
            this.groupBox.Controls.Add(this.label7);
            this.groupBox.Controls.Add(this.pictureBoxCarN);
            this.groupBox.Controls.Add(this.label9);
            this.groupBox.Location = new System.Drawing.Point(3, 518);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(208, 144);
            this.groupBox.TabIndex = 79;
            this.groupBox.TabStop = false;
            // 
            // textBoxSymbolHeight
            // 
            this.textBoxSymbolHeight.Location = new System.Drawing.Point(119, 117);
            this.textBoxSymbolHeight.Name = "textBoxSymbolHeight";
            this.textBoxSymbolHeight.ReadOnly = true;
            this.textBoxSymbolHeight.Size = new System.Drawing.Size(48, 20);
            this.textBoxSymbolHeight.TabIndex = 84;
            this.textBoxSymbolHeight.TabStop = false;
            this.textBoxSymbolHeight.Text = "0";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(97, 101);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(104, 16);
            this.label10.TabIndex = 83;
            this.label10.Text = "Высота символов";
            // 
            // textBoxAngle
            // 
            this.textBoxAngle.Location = new System.Drawing.Point(21, 118);
            this.textBoxAngle.Name = "textBoxAngle";
            this.textBoxAngle.ReadOnly = true;
            this.textBoxAngle.Size = new System.Drawing.Size(48, 20);
            this.textBoxAngle.TabIndex = 81;
            this.textBoxAngle.TabStop = false;
            this.textBoxAngle.Text = "0";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 101);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 16);
            this.label7.TabIndex = 80;
            this.label7.Text = "Угол наклона";
            // 
            // pictureBoxCarN
            // 
            this.pictureBoxCarN.Location = new System.Drawing.Point(8, 32);
            this.pictureBoxCarN.Name = "pictureBoxCarN";
            this.pictureBoxCarN.Size = new System.Drawing.Size(192, 64);
            this.pictureBoxCarN.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxCarN.TabIndex = 78;
            this.pictureBoxCarN.TabStop = false;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(136, 16);
            this.label9.TabIndex = 82;
            this.label9.Text = "Бинарное изображение";
            // 
            // GBParameters
            // 
            this.GBParameters.Controls.Add(this.labelRecInterval);
            this.GBParameters.Controls.Add(this.textBoxRecInterval);
            this.GBParameters.Controls.Add(this.hScrollBarRecInterval);
            this.GBParameters.Controls.Add(this.labelImageSize);
            this.GBParameters.Controls.Add(this.label6);
            this.GBParameters.Controls.Add(this.label8);
            this.GBParameters.Controls.Add(this.textBoxOT);
            this.GBParameters.Controls.Add(this.textBoxZT);
            this.GBParameters.Controls.Add(this.hScrollBarrZonethreshold);
            this.GBParameters.Controls.Add(this.labelZonethreshold);
            this.GBParameters.Controls.Add(this.hScrollBarObjectthreshold);
            this.GBParameters.Controls.Add(this.labelObjectthreshold);
            this.GBParameters.Controls.Add(this.textBoxFps);
            this.GBParameters.Controls.Add(this.hScrollBarFPS);
            this.GBParameters.Controls.Add(this.textBoxMxPW);
            this.GBParameters.Controls.Add(this.hScrollBarVerticalthreshold);
            this.GBParameters.Controls.Add(this.hScrollBarMinPlateW);
            this.GBParameters.Controls.Add(this.textBoxBL);
            this.GBParameters.Controls.Add(this.textBoxVT);
            this.GBParameters.Controls.Add(this.textBoxMPW);
            this.GBParameters.Controls.Add(this.hScrollBarHorizontthreshold);
            this.GBParameters.Controls.Add(this.label1);
            this.GBParameters.Controls.Add(this.textBoxHT);
            this.GBParameters.Controls.Add(this.label3);
            this.GBParameters.Controls.Add(this.label4);
            this.GBParameters.Controls.Add(this.hScrollBarBinarizationlevel);
            this.GBParameters.Controls.Add(this.label5);
            this.GBParameters.Controls.Add(this.hScrollBarMaxPlateW);
            this.GBParameters.Controls.Add(this.label2);
            this.GBParameters.Controls.Add(this.CheckBoxNumberplateSize128x32);
            this.GBParameters.Controls.Add(this.CheckBoxNumberplateSize96x24);
            this.GBParameters.Controls.Add(this.CheckBoxNumberplateSize192x48);
            this.GBParameters.Controls.Add(this.buttonReset);
            this.GBParameters.Controls.Add(this.buttonRestore);
            this.GBParameters.Dock = System.Windows.Forms.DockStyle.Top;
            this.GBParameters.Enabled = false;
            this.GBParameters.Location = new System.Drawing.Point(0, 0);
            this.GBParameters.Name = "GBParameters";
            this.GBParameters.Size = new System.Drawing.Size(208, 475);
            this.GBParameters.TabIndex = 67;
            this.GBParameters.TabStop = false;
            this.GBParameters.Text = "Параметры распознавания";
            // 
            // labelRecInterval
            // 
            this.labelRecInterval.AutoSize = true;
            this.labelRecInterval.Location = new System.Drawing.Point(7, 195);
            this.labelRecInterval.Name = "labelRecInterval";
            this.labelRecInterval.Size = new System.Drawing.Size(135, 13);
            this.labelRecInterval.TabIndex = 86;
            this.labelRecInterval.Text = "интервал распознавания";
            // 
            // textBoxRecInterval
            // 
            this.textBoxRecInterval.Location = new System.Drawing.Point(152, 212);
            this.textBoxRecInterval.Name = "textBoxRecInterval";
            this.textBoxRecInterval.ReadOnly = true;
            this.textBoxRecInterval.Size = new System.Drawing.Size(48, 20);
            this.textBoxRecInterval.TabIndex = 85;
            this.textBoxRecInterval.TabStop = false;
            this.textBoxRecInterval.Text = "0";
            // 
            // hScrollBarRecInterval
            // 
            this.hScrollBarRecInterval.LargeChange = 1;
            this.hScrollBarRecInterval.Location = new System.Drawing.Point(8, 212);
            this.hScrollBarRecInterval.Maximum = 25;
            this.hScrollBarRecInterval.Name = "hScrollBarRecInterval";
            this.hScrollBarRecInterval.Size = new System.Drawing.Size(136, 17);
            this.hScrollBarRecInterval.TabIndex = 84;
            this.toolTip1.SetToolTip(this.hScrollBarRecInterval, "Интервал распознавания");
            this.hScrollBarRecInterval.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarRecInterval.ValueChanged += new System.EventHandler(this.hScrollBarRecInterval_ValueChanged);
            // 
            // labelImageSize
            // 
            this.labelImageSize.Location = new System.Drawing.Point(6, 66);
            this.labelImageSize.Name = "labelImageSize";
            this.labelImageSize.Size = new System.Drawing.Size(192, 16);
            this.labelImageSize.TabIndex = 80;
            this.labelImageSize.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 21);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(144, 16);
            this.label6.TabIndex = 76;
            this.label6.Text = "размер номерного знака";
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.SystemColors.GrayText;
            this.label8.Location = new System.Drawing.Point(8, 159);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(144, 16);
            this.label8.TabIndex = 75;
            this.label8.Text = "скорость кадров (в сек.)";
            // 
            // textBoxOT
            // 
            this.textBoxOT.Location = new System.Drawing.Point(152, 138);
            this.textBoxOT.Name = "textBoxOT";
            this.textBoxOT.ReadOnly = true;
            this.textBoxOT.Size = new System.Drawing.Size(48, 20);
            this.textBoxOT.TabIndex = 58;
            this.textBoxOT.TabStop = false;
            this.textBoxOT.Text = "100";
            // 
            // textBoxZT
            // 
            this.textBoxZT.Location = new System.Drawing.Point(152, 98);
            this.textBoxZT.Name = "textBoxZT";
            this.textBoxZT.ReadOnly = true;
            this.textBoxZT.Size = new System.Drawing.Size(48, 20);
            this.textBoxZT.TabIndex = 57;
            this.textBoxZT.TabStop = false;
            this.textBoxZT.Text = "100";
            // 
            // hScrollBarrZonethreshold
            // 
            this.hScrollBarrZonethreshold.Location = new System.Drawing.Point(8, 98);
            this.hScrollBarrZonethreshold.Maximum = 264;
            this.hScrollBarrZonethreshold.Minimum = 100;
            this.hScrollBarrZonethreshold.Name = "hScrollBarrZonethreshold";
            this.hScrollBarrZonethreshold.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarrZonethreshold.TabIndex = 42;
            this.toolTip1.SetToolTip(this.hScrollBarrZonethreshold, "Чувствительность системы к появлению центра автомобиля в поле зрения");
            this.hScrollBarrZonethreshold.Value = 100;
            this.hScrollBarrZonethreshold.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarrZonethreshold.ValueChanged += new System.EventHandler(this.hScrollBarrZonethreshold_ValueChanged);
            // 
            // labelZonethreshold
            // 
            this.labelZonethreshold.Location = new System.Drawing.Point(8, 82);
            this.labelZonethreshold.Name = "labelZonethreshold";
            this.labelZonethreshold.Size = new System.Drawing.Size(192, 16);
            this.labelZonethreshold.TabIndex = 44;
            this.labelZonethreshold.Text = "порог чувств. номерного знака";
            // 
            // hScrollBarObjectthreshold
            // 
            this.hScrollBarObjectthreshold.Location = new System.Drawing.Point(8, 138);
            this.hScrollBarObjectthreshold.Maximum = 264;
            this.hScrollBarObjectthreshold.Minimum = 100;
            this.hScrollBarObjectthreshold.Name = "hScrollBarObjectthreshold";
            this.hScrollBarObjectthreshold.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarObjectthreshold.TabIndex = 43;
            this.toolTip1.SetToolTip(this.hScrollBarObjectthreshold, "Чувствительность системы к поиску зоны номерного знака");
            this.hScrollBarObjectthreshold.Value = 100;
            this.hScrollBarObjectthreshold.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarObjectthreshold.ValueChanged += new System.EventHandler(this.hScrollBarObjectthreshold_ValueChanged);
            // 
            // labelObjectthreshold
            // 
            this.labelObjectthreshold.Location = new System.Drawing.Point(8, 122);
            this.labelObjectthreshold.Name = "labelObjectthreshold";
            this.labelObjectthreshold.Size = new System.Drawing.Size(184, 16);
            this.labelObjectthreshold.TabIndex = 45;
            this.labelObjectthreshold.Text = "порог чувств.  автомобиля";
            // 
            // textBoxFps
            // 
            this.textBoxFps.Enabled = false;
            this.textBoxFps.Location = new System.Drawing.Point(152, 175);
            this.textBoxFps.Name = "textBoxFps";
            this.textBoxFps.ReadOnly = true;
            this.textBoxFps.Size = new System.Drawing.Size(48, 20);
            this.textBoxFps.TabIndex = 74;
            this.textBoxFps.TabStop = false;
            this.textBoxFps.Text = "25";
            // 
            // hScrollBarFPS
            // 
            this.hScrollBarFPS.Enabled = false;
            this.hScrollBarFPS.LargeChange = 3;
            this.hScrollBarFPS.Location = new System.Drawing.Point(8, 175);
            this.hScrollBarFPS.Maximum = 27;
            this.hScrollBarFPS.Minimum = 1;
            this.hScrollBarFPS.Name = "hScrollBarFPS";
            this.hScrollBarFPS.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarFPS.TabIndex = 73;
            this.toolTip1.SetToolTip(this.hScrollBarFPS, "Количество распознаваемых кадров в секунду");
            this.hScrollBarFPS.Value = 25;
            this.hScrollBarFPS.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarFPS.ValueChanged += new System.EventHandler(this.hScrollBarFPS_ValueChanged);
            // 
            // textBoxMxPW
            // 
            this.textBoxMxPW.Location = new System.Drawing.Point(152, 400);
            this.textBoxMxPW.Name = "textBoxMxPW";
            this.textBoxMxPW.ReadOnly = true;
            this.textBoxMxPW.Size = new System.Drawing.Size(48, 20);
            this.textBoxMxPW.TabIndex = 63;
            this.textBoxMxPW.TabStop = false;
            this.textBoxMxPW.Text = "0";
            // 
            // hScrollBarVerticalthreshold
            // 
            this.hScrollBarVerticalthreshold.Location = new System.Drawing.Point(8, 289);
            this.hScrollBarVerticalthreshold.Maximum = 264;
            this.hScrollBarVerticalthreshold.Name = "hScrollBarVerticalthreshold";
            this.hScrollBarVerticalthreshold.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarVerticalthreshold.TabIndex = 47;
            this.toolTip1.SetToolTip(this.hScrollBarVerticalthreshold, "Параметр определяет степень обрезки бинарного изображения по вертикали");
            this.hScrollBarVerticalthreshold.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarVerticalthreshold.ValueChanged += new System.EventHandler(this.hScrollBarVerticalthreshold_ValueChanged);
            // 
            // hScrollBarMinPlateW
            // 
            this.hScrollBarMinPlateW.Location = new System.Drawing.Point(7, 361);
            this.hScrollBarMinPlateW.Maximum = 109;
            this.hScrollBarMinPlateW.Name = "hScrollBarMinPlateW";
            this.hScrollBarMinPlateW.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarMinPlateW.TabIndex = 52;
            this.toolTip1.SetToolTip(this.hScrollBarMinPlateW, "Минимально допустимая ширина номера в процентах по отношению к ширине зоны номерн" +
        "ого знака");
            this.hScrollBarMinPlateW.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarMinPlateW.ValueChanged += new System.EventHandler(this.hScrollBarMinPlateW_ValueChanged);
            // 
            // textBoxBL
            // 
            this.textBoxBL.Location = new System.Drawing.Point(152, 324);
            this.textBoxBL.Name = "textBoxBL";
            this.textBoxBL.ReadOnly = true;
            this.textBoxBL.Size = new System.Drawing.Size(48, 20);
            this.textBoxBL.TabIndex = 61;
            this.textBoxBL.TabStop = false;
            this.textBoxBL.Text = "0";
            // 
            // textBoxVT
            // 
            this.textBoxVT.Location = new System.Drawing.Point(152, 289);
            this.textBoxVT.Name = "textBoxVT";
            this.textBoxVT.ReadOnly = true;
            this.textBoxVT.Size = new System.Drawing.Size(48, 20);
            this.textBoxVT.TabIndex = 60;
            this.textBoxVT.TabStop = false;
            this.textBoxVT.Text = "0";
            // 
            // textBoxMPW
            // 
            this.textBoxMPW.Location = new System.Drawing.Point(152, 361);
            this.textBoxMPW.Name = "textBoxMPW";
            this.textBoxMPW.ReadOnly = true;
            this.textBoxMPW.Size = new System.Drawing.Size(48, 20);
            this.textBoxMPW.TabIndex = 62;
            this.textBoxMPW.TabStop = false;
            this.textBoxMPW.Text = "0";
            // 
            // hScrollBarHorizontthreshold
            // 
            this.hScrollBarHorizontthreshold.Location = new System.Drawing.Point(7, 251);
            this.hScrollBarHorizontthreshold.Maximum = 264;
            this.hScrollBarHorizontthreshold.Name = "hScrollBarHorizontthreshold";
            this.hScrollBarHorizontthreshold.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarHorizontthreshold.TabIndex = 46;
            this.toolTip1.SetToolTip(this.hScrollBarHorizontthreshold, "Параметр определяет степень обрезки бинарного изображения по горизонтали");
            this.hScrollBarHorizontthreshold.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarHorizontthreshold.ValueChanged += new System.EventHandler(this.hScrollBarHorizontthreshold_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 347);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 14);
            this.label1.TabIndex = 54;
            this.label1.Text = "мин. ширина номера (%):";
            // 
            // textBoxHT
            // 
            this.textBoxHT.Location = new System.Drawing.Point(152, 251);
            this.textBoxHT.Name = "textBoxHT";
            this.textBoxHT.ReadOnly = true;
            this.textBoxHT.Size = new System.Drawing.Size(48, 20);
            this.textBoxHT.TabIndex = 59;
            this.textBoxHT.TabStop = false;
            this.textBoxHT.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(10, 236);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(176, 16);
            this.label3.TabIndex = 13;
            this.label3.Text = "ст. очистки по горизонтали";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 276);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(152, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "степ. очистки по вертикали";
            // 
            // hScrollBarBinarizationlevel
            // 
            this.hScrollBarBinarizationlevel.Location = new System.Drawing.Point(7, 324);
            this.hScrollBarBinarizationlevel.Maximum = 264;
            this.hScrollBarBinarizationlevel.Name = "hScrollBarBinarizationlevel";
            this.hScrollBarBinarizationlevel.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarBinarizationlevel.TabIndex = 48;
            this.toolTip1.SetToolTip(this.hScrollBarBinarizationlevel, "Параметр определяет степень очистки бинарного изображения от помех");
            this.hScrollBarBinarizationlevel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarBinarizationlevel.ValueChanged += new System.EventHandler(this.hScrollBarBinarizationlevel_ValueChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 308);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(128, 16);
            this.label5.TabIndex = 15;
            this.label5.Text = "порог бинаризации";
            // 
            // hScrollBarMaxPlateW
            // 
            this.hScrollBarMaxPlateW.Location = new System.Drawing.Point(7, 400);
            this.hScrollBarMaxPlateW.Maximum = 109;
            this.hScrollBarMaxPlateW.Name = "hScrollBarMaxPlateW";
            this.hScrollBarMaxPlateW.Size = new System.Drawing.Size(136, 16);
            this.hScrollBarMaxPlateW.TabIndex = 53;
            this.toolTip1.SetToolTip(this.hScrollBarMaxPlateW, "Максимально допустимая ширина номера в процентах по отношению к ширине зоны номер" +
        "ного знака");
            this.hScrollBarMaxPlateW.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBarr_Scroll);
            this.hScrollBarMaxPlateW.ValueChanged += new System.EventHandler(this.hScrollBarMaxPlateW_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 384);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(144, 16);
            this.label2.TabIndex = 55;
            this.label2.Text = "макс. ширина номера (%):";
            // 
            // CheckBoxNumberplateSize128x32
            // 
            this.CheckBoxNumberplateSize128x32.Location = new System.Drawing.Point(70, 41);
            this.CheckBoxNumberplateSize128x32.Name = "CheckBoxNumberplateSize128x32";
            this.CheckBoxNumberplateSize128x32.Size = new System.Drawing.Size(64, 15);
            this.CheckBoxNumberplateSize128x32.TabIndex = 27;
            this.CheckBoxNumberplateSize128x32.Text = "128*32";
            this.CheckBoxNumberplateSize128x32.CheckedChanged += new System.EventHandler(this.checkBoxZoneSize_CheckedChanged);
            // 
            // CheckBoxNumberplateSize96x24
            // 
            this.CheckBoxNumberplateSize96x24.Location = new System.Drawing.Point(11, 41);
            this.CheckBoxNumberplateSize96x24.Name = "CheckBoxNumberplateSize96x24";
            this.CheckBoxNumberplateSize96x24.Size = new System.Drawing.Size(61, 15);
            this.CheckBoxNumberplateSize96x24.TabIndex = 26;
            this.CheckBoxNumberplateSize96x24.Text = "96*24";
            this.CheckBoxNumberplateSize96x24.CheckedChanged += new System.EventHandler(this.checkBoxZoneSize_CheckedChanged);
            // 
            // CheckBoxNumberplateSize192x48
            // 
            this.CheckBoxNumberplateSize192x48.Location = new System.Drawing.Point(137, 41);
            this.CheckBoxNumberplateSize192x48.Name = "CheckBoxNumberplateSize192x48";
            this.CheckBoxNumberplateSize192x48.Size = new System.Drawing.Size(64, 15);
            this.CheckBoxNumberplateSize192x48.TabIndex = 28;
            this.CheckBoxNumberplateSize192x48.Text = "192*48";
            this.CheckBoxNumberplateSize192x48.CheckedChanged += new System.EventHandler(this.checkBoxZoneSize_CheckedChanged);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(102, 437);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(88, 23);
            this.buttonReset.TabIndex = 78;
            this.buttonReset.Text = "Сбросить";
            this.toolTip1.SetToolTip(this.buttonReset, "Сбросить параметры");
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(8, 437);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(88, 23);
            this.buttonRestore.TabIndex = 79;
            this.buttonRestore.Text = "Восстановить";
            this.toolTip1.SetToolTip(this.buttonRestore, "Загрузить последние сохраненные параметры");
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // buttonShowAdditionalOpt
            // 
            this.buttonShowAdditionalOpt.Location = new System.Drawing.Point(31, 489);
            this.buttonShowAdditionalOpt.Name = "buttonShowAdditionalOpt";
            this.buttonShowAdditionalOpt.Size = new System.Drawing.Size(136, 23);
            this.buttonShowAdditionalOpt.TabIndex = 76;
            this.buttonShowAdditionalOpt.Text = "Скрыть <<";
            this.buttonShowAdditionalOpt.Click += new System.EventHandler(this.buttonShowAdditionalOpt_Click);
            // 
            // labelHint
            // 
            this.labelHint.Location = new System.Drawing.Point(8, 668);
            this.labelHint.Name = "labelHint";
            this.labelHint.Size = new System.Drawing.Size(184, 55);
            this.labelHint.TabIndex = 77;
            this.labelHint.Text = "Область распознавания обозначана красной рамкой. Для ее изменения выделите област" +
    "ь непосредственно на ячейке.";
            // 
            // textBoxQuality
            // 
            this.textBoxQuality.Location = new System.Drawing.Point(0, 0);
            this.textBoxQuality.Name = "textBoxQuality";
            this.textBoxQuality.Size = new System.Drawing.Size(100, 20);
            this.textBoxQuality.TabIndex = 0;
            // 
            // RecognizerControlBase
            // 
            this.Controls.Add(this.panelMain);
            this.Name = "RecognizerControlBase";
            this.Size = new System.Drawing.Size(912, 800);
            this.panelMain.ResumeLayout(false);
            this.panelImage.ResumeLayout(false);
            this.panelAdj.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCarN)).EndInit();
            this.GBParameters.ResumeLayout(false);
            this.GBParameters.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }

}
