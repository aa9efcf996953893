/*
 * Shows a set of diagnostic objects for inspection and lets the user run their actions.
 * привязаться fills the list box. Selecting an entry puts the object into the property grid, its
 * diagnostic string into the info box, and one button per diagnostic action into the action panel.
 * Each button runs its action with the argument text and appends the result or the exception to
 * the info box. отвязаться empties all of these, and Закрыть calls it before closing, so a closed
 * dialog holds no objects.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CommonControls.Dialogs;
using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Диалог диагностики камеры.
	/// </summary>
	public class ДиагностикаКамеры : ДиалогBase
	{
		private System.Windows.Forms.ListBox listBox_objects;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private Button button_X;
		private TextBox textBox_Info;
		private FlowLayoutPanel flowLayoutPanel_Actions;
		private CommonControls.Dialogs.IДиалогManager диалогManager;
		private ToolTip toolTip;
		private Button button_UpdateInfo;
		private TextBox textBox_Args;
		
		/// <summary>
		/// Конструктор
		/// </summary>
		public ДиагностикаКамеры(CommonControls.Dialogs.IДиалогManager диалогManager)
		{
			this.диалогManager = диалогManager;
			InitializeComponent();
		}
		private ICollection<IDiagnosticObject> objects;
		/// <summary>
		/// Привязаться к элементам.
		/// </summary>
		/// <param name="objects"></param>
		public void привязаться(ICollection<IDiagnosticObject> objects)
		{
			// The list box is cleared by отвязаться, so items from an earlier call are removed.
			отвязаться();
			this.objects = objects;
			// Null entries are skipped, so the list may hold fewer items than the collection.
			foreach(IDiagnosticObject obj in objects)
				if(obj != null)
					listBox_objects.Items.Add(obj);
		}
		/// <summary>
		/// Отвязаться от элементов.
		/// </summary>
		public void отвязаться()
		{
			// Any call after the first one clears the detail views; a second call in a row has no
			// effect.
			if(objects == null)
				return;

			objects = null;

			// The handler is detached while the list is cleared, so a selection change raised by
			// Clear does not reach listBox_objects_SelectedIndexChanged, which calls methods on
			// the selected object.
			listBox_objects.SelectedIndexChanged -= new System.EventHandler(this.listBox_objects_SelectedIndexChanged);
			listBox_objects.Items.Clear();
			listBox_objects.SelectedIndexChanged += new System.EventHandler(this.listBox_objects_SelectedIndexChanged);
			propertyGrid.SelectedObject = null;
			textBox_Info.ResetText();
			flowLayoutPanel_Actions.Controls.Clear();
		}
	
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listBox_objects = new System.Windows.Forms.ListBox();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.button_X = new System.Windows.Forms.Button();
			this.textBox_Info = new System.Windows.Forms.TextBox();
			this.flowLayoutPanel_Actions = new System.Windows.Forms.FlowLayoutPanel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.button_UpdateInfo = new System.Windows.Forms.Button();
			this.textBox_Args = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// listBox_objects
			// 
			this.listBox_objects.FormattingEnabled = true;
			this.listBox_objects.Location = new System.Drawing.Point(12, 39);
			this.listBox_objects.Name = "listBox_objects";
			this.listBox_objects.Size = new System.Drawing.Size(120, 303);
			this.listBox_objects.TabIndex = 0;
			this.listBox_objects.SelectedIndexChanged += new System.EventHandler(this.listBox_objects_SelectedIndexChanged);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid.Location = new System.Drawing.Point(138, 39);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(324, 303);
			this.propertyGrid.TabIndex = 1;
			// 
			// button_X
			// 
			this.button_X.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_X.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.button_X.Location = new System.Drawing.Point(445, 3);
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size(17, 20);
			this.button_X.TabIndex = 2;
			this.button_X.Text = "X";
			this.button_X.UseVisualStyleBackColor = true;
			this.button_X.Click += new System.EventHandler(this.button_X_Click);
			// 
			// textBox_Info
			// 
			this.textBox_Info.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Info.Location = new System.Drawing.Point(138, 372);
			this.textBox_Info.Multiline = true;
			this.textBox_Info.Name = "textBox_Info";
			this.textBox_Info.ReadOnly = true;
			this.textBox_Info.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Info.Size = new System.Drawing.Size(324, 188);
			this.textBox_Info.TabIndex = 3;
			// 
			// flowLayoutPanel_Actions
			// 
			this.flowLayoutPanel_Actions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.flowLayoutPanel_Actions.Location = new System.Drawing.Point(12, 372);
			this.flowLayoutPanel_Actions.Name = "flowLayoutPanel_Actions";
			this.flowLayoutPanel_Actions.Size = new System.Drawing.Size(120, 188);
			this.flowLayoutPanel_Actions.TabIndex = 4;
			// 
			// button_UpdateInfo
			// 
			this.button_UpdateInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_UpdateInfo.Location = new System.Drawing.Point(342, 346);
			this.button_UpdateInfo.Name = "button_UpdateInfo";
			this.button_UpdateInfo.Size = new System.Drawing.Size(120, 23);
			this.button_UpdateInfo.TabIndex = 5;
			this.button_UpdateInfo.Text = "Update info";
			this.button_UpdateInfo.UseVisualStyleBackColor = true;
			this.button_UpdateInfo.Click += new System.EventHandler(this.button_UpdateInfo_Click);
			// 
			// textBox_Args
			// 
			this.textBox_Args.Location = new System.Drawing.Point(12, 348);
			this.textBox_Args.Name = "textBox_Args";
			this.textBox_Args.Size = new System.Drawing.Size(324, 20);
			this.textBox_Args.TabIndex = 6;
			// 
			// ДиагностикаКамеры
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.textBox_Args);
			this.Controls.Add(this.button_UpdateInfo);
			this.Controls.Add(this.flowLayoutPanel_Actions);
			this.Controls.Add(this.textBox_Info);
			this.Controls.Add(this.button_X);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.listBox_objects);
			this.Name = "ДиагностикаКамеры";
			this.Size = new System.Drawing.Size(465, 563);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#region Обработка событий

		private void button_X_Click(object sender, EventArgs e)
		{
			Закрыть();
		}
		/// <summary>
		/// Закрывает диалог
		/// </summary>
		public override bool Закрыть()
		{
			// Unbinding first empties the list, grid, text and action buttons whenever the dialog
			// closes, whether from the X button or a caller.
			отвязаться();
			return base.Закрыть();
		}

		#endregion

		#region Вывод информации

		private void listBox_objects_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Also fires when the selection is cleared, leaving obj null for the calls below.
			IDiagnosticObject obj = (IDiagnosticObject)listBox_objects.SelectedItem;

			propertyGrid.SelectedObject = obj;
			// Replaces the text, so output from actions on the previously selected object is lost.
			textBox_Info.Text = obj.ToDiagnosticString() + Environment.NewLine;
			flowLayoutPanel_Actions.Controls.Clear();
			foreach(DiagnosticAction act in obj.GetDiagnosticActions())
			{
				Button b = new Button();
				b.Text = act.Name;
				b.Tag = act;
				// The handler captures obj, so an action always runs on the object that was
				// selected when its button was made, and reads the argument text at the moment of
				// the click.
				b.Click += new EventHandler(delegate(object _sender, EventArgs args)
				{
					// The action comes from the button's Tag, which was set when the button was
					// created.
					DiagnosticAction _act = (DiagnosticAction)((Button)_sender).Tag;
					string info = string.Empty;
					try
					{
						info = _act.Action(obj, textBox_Args.Text);
					}
					catch(Exception ex)
					{
						// A failing action prints the full exception in the log box instead of
						// breaking the dialog.
						info = ex.ToString();
					}
					textBox_Info.AppendText(info + Environment.NewLine);
				});
				// The action's description appears as the button's tooltip.
				toolTip.SetToolTip(b, act.Description);
				flowLayoutPanel_Actions.Controls.Add(b);
			}
		}
		private void button_UpdateInfo_Click(object sender, EventArgs e)
		{
			IDiagnosticObject obj = (IDiagnosticObject)listBox_objects.SelectedItem;
			if(obj == null)
				return;
			// Like a new selection, this replaces the text, so any appended action output is
			// cleared.
			textBox_Info.Text = obj.ToDiagnosticString() + Environment.NewLine;
		}
		#endregion
	}
}
