/*
 * Lets the user edit the list of group descriptions in a list view and write those edits back
 * through GroupsRequestor. RefreshGroups loads every stored description into the list. The add and
 * delete handlers change only the in-memory list; deleting a group that already has a stored ID
 * also queues its name in deleteListNames. The save handler sends the queued deletions first, then
 * stops if any names are duplicated, and otherwise adds each changed description and reloads.
 * BeforeClose tells the host whether closing may go ahead, offering to save pending edits first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Lists
{
	public class GroupRulesControl : UserControl
	{
		private Panel panelMain;
		private Alrelin.BL.BaseControls.ListViews.ListViewGroups listView;
		private ColumnHeaderEx columnHeaderEx1;
		private ColumnHeaderEx columnHeaderEx2;
		private ColumnHeaderEx columnHeaderEx3;
		private ColumnHeaderEx columnHeaderEx4;
		private ColumnHeaderEx columnHeaderEx5;
		private ColumnHeaderEx columnHeaderEx6;
		private ColumnHeaderEx columnHeaderEx7;
		private Button buttonAddGroup;
		private Button buttonDeleteGroup;
		private Button buttonSave;
		private ToolTip toolTip1;
		private Label label1;
		private IContainer components;
		/// <summary>
		/// Set when the user declines to save in BeforeClose, so later BeforeClose calls return
		/// true without asking again; RefreshGroups clears it.
		/// </summary>
		private bool _needNotSave;
		/// <summary>
		/// Holds names of removed groups whose ID is nonzero; groups added in this session and
		/// never stored are not queued. Emptied by the save handler.
		/// </summary>
		private ArrayList deleteListNames = new ArrayList();

		public GroupRulesControl()
		{
			InitializeComponent();
			listView.ListChanged += listView_ListChanged;
			listView.SelectedIndexChanged += listView_SelectedIndexChanged;
			Dock = DockStyle.Fill;
			// Loads the groups at construction, after the ListChanged handler is attached, so the
			// control shows data as soon as it is created.
			RefreshGroups();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GroupRulesControl));
			panelMain = new Panel();
			listView = new Alrelin.BL.BaseControls.ListViews.ListViewGroups();
			columnHeaderEx1 = new ColumnHeaderEx();
			columnHeaderEx5 = new ColumnHeaderEx();
			columnHeaderEx4 = new ColumnHeaderEx();
			columnHeaderEx3 = new ColumnHeaderEx();
			columnHeaderEx7 = new ColumnHeaderEx();
			columnHeaderEx2 = new ColumnHeaderEx();
			columnHeaderEx6 = new ColumnHeaderEx();
			buttonAddGroup = new Button();
			buttonDeleteGroup = new Button();
			buttonSave = new Button();
			toolTip1 = new ToolTip(components);
			label1 = new Label();
			panelMain.SuspendLayout();
			SuspendLayout();
			// 
			// panelMain
			// 
			panelMain.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
			 | AnchorStyles.Left)
			 | AnchorStyles.Right)));
			panelMain.Controls.Add(listView);
			panelMain.Location = new System.Drawing.Point(0, 24);
			panelMain.Name = "panelMain";
			panelMain.Size = new System.Drawing.Size(800, 576);
			panelMain.TabIndex = 2;
			// 
			// listView
			// 
			listView.Columns.AddRange(new ColumnHeaderEx[] {
				columnHeaderEx1,
				columnHeaderEx5,
				columnHeaderEx4,
				columnHeaderEx3,
				columnHeaderEx7,
				columnHeaderEx2,
				columnHeaderEx6});
			listView.Dock = DockStyle.Fill;
			listView.FullRowSelect = true;
			listView.GridLines = true;
			listView.HideSelection = false;
			listView.IsOnNewItem = false;
			listView.Location = new System.Drawing.Point(0, 0);
			listView.Name = "listView";
			listView.Size = new System.Drawing.Size(800, 576);
			listView.TabIndex = 3;
			listView.View = View.Details;
			// 
			// columnHeaderEx1
			// 
			columnHeaderEx1.PropertyName = "Name";
			columnHeaderEx1.Text = "Группа";
			columnHeaderEx1.ToolTipText = "";
			columnHeaderEx1.Width = 92;
			// 
			// columnHeaderEx5
			// 
			columnHeaderEx5.PropertyName = "GroupAccess";
			columnHeaderEx5.Text = "Доступ";
			columnHeaderEx5.ToolTipText = "";
			columnHeaderEx5.Width = 88;
			// 
			// columnHeaderEx4
			// 
			columnHeaderEx4.PropertyName = "IsImageNeedSave";
			columnHeaderEx4.Text = "Изображения";
			columnHeaderEx4.ToolTipText = "";
			columnHeaderEx4.Width = 88;
			// 
			// columnHeaderEx3
			// 
			columnHeaderEx3.PropertyName = "Information";
			columnHeaderEx3.Text = "Информация";
			columnHeaderEx3.ToolTipText = "";
			columnHeaderEx3.Width = 136;
			// 
			// columnHeaderEx7
			// 
			columnHeaderEx7.PropertyName = "GroupMacros";
			columnHeaderEx7.Text = "Макрос";
			columnHeaderEx7.ToolTipText = "";
			columnHeaderEx7.Width = 177;
			// 
			// columnHeaderEx2
			// 
			columnHeaderEx2.PropertyName = "GroupСolor";
			columnHeaderEx2.Text = "Цвет группы";
			columnHeaderEx2.ToolTipText = "";
			columnHeaderEx2.Width = 181;
			// 
			// columnHeaderEx6
			// 
			columnHeaderEx6.PropertyName = "PathToBleep";
			columnHeaderEx6.Text = "Звуковой сигнал";
			columnHeaderEx6.ToolTipText = "";
			columnHeaderEx6.Width = 196;
			// 
			// buttonAddGroup
			// 
			buttonAddGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonAddGroup.Image")));
			buttonAddGroup.Location = new System.Drawing.Point(0, 0);
			buttonAddGroup.Name = "buttonAddGroup";
			buttonAddGroup.Size = new System.Drawing.Size(24, 23);
			buttonAddGroup.TabIndex = 21;
			toolTip1.SetToolTip(buttonAddGroup, "Создать новую группу");
			buttonAddGroup.Click += buttonAddGroup_Click;
			// 
			// buttonDeleteGroup
			// 
			buttonDeleteGroup.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteGroup.Image")));
			buttonDeleteGroup.Location = new System.Drawing.Point(24, 0);
			buttonDeleteGroup.Name = "buttonDeleteGroup";
			buttonDeleteGroup.Size = new System.Drawing.Size(24, 23);
			buttonDeleteGroup.TabIndex = 22;
			toolTip1.SetToolTip(buttonDeleteGroup, "Удалить выделенную группу");
			buttonDeleteGroup.Click += buttonDeleteGroup_Click;
			// 
			// buttonSave
			// 
			buttonSave.Enabled = false;
			buttonSave.Image = ((System.Drawing.Image)(resources.GetObject("buttonSave.Image")));
			buttonSave.Location = new System.Drawing.Point(48, 0);
			buttonSave.Name = "buttonSave";
			buttonSave.Size = new System.Drawing.Size(24, 23);
			buttonSave.TabIndex = 23;
			toolTip1.SetToolTip(buttonSave, "Сохранить список групп");
			buttonSave.Click += buttonSave_Click;
			// 
			// label1
			// 
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label1.Location = new System.Drawing.Point(199, 4);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(144, 16);
			label1.TabIndex = 25;
			label1.Text = "Управление группами";
			// 
			// GroupRulesControl
			// 
			Controls.Add(label1);
			Controls.Add(buttonSave);
			Controls.Add(buttonDeleteGroup);
			Controls.Add(buttonAddGroup);
			Controls.Add(panelMain);
			Name = "GroupRulesControl";
			Size = new System.Drawing.Size(800, 600);
			panelMain.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void RefreshGroups()
		{
			// The reset comes before loading, so a null or empty result still leaves the save
			// button disabled and the list empty.
			buttonSave.Enabled = false;
			_needNotSave = false;
			listView.Items.Clear();
			GroupDescription[] descriptions = GroupsRequestor.GetAllDescription();
			if (descriptions == null || descriptions.Length == 0)
			{
				return;
			}
			for (int i = 0; i < descriptions.Length; i++)
			{
				// Clearing the flag before adding marks loaded rows as unchanged, so later change
				// checks see only edits made after loading.
				descriptions[i].IsChanged = false;
				listView.Items.Add(descriptions[i]);
			}
		}

		private void buttonAddGroup_Click(object sender, EventArgs e)
		{
			ArrayList arrayList = new ArrayList();
			int lines_count = listView.Items.Count;
			for (int i = 0; i < lines_count; ++i)
			{
				string line = ((GroupDescription)listView.Items[i]).Name;
				arrayList.Add(line);
			}
			string[] lines = (string[])arrayList.ToArray(typeof(string));
			lines_count = lines.Length;
			// The scan restarts from the first name after each hit, because names can be in any
			// order. Example: if suffixes 1 and 2 are taken, the first pass hits 1 and tries 2,
			// the next pass hits 2 and tries 3, and a pass with no match proposes suffix 3.
			int addValue = 1;
			bool flag;
			string new_group_name;
			do
			{
				flag = false;
				new_group_name = "новая группа " + addValue;
				for (int i = 0; i < lines_count; ++i)
				{
					if (lines[i] == new_group_name)
					{
						flag = true;
						addValue++;
						break;
					}
				}
			} while (flag);


			// The dialog gets CheckGroupName as its validator and the proposed name as its start
			// value. A row is added only on OK, and it is not stored until the save button is
			// used.
			using (AddGroupForm dlg = new AddGroupForm(CheckGroupName, new_group_name))
			{
				dlg.ShowDialog(ParentForm);
				if (dlg.Result != DialogResult.OK)
				{
					return;
				}
				GroupDescription newDescription = new GroupDescription(dlg.GroupName);
				listView.Items.Add(newDescription);
			}
		}

		/// <summary>
		/// Rejects any name the GroupDescription rule refuses. It also rejects an exact,
		/// case-sensitive match with any name already in the list, including unsaved ones.
		/// </summary>
		private bool CheckGroupName(string groupName)
		{
			if (!GroupDescription.CheckGroupName(groupName))
			{
				return false;
			}
			for (int i = 0; i < listView.Items.Count; ++i)
			{
				if (((GroupDescription)listView.Items[i]).Name == groupName)
				{
					return false;
				}
			}
			return true;
		}

		private void buttonDeleteGroup_Click(object sender, EventArgs e)
		{
			// With several rows selected, one confirmation covers them all and the default group
			// is kept back afterwards. With one row selected, the default group is refused before
			// any confirmation is asked.
			if (listView.SelectedItems.Count > 1)
			{
				if (DialogResult.Yes ==
					MessageBox.Show(ParentForm, "Удалить выделенные группы?", "Удаление групп", MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
				{
					int n = listView.SelectedItems.Count;
					GroupDescription defaultGroup = null;
					for (int i = 0; i < n; ++i)
					{
						// Each pass removes the current selection, so SelectedObject moves to the
						// next selected group; the count is taken once beforehand because the
						// collection shrinks. The default group is set aside and put back afterwards.
						GroupDescription gd = (GroupDescription)listView.SelectedObject;
						listView.Items.Remove(gd);
						if (gd.IsDefaultGroup)
						{
							defaultGroup = gd;
							continue;
						}
						if (gd.ID != 0)
						{
							deleteListNames.Add(gd.Name);
						}
					}
					// The default group is added back at the end of the list, not at its former
					// position.
					if (defaultGroup != null)
					{
						listView.Items.Add(defaultGroup);
						MessageBox.Show(ParentForm, "Нельзя удалить группу, задающую политику по умолчанию",
							"Удаление политики по-умолчанию",
							MessageBoxButtons.OK,
							MessageBoxIcon.Information);
					}
					buttonSave.Enabled = true;
				}
			}
			else
			{
				GroupDescription gd = (GroupDescription)listView.SelectedObject;
				if (gd == null)
				{
					return;
				}
				if (gd.IsDefaultGroup)
				{
					MessageBox.Show(ParentForm, "Нельзя удалить группу, задающую политику по умолчанию",
						"Удаление политики по-умолчанию",
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					return;
				}
				if (DialogResult.Yes ==
					MessageBox.Show(ParentForm, string.Format("Удалить группу \"{0}\"?", gd.Name),
						"Удаление группы", MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
				{
					listView.Items.Remove(gd);
					if (gd.ID != 0)
					{
						deleteListNames.Add(gd.Name);
					}
					buttonSave.Enabled = true;
				}
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			// Deletions are sent before the duplicate check, so they take effect even when the
			// save then stops. flagEdit records that any were sent, so the cache is flushed on the
			// early returns too.
			bool flagEdit = deleteListNames.Count != 0;
			for (int i = 0; i < deleteListNames.Count; i++)
			{
				GroupsRequestor.DeleteGroup((string)deleteListNames[i]);
			}
			deleteListNames.Clear();
			string groupNames = listView.GetDuplicatingGroupsNames();
			if (!string.IsNullOrEmpty(groupNames))
			{
				MessageBox.Show(ParentForm, string.Format("Названия групп \"{0}\" дублируются.\r\nПожалуйста, исправьте дублирующиеся названия для продолжения.", groupNames),
					"Дублирующиеся названия групп", MessageBoxButtons.OK, MessageBoxIcon.Error);
				if (flagEdit)
				{
					Alrelin.BL.BD.DBCache.FlushCache();
				}
				return;
			}
			GroupDescription[] changedDescriptions = listView.GetChangedDescriptions(true);
			if (changedDescriptions.Length == 0)
			{
				buttonSave.Enabled = false;
				if (flagEdit)
				{
					Alrelin.BL.BD.DBCache.FlushCache();
				}
				return;
			}
			// Each description is sent on its own. A failure is logged and shown, and the loop
			// goes on with the rest; the reload that follows replaces every row with what the
			// store returns.
			for (int i = 0; i < changedDescriptions.Length; i++)
			{
				try
				{
					GroupsRequestor.AddGroup(changedDescriptions[i]);
				}
				catch (Exception ex)
				{
					Alrelin.Extentions.Loging.Log.AddLog(ex);
					MessageBox.Show(string.Format(@"Группа {0} не добавлена. Описание ошибки: {1}", changedDescriptions[i].Name, ex.Message),
						Alrelin.AppFramework.App.Name,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
			RefreshGroups();
			Alrelin.BL.BD.DBCache.FlushCache();
		}

		/// <summary>
		/// Returns false only when names are duplicated and the user chooses not to close.
		/// Otherwise it returns true, after saving if the user agrees.
		/// </summary>
		public bool BeforeClose()
		{
			if (_needNotSave)
			{
				return true;
			}
			if (deleteListNames.Count != 0 || listView.IsUnsavedChangedExists)
			{
				string groupNames = listView.GetDuplicatingGroupsNames();
				if (!string.IsNullOrEmpty(groupNames))
				{
					return DialogResult.Yes == MessageBox.Show(ParentForm, string.Format("Названия групп \"{0}\" дублируются.\r\nЗакрыть окно без сохранения изменений?", groupNames),
										  "Дублирующиеся названия групп", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
				}
				if (DialogResult.Yes == MessageBox.Show(ParentForm, "Список групп был изменен. Сохранить изменения?",
								"Несохраненные изменения", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
				{
					buttonSave_Click(null, null);
				}
				else
				{
					_needNotSave = true;
				}
			}
			return true;
		}

		private void listView_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
		{
			// This handler only ever enables the button; RefreshGroups and the save handler are
			// what disable it.
			if (!buttonSave.Enabled && listView.IsUnsavedChangedExists)
			{
				buttonSave.Enabled = true;
			}
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// When reading the selection throws a null reference, the catch disables the
				// delete button instead.
				GroupDescription gd = (GroupDescription)listView.SelectedObject;
				buttonDeleteGroup.Enabled = !gd.IsDefaultGroup;
			}
			catch (NullReferenceException)
			{
				buttonDeleteGroup.Enabled = false;
			}
		}

		public void EndEditing()
		{
			this.listView.EndEditing(true);
		}
	}
}
