/*
 * Shows the car-owner records returned by CarOwnersRequester in an editable list and lets the user
 * add, delete, regroup, import and export them, writing changes back on save. Car numbers to
 * remove build up in deleteList, both from explicit deletes and from the static CarNoChanged
 * event, and saving deletes them on the server before it adds the changed records. BeforeClose is
 * the host's closing hook: it warns about duplicate and incomplete records and, on Yes, runs
 * buttonSave_Click with _checkedAlready set, so the save skips its own duplicate prompt. Every
 * save ends by flushing DBCache and clearing DBPreHelper lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.BL.BaseControls.ListViews;
using Alrelin.AppFramework;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Alrelin.Extentions.Loging;
using Color = System.Drawing.Color;

namespace Alrelin.Auto.Controls.Lists { 
    public class AutoOwnersDialog : UserControl
	{
        private System.Windows.Forms.Panel panelMain;
        private ListViewEx.ColumnHeaderEx columnHeaderEx1;
        private ListViewEx.ColumnHeaderEx columnHeaderEx3;
        private ListViewEx.ColumnHeaderEx columnHeaderEx4;
        private ListViewEx.ColumnHeaderEx columnHeaderEx5;
        private System.Windows.Forms.Button buttonAddGroup;
        private System.Windows.Forms.Button buttonDeleteGroup;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label1;
        private ListViewEx.ColumnHeaderEx columnHeaderEx2;
        private Alrelin.BL.BaseControls.ListViews.ListViewAutoOwners listView;
        private System.Windows.Forms.Button buttonMoveToGroup;
        private ListViewEx.ColumnHeaderEx columnHeaderEx6;
        private ListViewEx.ColumnHeaderEx columnHeaderEx7;
        private System.Windows.Forms.Button exportButton;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button importButton;

        /// <summary>
        /// Holds the array loaded by the last RefreshAutoOwners call. Rows added later with the add
        /// button are not in it, so export sees only the loaded records.
        /// </summary>
        private AutoOwner[] _autoOwners;

	    public ListViewAutoOwners ListView => listView;
	    /// <summary>
	    /// Car numbers (strings) waiting to be deleted at the next save. It is cleared after a save
	    /// and on every refresh.
	    /// </summary>
	    readonly ArrayList deleteList = new ArrayList();
	    

	    /// <summary>
	    /// Set only while BeforeClose calls buttonSave_Click. That save then skips the duplicate
	    /// prompt and skips deleting duplicated numbers, and only adds the correct changed records.
	    /// </summary>
	    bool _checkedAlready = false;
	    /// <summary>
	    /// Set after a normal save has deleted the duplicated numbers. BeforeClose then leaves out
	    /// the duplicate warning. Nothing in this class resets it.
	    /// </summary>
	    bool _duplicateNumbersDelited = false;
	    /// <summary>
	    /// Set when the user declines to save on close, so later BeforeClose calls return true
	    /// without asking. RefreshAutoOwners clears it.
	    /// </summary>
	    bool _needNotSave = false;

		public AutoOwnersDialog()
		{
			InitializeComponent();
			// A static event keeps a reference to this control, so OnHandleDestroyed removes the
			// handler.
			AutoOwner.CarNoChanged += AutoOwner_CarNoChanged;
			listView.ListChanged += listView_ListChanged;
			Dock = DockStyle.Fill;
			
		    RefreshAutoOwners();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoOwnersDialog));
            this.panelMain = new System.Windows.Forms.Panel();
            this.listView = new Alrelin.BL.BaseControls.ListViews.ListViewAutoOwners();
            this.columnHeaderEx1 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx2 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx3 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx4 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx5 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx6 = new ListViewEx.ColumnHeaderEx();
            this.columnHeaderEx7 = new ListViewEx.ColumnHeaderEx();
            this.buttonAddGroup = new System.Windows.Forms.Button();
            this.buttonDeleteGroup = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonMoveToGroup = new System.Windows.Forms.Button();
            this.exportButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMain.Controls.Add(this.listView);
            this.panelMain.Location = new System.Drawing.Point(0, 24);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(800, 432);
            this.panelMain.TabIndex = 2;
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx1,
            this.columnHeaderEx2,
            this.columnHeaderEx3,
            this.columnHeaderEx4,
            this.columnHeaderEx5,
            this.columnHeaderEx6,
            this.columnHeaderEx7});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HideSelection = false;
            this.listView.IsOnNewItem = true;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(800, 432);
            this.listView.TabIndex = 3;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            // 
            // columnHeaderEx1
            // 
            this.columnHeaderEx1.PropertyName = "CarNo";
            this.columnHeaderEx1.Text = "Номер";
            this.columnHeaderEx1.ToolTipText = "";
            this.columnHeaderEx1.Width = 100;
            // 
            // columnHeaderEx2
            // 
            this.columnHeaderEx2.PropertyName = "OwnerName";
            this.columnHeaderEx2.Text = "Владелец";
            this.columnHeaderEx2.ToolTipText = "";
            this.columnHeaderEx2.Width = 150;
            // 
            // columnHeaderEx3
            // 
            this.columnHeaderEx3.PropertyName = "Mark";
            this.columnHeaderEx3.Text = "Марка";
            this.columnHeaderEx3.ToolTipText = "";
            this.columnHeaderEx3.Width = 126;
            // 
            // columnHeaderEx4
            // 
            this.columnHeaderEx4.PropertyName = "Model";
            this.columnHeaderEx4.Text = "Модель";
            this.columnHeaderEx4.ToolTipText = "";
            this.columnHeaderEx4.Width = 126;
            // 
            // columnHeaderEx5
            // 
            this.columnHeaderEx5.PropertyName = "Division";
            this.columnHeaderEx5.Text = "Группа";
            this.columnHeaderEx5.ToolTipText = "";
            this.columnHeaderEx5.Width = 120;
            // 
            // columnHeaderEx6
            // 
            this.columnHeaderEx6.PropertyName = "ImagePath";
            this.columnHeaderEx6.Text = "Изображение";
            this.columnHeaderEx6.ToolTipText = "";
            this.columnHeaderEx6.Width = 100;
            // 
            // columnHeaderEx7
            // 
            this.columnHeaderEx7.PropertyName = "Color";
            this.columnHeaderEx7.Text = "Цвет";
            this.columnHeaderEx7.ToolTipText = "";
            this.columnHeaderEx7.Width = 126;
            // 
            // buttonAddGroup
            // 
            this.buttonAddGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddGroup.Image")));
            this.buttonAddGroup.Location = new System.Drawing.Point(0, 0);
            this.buttonAddGroup.Name = "buttonAddGroup";
            this.buttonAddGroup.Size = new System.Drawing.Size(24, 23);
            this.buttonAddGroup.TabIndex = 21;
            this.toolTip1.SetToolTip(this.buttonAddGroup, "Добавить новый автомобиль");
            this.buttonAddGroup.Click += new System.EventHandler(this.buttonAddGroup_Click);
            // 
            // buttonDeleteGroup
            // 
            this.buttonDeleteGroup.Enabled = false;
            this.buttonDeleteGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteGroup.Image")));
            this.buttonDeleteGroup.Location = new System.Drawing.Point(48, 0);
            this.buttonDeleteGroup.Name = "buttonDeleteGroup";
            this.buttonDeleteGroup.Size = new System.Drawing.Size(24, 23);
            this.buttonDeleteGroup.TabIndex = 22;
            this.toolTip1.SetToolTip(this.buttonDeleteGroup, "Удалить выделенный автомобиль");
            this.buttonDeleteGroup.Click += new System.EventHandler(this.buttonDeleteGroup_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Enabled = false;
            this.buttonSave.Image = ((System.Drawing.Image)(resources.GetObject("buttonSave.Image")));
            this.buttonSave.Location = new System.Drawing.Point(72, 0);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(24, 23);
            this.buttonSave.TabIndex = 23;
            this.toolTip1.SetToolTip(this.buttonSave, "Сохранить список");
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonMoveToGroup
            // 
            this.buttonMoveToGroup.Enabled = false;
            this.buttonMoveToGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonMoveToGroup.Image")));
            this.buttonMoveToGroup.Location = new System.Drawing.Point(24, 0);
            this.buttonMoveToGroup.Name = "buttonMoveToGroup";
            this.buttonMoveToGroup.Size = new System.Drawing.Size(24, 23);
            this.buttonMoveToGroup.TabIndex = 26;
            this.toolTip1.SetToolTip(this.buttonMoveToGroup, "Переместить в группу");
            this.buttonMoveToGroup.Click += new System.EventHandler(this.buttonMoveToGroup_Click);
            // 
            // exportButton
            // 
            this.exportButton.Image = ((System.Drawing.Image)(resources.GetObject("exportButton.Image")));
            this.exportButton.Location = new System.Drawing.Point(95, 0);
            this.exportButton.Name = "exportButton";
            this.exportButton.Size = new System.Drawing.Size(24, 23);
            this.exportButton.TabIndex = 27;
            this.toolTip1.SetToolTip(this.exportButton, "Экспорт автомобилей");
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // importButton
            // 
            this.importButton.Image = ((System.Drawing.Image)(resources.GetObject("importButton.Image")));
            this.importButton.Location = new System.Drawing.Point(118, 0);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(24, 23);
            this.importButton.TabIndex = 28;
            this.toolTip1.SetToolTip(this.importButton, "Импорт автомобилей");
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(199, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 16);
            this.label1.TabIndex = 25;
            this.label1.Text = "Настройки автомобилей";
            // 
            // AutoOwnersDialog
            // 
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonDeleteGroup);
            this.Controls.Add(this.buttonAddGroup);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.buttonMoveToGroup);
            this.Name = "AutoOwnersDialog";
            this.Size = new System.Drawing.Size(800, 456);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region Methods

        /// <summary>
        /// Reloads from the requester and throws away unsaved rows and pending deletions. A null or
        /// empty result leaves the list empty. Each record's IsChanged is cleared so loaded data
        /// does not count as an unsaved change, and its Id is taken from
        /// listView.OwnerIdCurrentIndex.
        /// </summary>
        void RefreshAutoOwners()
	    {
            _needNotSave = false;
            deleteList.Clear();
			listView.Items.Clear();
            _autoOwners = CarOwnersRequester.GetAllDescriptions();
            if (_autoOwners == null || _autoOwners.Length == 0)
                return;

            for (int i = 0; i < _autoOwners.Length; i++)
	        {
                _autoOwners[i].IsChanged = false;
                _autoOwners[i].Id = listView.OwnerIdCurrentIndex;
	        }
            listView.Items.AddRange((ICollection)_autoOwners);
        }

		/// <summary>
		/// Adds a new empty row only when no changed record is incomplete and no number is
		/// duplicated. If the last row is still incomplete, it reopens that row's CarNo editor
		/// instead of adding another row.
		/// </summary>
		void buttonAddGroup_Click(object sender, EventArgs e)
		{
			listView.ClearComparer();
			StringBuilder sb = new StringBuilder();
			AutoOwner[] cd = listView.GetChangedDescriptions(false);
			if (cd.Length != 0)
			{
				// Collects the numbers of incomplete records into one comma-separated list for a
				// single error message.
				for (int i = 0; i < cd.Length; i++)
				{
					if (!cd[i].Correct)
					{
						if (sb.Length > 1)
							sb.Append(", ");
						sb.Append(cd[i].CarNo);
					}
				}
				if (sb.Length > 0)
				{
					string str = sb.ToString();
					MessageBox.Show(this.ParentForm, string.Format("Пожалуйста, исправьте неполные записи, которым соответствует(ют) номер(а) {0}.", str), "Некорректные записи",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			string dNums = listView.GetDuplicatingNumbersStrubg();
			if (!string.IsNullOrEmpty(dNums))
			{
				MessageBox.Show(this.ParentForm, string.Format("Номера {0} дублируются. Пожалуйста, до продолжения исправьте записи.",
					dNums), "Дублирующиеся номера", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// This stops a second blank row from being stacked onto an unfinished one.
			if (listView.Items.Count > 0 && !((AutoOwner)listView.Items[listView.Items.Count - 1]).Correct)
			{
				listView.OpenEditLastCarNo();
				return;
			}

			var ai = AutoOwner.Empty();
            ai.Id = listView.OwnerIdCurrentIndex;
            listView.Items.Add(ai);
			listView.OpenEditLastCarNo();
		}

	    /// <summary>
	    /// Returns true when no row has exactly this CarNo. The comparison is ordinal and
	    /// case-sensitive, so "A1" and "a1" count as different.
	    /// </summary>
	    bool CheckGroupName(string carNo)
	    {
		    for (int i = 0; i < listView.Items.Count; i++)
		    {
			    if (((AutoOwner) listView.Items[i]).CarNo == carNo)
				    return false;
		    }
		    return true;
	    }

	    protected override void OnHandleDestroyed(EventArgs e)
	    {
		    AutoOwner.CarNoChanged -= AutoOwner_CarNoChanged;
		    base.OnHandleDestroyed(e);
	    }

		/// <summary>
		/// With more than one row selected, it asks once for all of them. Otherwise it takes
		/// SelectedObject, and if that fails (for example, with nothing selected) it returns
		/// silently without asking.
		/// </summary>
		void buttonDeleteGroup_Click(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count > 1)
			{
				if (
					DialogResult.Yes ==
					MessageBox.Show(this.ParentForm, "Удалить выделенные автомобили?", "Удаление автомобилей",
									MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1))
				{
					foreach (ListViewItem lvi in listView.SelectedItems)
					{
						listView.Items.RemoveAt(lvi.Index);
						// The item text is the first column, which is bound to CarNo, so the
						// number is what gets queued for deletion.
						deleteList.Add(lvi.Text);
						buttonSave.Enabled = true;
					}
				}
			}
			else
			{
				object lvi;
				string name;
				try
				{
					lvi = listView.SelectedObject;
					name = ((AutoOwner)lvi).CarNo;
				}
				catch (Exception)
				{
					return;
				}

				if (
					DialogResult.Yes ==
					MessageBox.Show(this.ParentForm, string.Format("Удалить автомобиль \"{0}\"?", name), "Удаление автомобиля",
									MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1))
				{
					listView.Items.Remove(lvi);
					deleteList.Add(name);
					buttonSave.Enabled = true;
				}
			}

		}

		/// <summary>
		/// When _checkedAlready is false, the order is: prompt about duplicates, delete the queued
		/// numbers, delete every duplicated number, then add each correct changed record. After the
		/// duplicates are deleted, each record is added in list order; the prompt says the last of
		/// the duplicated records is kept. Incomplete records are not sent and are reported
		/// together at the end.
		/// </summary>
		void buttonSave_Click(object sender, EventArgs e)
		{
			if (!_checkedAlready)
			{
				string dNums = listView.GetDuplicatingNumbersStrubg();
				if (!string.IsNullOrEmpty(dNums))
					if (DialogResult.Yes != MessageBox.Show(this.ParentForm, string.Format("Номера {0} дублируются.\r\nПродолжить? Будет сохранен последний из дублирующихся номеров.",
						dNums),
						"Дублирующиеся номера", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1))
						return;
			}

			for (int i = 0; i < deleteList.Count; i++)
			{
				CarOwnersRequester.DeleteCar((string)deleteList[i]);
			}
			deleteList.Clear();

			if (!_checkedAlready)
			{


				foreach (var dn in listView.GetDuplicatingNumbers())
				{
                    CarOwnersRequester.DeleteCar((string)dn);
				}
				_duplicateNumbersDelited = true;

				#region Сохранние
				StringBuilder sb = new StringBuilder();
				AutoOwner[] cd = listView.GetChangedDescriptions(true);
				for (int i = 0; i < cd.Length; i++)
				{
					if (!cd[i].Correct)
					{
						if (sb.Length > 1)
							sb.Append(", ");

						sb.Append(cd[i].CarNo);
					}
					else
					{
						try
						{
							CarOwnersRequester.AddCar(cd[i], true);
						}
						catch (Exception ex)
						{
							Log.AddLog(ex);
							MessageBox.Show(string.Format("Автомобиль {0} не добавлен. Описание ошибки: {1}",
								cd[i].CarNo, ex.Message), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				if (sb.Length > 0)
				{
					string str = sb.ToString();
					MessageBox.Show(this.ParentForm, string.Format("Некоторые записи не корректны и не были сохранены.\r\nПожалуйста, исправьте неполные записи, которым соответствует(ют) номер(а) {0}.",
						str), "Некорректные записи", MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}
				#endregion
			}
			else
			{
				AutoOwner[] cd = listView.GetChangedDescriptions(true);
				for (int i = 0; i < cd.Length; i++)
				{
					if (cd[i].Correct)
					{
						try
						{
							CarOwnersRequester.AddCar(cd[i], true);
						}
						catch (Exception ex)
						{
							Log.AddLog(ex);
							MessageBox.Show(string.Format("Автомобиль {0} не добавлен. Описание ошибки: {1}",
								cd[i].CarNo, ex.Message), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}

			buttonSave.Enabled = false;
			// Cached data is dropped after writing so later reads reload from the store.
			DBCache.FlushCache();
            DBPreHelper.Instance.ClearLists();
        }

		/// <summary>
		/// Returns false only when the user picks Cancel in the warning dialog; every other path
		/// allows closing. For example, with duplicates and incomplete records both present, the
		/// two sentences are joined with a line break and a Yes/No/Cancel question is added.
		/// Without problems, a plain Yes/No prompt appears that defaults to No. Answering No sets
		/// _needNotSave.
		/// </summary>
		public bool BeforeClose()
		{
            if (_needNotSave)
                return true;

            string message = null;
            if (deleteList.Count > 0 || listView.IsUnsavedChangedExists)
            {
                #region Save

                if (!_duplicateNumbersDelited)
                {
                    string dNums = listView.GetDuplicatingNumbersStrubg();
                    if (!string.IsNullOrEmpty(dNums))
                        message = string.Format("Номера {0} дублируются.\r\nБудет сохранен последний из дублирующихся номеров.", dNums);

                }

                StringBuilder sb = new StringBuilder();
                // Only the incomplete records are listed here; the save itself skips them.
                AutoOwner[] cd = listView.GetChangedDescriptions(false);
                for (int i = 0; i < cd.Length; i++)
                {
                    if (!cd[i].Correct)
                    {
                        if (sb.Length > 1)
                            sb.Append(", ");

                        sb.Append(cd[i].CarNo);
                    }
                }

                if (sb.Length > 0)
                {
                    if (message != null)
                        message += "\r\n";
                    else
                        message = "";
                    message += string.Format("Неполные записи, которым соответствует(ют) номер(а) {0}, не будут сохранены.",
                        sb);
                }

                if (message != null)
                {
                    message += "\r\n\r\nБудут сохранены только корректные записи.\r\nСохранить изменения?";
                    DialogResult dr = MessageBox.Show(this.ParentForm, message,
                        "Некорректные записи будут потеряны",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                    if (DialogResult.Cancel == dr)
                    {
                        return false;
                    }
                    else
                        if (DialogResult.Yes == dr)
                        {
                            // The flag is raised only for the length of this call, so a later
                            // press of the save button goes through the full duplicate check
                            // again.
                            _checkedAlready = true;
                            buttonSave_Click(null, null);
                            _checkedAlready = false;
                        }
                        else
                            _needNotSave = true;
                }
                else if (DialogResult.Yes == MessageBox.Show(this.ParentForm, "Список автомобилей был изменен. Сохранить изменения?",
                    "Несохраненные изменения", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2))
                {
                    _checkedAlready = true;
                    buttonSave_Click(null, null);
                    _checkedAlready = false;
                }
                else
                    _needNotSave = true;
                #endregion  
            }


            return true;
		}

		/// <summary>
		/// Reports whether the list view considers every row correct.
		/// </summary>
		public bool ClosePossible => listView.IsAllCorrect;


	    /// <summary>
	    /// Queues the previous number so the save deletes the record stored under it before adding
	    /// the renamed one.
	    /// </summary>
	    void AutoOwner_CarNoChanged(string oldCarNo)
	    {
		    deleteList.Add(oldCarNo);
	    }

		/// <summary>
		/// Only enables the save button; the button is disabled again at the end of
		/// buttonSave_Click.
		/// </summary>
		void listView_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
		{
			if (!buttonSave.Enabled && listView.IsUnsavedChangedExists)
				buttonSave.Enabled = true;
		}
		#endregion

		#region Для работы AutoGroup

		/// <summary>
		/// Opens the group dialog only when something is selected. The chosen name is applied
		/// through form_GroupChanged.
		/// </summary>
		void buttonMoveToGroup_Click(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count > 0)
			{
				GroupNameDialogForm form = new GroupNameDialogForm();
				form.GroupChanged += form_GroupChanged;
				form.ShowDialog(this);
			}
		}

		void form_GroupChanged(string groupName)
		{
			// Sets Division on each selected record and writes the record back to the same
			// position in the collection.
			foreach (ListViewItem lvi in listView.SelectedItems)
			{
				AutoOwner cb = (AutoOwner) listView.Items[lvi.Index];
                cb.Division = groupName;
				listView.Items[lvi.Index] = cb;
			}
		}

		#endregion

		/// <summary>
		/// The move and delete buttons are enabled exactly when at least one row is selected.
		/// </summary>
		void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count > 0)
			{
				buttonMoveToGroup.Enabled = true;
				buttonDeleteGroup.Enabled = true;
				return;
			}

			buttonMoveToGroup.Enabled = false;
			buttonDeleteGroup.Enabled = false;
		}

		/// <summary>
		/// Если в каком-либо поле ввода есть фокус, то теряет его (завершает редактирование поля). В противном случае ничего не происходит.
		/// </summary>
		public void EndEditing()
		{
			listView.EndEditing(true);
		}

        private void exportButton_Click(object sender, EventArgs e)
        {
            // Exports the loaded array, not the rows currently in the list.
            using (var carExportDialog = new CarExportDialog(_autoOwners))
                carExportDialog.ShowDialog();
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // Only an OK result reloads the list, and the reload throws away any unsaved edits and
            // pending deletions.
            using (var importDialog = new CarImportDialog())
            {
                if (importDialog.ShowDialog() == DialogResult.OK)
                    RefreshAutoOwners();
            }
        }
    }
}
