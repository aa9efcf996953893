/*
 * Shows a caption and a PropertyGrid that edits any object passed in. The X, Отмена and OK buttons
 * share one click handler, which records the clicked button's DialogResult and then closes the
 * dialog.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.utils.Convertors;
using vi;

#endregion

namespace ВидеоКлиент.utils.Dialogs
{
    [TypeConverter(typeof (СложныйОбъектConverter))]
        public class НастройкаОбъектаДиалог : CommonControls.Dialogs.ДиалогBase
    {
        private Button button_X;
        private Label label_Text;
        private Button buttonОтмена;
        private Button buttonOK;
        private Panel panel_Подложка;
        private PropertyGrid propertyGrid;

        public string Заголовок
        {
            get { return label_Text.Text; }
            set { label_Text.Text = value; }
        }

        /// <summary>
        /// The grid writes edits straight into this object as they are entered, so pressing Cancel
        /// does not undo them.
        /// </summary>
        public object Объект
        {
            get { return propertyGrid.SelectedObject; }
            set { propertyGrid.SelectedObject = value; }
        }

        private void InitializeComponent()
        {
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.button_X = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.buttonОтмена = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.CommandsVisibleIfAvailable = true;
            this.propertyGrid.LargeButtons = false;
            this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid.Location = new System.Drawing.Point(2, 40);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(336, 280);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.Text = "PropertyGrid";
            this.propertyGrid.ToolbarVisible = false;
            this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // button_X
            // 
            this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_X.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_X.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_X.Location = new System.Drawing.Point(324, 0);
            this.button_X.Name = "button_X";
            this.button_X.Size = new System.Drawing.Size(16, 16);
            this.button_X.TabIndex = 23;
            this.button_X.Text = "X";
            this.button_X.Click += new System.EventHandler(this.button_Click);
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(8, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(312, 28);
            this.label_Text.TabIndex = 22;
            this.label_Text.Text = "Настройка";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // buttonОтмена
            // 
            this.buttonОтмена.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonОтмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonОтмена.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonОтмена.Location = new System.Drawing.Point(264, 328);
            this.buttonОтмена.Name = "buttonОтмена";
            this.buttonОтмена.TabIndex = 21;
            this.buttonОтмена.Text = "Отмена";
            this.buttonОтмена.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(184, 328);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 20;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.button_Click);
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.buttonОтмена);
            this.panel_Подложка.Controls.Add(this.buttonOK);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Controls.Add(this.propertyGrid);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(344, 360);
            this.panel_Подложка.TabIndex = 24;
            // 
            // НастройкаОбъектаДиалог
            // 
            this.Controls.Add(this.panel_Подложка);
            this.Name = "НастройкаОбъектаДиалог";
            this.Size = new System.Drawing.Size(344, 360);
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// InitializeComponent must run first, because both properties forward to controls that are
        /// null until it creates them.
        /// </summary>
        public НастройкаОбъектаДиалог(string заголовок, object объект)
        {
            InitializeComponent();
            Заголовок = заголовок;
            Объект = объект;
        }

        /// <summary>
        /// Both X and Отмена carry Cancel and OK carries OK, so the stored result depends only on
        /// which button was clicked.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            dialogResult = ((Button) sender).DialogResult;
            Закрыть();
        }
    }
}
