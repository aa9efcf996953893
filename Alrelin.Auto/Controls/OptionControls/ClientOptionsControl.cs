/*
 * Lets the operator pick the group that remotely registered cars are added to. LoadParams fills
 * the list with a placeholder item meaning "operator chooses", followed by group names from
 * GroupsRequestor, and selects the stored group. AcceptChanges turns the selection back into a
 * group id for DCRServerOptions.Client, storing -1 for the placeholder or for any group whose id
 * cannot be resolved.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alrelin.AppFramework.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Groups;
using static Alrelin.BL.BD.Registry;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.OptionControls
{
	public class ClientOptionsControl : OptionsControlBase
	{
		private IContainer components;
		private ToolTip toolTip1;
		private Label label1;
		private GroupBox groupBox3;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private ComboBox comboBoxGrName;

		/// <summary>
		/// Always item 0 of the list; selecting it stores -1.
		/// </summary>
		public const string UserMayChangeGroup = "[на выбор оператора]";

		public ClientOptionsControl(): base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Dock = DockStyle.Fill;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			label1 = new System.Windows.Forms.Label();
			groupBox3 = new System.Windows.Forms.GroupBox();
			label2 = new System.Windows.Forms.Label();
			comboBoxGrName = new System.Windows.Forms.ComboBox();
			label3 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			groupBox3.SuspendLayout();
			SuspendLayout();
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(32, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(48, 16);
			label1.TabIndex = 0;
			label1.Text = "Разное";
			// 
			// groupBox3
			// 
			groupBox3.Controls.Add(label3);
			groupBox3.Controls.Add(comboBoxGrName);
			groupBox3.Controls.Add(label2);
			groupBox3.Controls.Add(label1);
			groupBox3.Controls.Add(label4);
			groupBox3.Controls.Add(label5);
			groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
			groupBox3.Location = new System.Drawing.Point(0, 0);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(973, 470);
			groupBox3.TabIndex = 32;
			groupBox3.TabStop = false;
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(8, 32);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(296, 32);
			label2.TabIndex = 1;
			label2.Text = "Добавлять удаленно зарегистрированные автомобили в группу:";
			// 
			// comboBoxGrName
			// 
			comboBoxGrName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxGrName.Location = new System.Drawing.Point(55, 72);
			comboBoxGrName.Name = "comboBoxGrName";
			comboBoxGrName.Size = new System.Drawing.Size(184, 21);
			comboBoxGrName.TabIndex = 2;
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(16, 104);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(288, 48);
			label3.TabIndex = 3;
			label3.Text = "В какую группу будет добавлятся автомобиль при удаленной регистрации с помощью Domination АВТО Клиента.";
			// 
			// label4
			// 
			label4.Location = new System.Drawing.Point(16, 152);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(288, 48);
			label4.TabIndex = 3;
			label4.Text = "Если стоит значение \"на выбор оператора\" - значит, оператор сам сможет выбирать, в какую группу добавлять автомобиль.";
			// 
			// label5
			// 
			label5.Location = new System.Drawing.Point(16, 200);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(288, 48);
			label5.TabIndex = 3;
			label5.Text = "При удалении этой группы, все зарегистрированные автомобили автоматически будут перенесены в группу \"[политика по умолчанию]\".";
			// 
			// ClientOptionsControl
			// 
			Controls.Add(groupBox3);
			Name = "ClientOptionsControl";
			Size = new System.Drawing.Size(973, 470);
			groupBox3.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Реализация сохранения
		/// </summary>
		public override void AcceptChanges()
		{
			if (!_base_alreadyLoad)
				return;

			if (comboBoxGrName.SelectedIndex == 0)
			{
				DCRServerOptions.Client.SetGroupIdClientRegistry(-1);
			}
			else
			{
				int groupId = -1;
				string dba = comboBoxGrName.SelectedItem.ToString();
				if (dba != null && dba != string.Empty)
				{
					// The shown name is converted with ToDBName before lookup, the reverse of
					// FromDBName in LoadParams; a missing group or an ID of 0 leaves groupId at
					// -1, the same as the placeholder.
					dba = GroupDescription.ToDBName(dba);
					GroupDescription groupDescription = GroupsRequestor.GetDescription(dba);
					if (groupDescription != null && groupDescription.ID > 0)
					{
						groupId = (int)(groupDescription.ID);
					}
				}
				DCRServerOptions.Client.SetGroupIdClientRegistry(groupId);
			}
		}

		/// <summary>
		/// Реализация загрузки параметров из БД
		/// </summary>
		protected override void LoadParams()
		{
			string[] groupsName = GroupsRequestor.GetGroupsNameEx();
			comboBoxGrName.Items.Add(UserMayChangeGroup);
			comboBoxGrName.Items.AddRange(groupsName);

			int groupId = DCRServerOptions.Client.GetGroupIdClientRegistry();
			if (groupId == -1)
			{
				comboBoxGrName.SelectedIndex = 0;
			}
			else
			{
				// The database name is converted with FromDBName so it matches the names shown in
				// the list.
				string groupName = GroupsRequestor.GetDescription((uint)groupId).Name;
				int index;
				if (groupName != null)
				{
					groupName = GroupDescription.FromDBName(groupName);
					index = comboBoxGrName.FindStringExact(groupName);
				}
				else
				{
					index = -1;
				}

				// A group with no name, or one not in the list, falls back to the placeholder, so
				// the next AcceptChanges stores -1.
				if (index == -1)
				{
					comboBoxGrName.SelectedIndex = 0;
				}
				else
				{
					comboBoxGrName.SelectedIndex = index;
				}
			}
		}
	}
}
