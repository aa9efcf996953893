/*
 * Edits operator accounts and their rights. The user list on the left is filled from
 * UserRequester, and picking a name maps it through _tableUsers to an id that ChangeUser loads.
 * Each load keeps the stored record in _loadedUR and an editable clone in _showedUR. Checkbox
 * handlers and list changes write into the clone and call CheckEquals, which toggles Save. Toolbar
 * buttons add, delete, re-password and save users through UserRequester and AccessRequester. The
 * _onLoad and _onMyChange flags stop the form's own updates from re-entering its edit and
 * selection handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AppFramework.BaseControls;
using ListViewEx;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.Users;
using Mirivio.Extentions.Configuration;

namespace Alrelin.Auto.Controls.Lists
{
  /// <summary>
  /// Window for editing operator accounts and rights. It keeps two copies of the selected user's
  /// rights: _loadedUR holds what is stored and _showedUR holds what is being edited. The Save
  /// button is enabled only while the two differ.
  /// </summary>
  public class UserAccessEditForm : Form
  {

    /// <summary>
    /// Rebuilt by RefreshUsersMenu and kept in step with listBoxUsers by DeleteUser and NewUser.
    /// The selection handler relies on every listed name having an entry here.
    /// </summary>
    private Hashtable _tableUsers;
    /// <summary>
    /// Read once in the constructor. SetChannelNames uses it to choose where the channel names come
    /// from.
    /// </summary>
    private Mirivio.Extentions.Configuration.Implimentation.Config _config;

    public UserAccessEditForm()
    {
      // Must be assigned before SetChannelNames, which reads IsMaxiVersion and ApplicationKey from
      // it.
      _config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;
      // This must run before InitializeComponent, because InitializeComponent adds columnChannel
      // to listView. If the order is swapped, that array is still null when it is added.
      SetChannelNames();
      InitializeComponent();
      // Only fills the list. No row is selected, so no user is loaded yet.
      RefreshUsersMenu();
      // Subscribed only after the designer setup, so building the controls does not raise
      // ListChanged before any user is loaded.
      listView.Items.ListChanged += Items_ListChanged;
      // No user is selected yet, so the editors stay disabled until LoadUserRights or NewUser
      // runs.
      SetEnabled(false);
      // _loadedUR is still null here, so this call disables Save.
      CheckEquals();
    }

    void RefreshUsersMenu()
    {
      // A null result leaves both the list and the table empty.
      USER[] users = UserRequester.UsersNames();
      listBoxUsers.Items.Clear();

      // Maps each user name to its id. Add throws if two users share a name.
      _tableUsers = new Hashtable();

      if (users != null)
      {
        for (int i = 0; i < users.Length; i++)
        {
          listBoxUsers.Items.Add(users[i].name);
          _tableUsers.Add(users[i].name, users[i].id);
        }
      }

    }

    /// <summary>
    /// Save and New user are not touched here. Save is driven by CheckEquals, and a new user can be
    /// added even when no user is loaded.
    /// </summary>
    void SetEnabled(bool enabled)
    {
      groupBox2.Enabled = enabled;
      listView.Enabled = enabled;
      buttonChangePsw.Enabled = enabled;
      buttonDeleteUser.Enabled = enabled;
    }

    /// <summary>
    /// Builds one setting-name column plus one column per channel, so the column count is the
    /// number of names plus one. Example: two channels give three columns. In the maxi version all
    /// channel names are used; otherwise only those for the application key.
    /// </summary>
    void SetChannelNames()
    {
      string[] names;
      if (_config.IsMaxiVersion)
      {
        names = ChannelsRequester.AllChannelNames();
      }
      else
      {
        names = ChannelsRequester.ChannelsNamesByAppKey(_config.ApplicationKey);
      }
      // The first column shows the setting name. Each channel column binds to a property named
      // "Channel" plus its index: with three channels these are Channel0, Channel1 and Channel2.
      List<ColumnHeaderEx> columns = new List<ColumnHeaderEx>();

      columns.Add(new ColumnHeaderEx() { PropertyName = "SettingsName", Text = "", ToolTipText = "", Width=203  });
      

      for (int i = 0; i < names.Length; i++)
      {
        columns.Add(new ColumnHeaderEx() { PropertyName = "Channel" + i, Text = names[i], ToolTipText = "", Width = 95 });
      }

      columnChannel = columns.ToArray();
    }

    /// <summary>
    /// Pushes ur into the global checkboxes and the per-channel list, then enables the editors and
    /// selects ur's name in the list. The rows come from ur's four collections in this order:
    /// Correction, Request, Parking, Remote. ChangeUser and NewUser pass _showedUR here.
    /// </summary>
    public void LoadUserRights(UserRights ur)
    {
      // While _onLoad is set, the checkbox handlers and ListChanged ignore the changes made by
      // this method. Without it, loading would write back into _showedUR and mark the user as
      // changed.
      _onLoad = true;
      try
      {


        checkBoxListsEdit.Checked = ur.ChangeListsAllow;
        checkBoxCarReg.Checked = ur.RegNewCarAllow;
        checkBoxEdit.Checked = ur.RegOldCarAllow;
        checkBoxUncorAllwd.Checked = ur.UncorrectCarNoSaveAllow;
        checkBoxSaveUnkn.Checked = ur.UnknownCarNoSaveAllow;
        checkBoxDelUnkn.Checked = ur.UnknownCarNoDeleteAllow;
        checkBoxAllowHide.Checked = ur.AllowHide;
        checkBoxAllowExit.Checked = ur.AllowExit;
        checkBoxRemoteCarReg.Checked = ur.AllowRemoteCarRegistry;
        checkBoxRemoteEdit.Checked = ur.AllowRemoteCarEdit;
        
        listView.Items.Clear();
        foreach (var item in ur.Correction)
        {
          listView.Items.Add(item);
        }
        foreach (var item in ur.Request)
        {
          listView.Items.Add(item);
        }
        foreach (var item in ur.Parking)
        {
          listView.Items.Add(item);
        }
        foreach (var item in ur.Remote)
        {
          listView.Items.Add(item);
        }

        SetEnabled(true);

        // The admin account's delete button stays disabled even though SetEnabled just enabled it.
        if (ur.DoesHeAdmin)
        {
          buttonDeleteUser.Enabled = false;
        }

        // _onMyChange stops SelectedIndexChanged from calling ChangeUser again while the list
        // selection is synced to the loaded user.
        _onMyChange = true;
        try
        {
          listBoxUsers.ClearSelected();
          // IndexOf gives -1 when the name is not listed, which leaves nothing selected.
          listBoxUsers.SelectedIndex = listBoxUsers.Items.IndexOf(ur.Name);
        }
        finally
        {
          _onMyChange = false;
        }
      }
      finally
      {
        _onLoad = false;
      }
    }

    #region Designer
    private System.Windows.Forms.ToolBar toolBar1;
    private System.Windows.Forms.ToolBarButton buttonDeleteUser;
    private System.Windows.Forms.ToolBarButton buttonChangePsw;
    private System.Windows.Forms.ToolBarButton buttonChangeUser;
    private System.Windows.Forms.ToolBarButton buttonSave;
    private System.Windows.Forms.ImageList imageList1;
    private ToolBarButton toolBarButton1;
    private Panel panelUpper;
    private Panel panelCenter;
    /// <summary>
    /// Filled by SetChannelNames rather than by the designer code, and added to listView inside
    /// InitializeComponent.
    /// </summary>
    private ListViewEx.ColumnHeaderEx[] columnChannel;
    private CheckBox checkBoxEdit;
    private CheckBox checkBoxCarReg;
    private CheckBox checkBoxUncorAllwd;
    private GroupBox groupBox2;
    private Label label2;
    private ListViewEx.ListViewEx listView;
    private System.ComponentModel.IContainer components;
    private CheckBox checkBoxListsEdit;
    private Panel panel1;
    private GroupBox groupBox4;
    private ListBox listBoxUsers;
    private CheckBox checkBoxSaveUnkn;
    private CheckBox checkBoxDelUnkn;
    private CheckBox checkBoxAllowExit;
    private CheckBox checkBoxAllowHide;
    private ToolTip toolTip1;
    private CheckBox checkBoxRemoteCarReg;
    private CheckBox checkBoxRemoteEdit;

    /// <summary>
    /// Lays out the toolbar across the top, the user list docked left, the global checkboxes in the
    /// upper panel and the per-channel list filling the rest. Each checkbox's CheckedChanged is
    /// wired to its handler.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserAccessEditForm));
      this.toolBar1 = new System.Windows.Forms.ToolBar();
      this.buttonChangeUser = new System.Windows.Forms.ToolBarButton();
      this.buttonChangePsw = new System.Windows.Forms.ToolBarButton();
      this.buttonDeleteUser = new System.Windows.Forms.ToolBarButton();
      this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
      this.buttonSave = new System.Windows.Forms.ToolBarButton();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.panelUpper = new System.Windows.Forms.Panel();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.checkBoxRemoteEdit = new System.Windows.Forms.CheckBox();
      this.checkBoxRemoteCarReg = new System.Windows.Forms.CheckBox();
      this.checkBoxAllowExit = new System.Windows.Forms.CheckBox();
      this.checkBoxAllowHide = new System.Windows.Forms.CheckBox();
      this.checkBoxListsEdit = new System.Windows.Forms.CheckBox();
      this.label2 = new System.Windows.Forms.Label();
      this.checkBoxEdit = new System.Windows.Forms.CheckBox();
      this.checkBoxCarReg = new System.Windows.Forms.CheckBox();
      this.checkBoxUncorAllwd = new System.Windows.Forms.CheckBox();
      this.checkBoxSaveUnkn = new System.Windows.Forms.CheckBox();
      this.checkBoxDelUnkn = new System.Windows.Forms.CheckBox();
      this.listBoxUsers = new System.Windows.Forms.ListBox();
      this.panelCenter = new System.Windows.Forms.Panel();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.listView = new ListViewEx.ListViewEx();
      this.panel1 = new System.Windows.Forms.Panel();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.panelUpper.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.panelCenter.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolBar1
      // 
      this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.buttonChangeUser,
            this.buttonChangePsw,
            this.buttonDeleteUser,
            this.toolBarButton1,
            this.buttonSave});
      this.toolBar1.DropDownArrows = true;
      this.toolBar1.ImageList = this.imageList1;
      this.toolBar1.Location = new System.Drawing.Point(0, 0);
      this.toolBar1.Name = "toolBar1";
      this.toolBar1.ShowToolTips = true;
      this.toolBar1.Size = new System.Drawing.Size(770, 28);
      this.toolBar1.TabIndex = 0;
      this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
      // 
      // buttonChangeUser
      // 
      this.buttonChangeUser.ImageIndex = 0;
      this.buttonChangeUser.Name = "buttonChangeUser";
      this.buttonChangeUser.ToolTipText = "Новый пользователь";
      // 
      // buttonChangePsw
      // 
      this.buttonChangePsw.ImageIndex = 2;
      this.buttonChangePsw.Name = "buttonChangePsw";
      this.buttonChangePsw.ToolTipText = "Изменить пароль";
      // 
      // buttonDeleteUser
      // 
      this.buttonDeleteUser.ImageIndex = 1;
      this.buttonDeleteUser.Name = "buttonDeleteUser";
      this.buttonDeleteUser.ToolTipText = "Удалить пользователя";
      // 
      // toolBarButton1
      // 
      this.toolBarButton1.Name = "toolBarButton1";
      this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // buttonSave
      // 
      this.buttonSave.ImageIndex = 3;
      this.buttonSave.Name = "buttonSave";
      this.buttonSave.ToolTipText = "Сохранить изменения";
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "");
      this.imageList1.Images.SetKeyName(1, "");
      this.imageList1.Images.SetKeyName(2, "");
      this.imageList1.Images.SetKeyName(3, "");
      // 
      // panelUpper
      // 
      this.panelUpper.Controls.Add(this.groupBox2);
      this.panelUpper.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelUpper.Location = new System.Drawing.Point(160, 0);
      this.panelUpper.Name = "panelUpper";
      this.panelUpper.Size = new System.Drawing.Size(606, 168);
      this.panelUpper.TabIndex = 1;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.checkBoxRemoteEdit);
      this.groupBox2.Controls.Add(this.checkBoxRemoteCarReg);
      this.groupBox2.Controls.Add(this.checkBoxAllowExit);
      this.groupBox2.Controls.Add(this.checkBoxAllowHide);
      this.groupBox2.Controls.Add(this.checkBoxListsEdit);
      this.groupBox2.Controls.Add(this.label2);
      this.groupBox2.Controls.Add(this.checkBoxEdit);
      this.groupBox2.Controls.Add(this.checkBoxCarReg);
      this.groupBox2.Controls.Add(this.checkBoxUncorAllwd);
      this.groupBox2.Controls.Add(this.checkBoxSaveUnkn);
      this.groupBox2.Controls.Add(this.checkBoxDelUnkn);
      this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox2.Location = new System.Drawing.Point(0, 0);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(606, 168);
      this.groupBox2.TabIndex = 25;
      this.groupBox2.TabStop = false;
      // 
      // checkBoxRemoteEdit
      // 
      this.checkBoxRemoteEdit.Location = new System.Drawing.Point(303, 104);
      this.checkBoxRemoteEdit.Name = "checkBoxRemoteEdit";
      this.checkBoxRemoteEdit.Size = new System.Drawing.Size(297, 32);
      this.checkBoxRemoteEdit.TabIndex = 29;
      this.checkBoxRemoteEdit.Text = "Разрешить удаленное редактирование автомобильного номера и направления движениия" +
    "";
      this.toolTip1.SetToolTip(this.checkBoxRemoteEdit, "Данный пользователь сможет редактировать события в базе данных с помощью ПО \"Domi" +
        "nation АВТО Клиент\"");
      this.checkBoxRemoteEdit.CheckedChanged += checkBoxRemoteEdit_CheckedChanged;
      // 
      // checkBoxRemoteCarReg
      // 
      this.checkBoxRemoteCarReg.Location = new System.Drawing.Point(303, 141);
      this.checkBoxRemoteCarReg.Name = "checkBoxRemoteCarReg";
      this.checkBoxRemoteCarReg.Size = new System.Drawing.Size(288, 18);
      this.checkBoxRemoteCarReg.TabIndex = 28;
      this.checkBoxRemoteCarReg.Text = "Разрешить удаленную регистрацию автомобилей";
      this.toolTip1.SetToolTip(this.checkBoxRemoteCarReg, "Данный пользователь сможет добавлять автомобили в группу \"зарегистрированные уда" +
        "ленно\" с помощью ПО \"Domination АВТО Клиент\"");
      this.checkBoxRemoteCarReg.CheckedChanged += checkBoxRemoteCarReg_CheckedChanged;
      // 
      // checkBoxAllowExit
      // 
      this.checkBoxAllowExit.Location = new System.Drawing.Point(15, 138);
      this.checkBoxAllowExit.Name = "checkBoxAllowExit";
      this.checkBoxAllowExit.Size = new System.Drawing.Size(258, 16);
      this.checkBoxAllowExit.TabIndex = 27;
      this.checkBoxAllowExit.Text = "Разрешить завершение работы программы";
      this.checkBoxAllowExit.CheckedChanged += new System.EventHandler(this.checkBoxAllowExit_CheckedChanged);
      // 
      // checkBoxAllowHide
      // 
      this.checkBoxAllowHide.Location = new System.Drawing.Point(15, 104);
      this.checkBoxAllowHide.Name = "checkBoxAllowHide";
      this.checkBoxAllowHide.Size = new System.Drawing.Size(273, 32);
      this.checkBoxAllowHide.TabIndex = 26;
      this.checkBoxAllowHide.Text = "Не запрашивать пароль при открытии программы из трея";
      this.checkBoxAllowHide.CheckedChanged += new System.EventHandler(this.checkBoxAllowHide_CheckedChanged);
      // 
      // checkBoxListsEdit
      // 
      this.checkBoxListsEdit.Location = new System.Drawing.Point(14, 23);
      this.checkBoxListsEdit.Name = "checkBoxListsEdit";
      this.checkBoxListsEdit.Size = new System.Drawing.Size(272, 16);
      this.checkBoxListsEdit.TabIndex = 24;
      this.checkBoxListsEdit.Text = "Редактирование списков автомобилей и групп";
      this.checkBoxListsEdit.CheckedChanged += new System.EventHandler(this.checkBoxListsEdit_CheckedChanged);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(32, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(120, 16);
      this.label2.TabIndex = 7;
      this.label2.Text = "Глобальные правила";
      // 
      // checkBoxEdit
      // 
      this.checkBoxEdit.Location = new System.Drawing.Point(14, 71);
      this.checkBoxEdit.Name = "checkBoxEdit";
      this.checkBoxEdit.Size = new System.Drawing.Size(258, 16);
      this.checkBoxEdit.TabIndex = 23;
      this.checkBoxEdit.Text = "Редактирование регистрационных карточек";
      this.checkBoxEdit.CheckedChanged += new System.EventHandler(this.checkBoxEdit_CheckedChanged);
      // 
      // checkBoxCarReg
      // 
      this.checkBoxCarReg.Location = new System.Drawing.Point(14, 47);
      this.checkBoxCarReg.Name = "checkBoxCarReg";
      this.checkBoxCarReg.Size = new System.Drawing.Size(272, 16);
      this.checkBoxCarReg.TabIndex = 22;
      this.checkBoxCarReg.Text = "Создание регистрационных карточек";
      this.checkBoxCarReg.CheckedChanged += new System.EventHandler(this.checkBoxCarReg_CheckedChanged);
      // 
      // checkBoxUncorAllwd
      // 
      this.checkBoxUncorAllwd.Location = new System.Drawing.Point(301, 22);
      this.checkBoxUncorAllwd.Name = "checkBoxUncorAllwd";
      this.checkBoxUncorAllwd.Size = new System.Drawing.Size(269, 16);
      this.checkBoxUncorAllwd.TabIndex = 20;
      this.checkBoxUncorAllwd.Text = "Разрешать сохранять некорректные номера";
      this.checkBoxUncorAllwd.CheckedChanged += new System.EventHandler(this.checkBoxUncorAllwd_CheckedChanged);
      // 
      // checkBoxSaveUnkn
      // 
      this.checkBoxSaveUnkn.Location = new System.Drawing.Point(301, 46);
      this.checkBoxSaveUnkn.Name = "checkBoxSaveUnkn";
      this.checkBoxSaveUnkn.Size = new System.Drawing.Size(269, 16);
      this.checkBoxSaveUnkn.TabIndex = 24;
      this.checkBoxSaveUnkn.Text = "Разрешать сохранять неопознанные номера";
      this.checkBoxSaveUnkn.CheckedChanged += new System.EventHandler(this.checkBoxSaveUnkn_CheckedChanged);
      // 
      // checkBoxDelUnkn
      // 
      this.checkBoxDelUnkn.Location = new System.Drawing.Point(301, 70);
      this.checkBoxDelUnkn.Name = "checkBoxDelUnkn";
      this.checkBoxDelUnkn.Size = new System.Drawing.Size(269, 16);
      this.checkBoxDelUnkn.TabIndex = 25;
      this.checkBoxDelUnkn.Text = "Разрешить удалять неопознанные номера";
      this.checkBoxDelUnkn.CheckedChanged += new System.EventHandler(this.checkBoxDelUnkn_CheckedChanged);
      // 
      // listBoxUsers
      // 
      this.listBoxUsers.Dock = System.Windows.Forms.DockStyle.Left;
      this.listBoxUsers.Location = new System.Drawing.Point(0, 0);
      this.listBoxUsers.Name = "listBoxUsers";
      this.listBoxUsers.Size = new System.Drawing.Size(160, 490);
      this.listBoxUsers.TabIndex = 26;
      this.listBoxUsers.SelectedIndexChanged += new System.EventHandler(this.listBoxUsers_SelectedIndexChanged);
      // 
      // panelCenter
      // 
      this.panelCenter.Controls.Add(this.groupBox4);
      this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelCenter.Location = new System.Drawing.Point(160, 168);
      this.panelCenter.Name = "panelCenter";
      this.panelCenter.Size = new System.Drawing.Size(606, 322);
      this.panelCenter.TabIndex = 2;
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.listView);
      this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox4.Location = new System.Drawing.Point(0, 0);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(606, 322);
      this.groupBox4.TabIndex = 1;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Настройки по каналам";
      // 
      // listView
      // 
      this.listView.Columns.AddRange(this.columnChannel);
      this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listView.FullRowSelect = true;
      this.listView.GridLines = true;
      this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listView.IsOnNewItem = true;
      this.listView.Location = new System.Drawing.Point(3, 16);
      this.listView.Name = "listView";
      this.listView.Size = new System.Drawing.Size(600, 303);
      this.listView.TabIndex = 0;
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.View = System.Windows.Forms.View.Details;
      // 
      // panel1
      // 
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Controls.Add(this.panelCenter);
      this.panel1.Controls.Add(this.panelUpper);
      this.panel1.Controls.Add(this.listBoxUsers);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 28);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(770, 494);
      this.panel1.TabIndex = 0;
      // 
      // UserAccessEditForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(770, 522);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.toolBar1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UserAccessEditForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Пользователи";
      this.panelUpper.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.panelCenter.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Routes each toolbar button to its action. The separator matches none of the branches.
    /// </summary>
    private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      if (e.Button == buttonChangePsw)
      {
        RenameUser();
      }
      else if (e.Button == buttonChangeUser)
      {
        NewUser();
      }
      else if (e.Button == buttonDeleteUser)
      {
        DeleteUser();
      }
      else if (e.Button == buttonSave)
      {
        SaveUser();
      }
    }

    /// <summary>
    /// The user record is written first, then the access rights, both from the edited copy.
    /// </summary>
    void SaveUser()
    {
      UserRequester.UpdateUser(_showedUR);

      AccessRequester.UpdateUserAccess(_showedUR);

      // When the edited user is the one logged in, the session rights are replaced with a clone,
      // so later edits in this window do not leak into the session.
      if (AuthUserHelper.Instance.UserRights.ID == _showedUR.ID)
      {
        AuthUserHelper.Instance.UserRights = _showedUR.Clone();
      }
      // A fresh clone makes the stored copy equal to the edited one, so CheckEquals disables Save.
      _loadedUR = _showedUR.Clone();
      CheckEquals();
    }

    /// <summary>
    /// Only the shown user's password changes. The name is passed just to display it. A cancelled
    /// dialog leaves _showedUR as it was. The button is enabled only while a user is loaded, so
    /// _showedUR is set here.
    /// </summary>
    void RenameUser()
    {
      using (Alrelin.AppFramework.BaseControls.UserPasswordForm u = new UserPasswordForm("Новый пароль", false, null))
      {
        u.SetName(_showedUR.Name);
        if (DialogResult.OK == u.ShowDialog())
        {
          _showedUR.SetUncryptedPsw(u.Password);
        }
        
      }

      // A new password only changes _showedUR. It is stored when Save is pressed.
      CheckEquals();
    }

    /// <summary>
    /// Removes the user and its access entries from storage, then clears local state. This happens
    /// only after the Yes answer.
    /// </summary>
    void DeleteUser()
    {
      if (DialogResult.Yes == MessageBox.Show(string.Format("Удалить пользователя '{0}'?", _showedUR.Name), App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
      {
        UserRequester.DeleteUser(_showedUR.ID);
        AccessRequester.ClearAccess(_showedUR.ID);

        _tableUsers.Remove(_showedUR.Name);
        // The position is taken before the row is removed. The code below uses it to choose the
        // next selection.
        int index = listBoxUsers.FindStringExact(_showedUR.Name);
        listBoxUsers.Items.RemoveAt(index);
        _loadedUR = null;
        _showedUR = null;

        listView.Items.Clear();

        SetEnabled(false);

        // Called while _loadedUR is null, so Save is disabled before the reselection below.
        // ChangeUser will then not ask to save the deleted user.
        CheckEquals();


        // The next user moves into the deleted slot and is selected. If the last row was deleted,
        // the previous row is selected instead. Example: with 3 users, deleting index 2 leaves 2
        // rows, so index 1 is selected. With an empty list nothing is selected.
        if (listBoxUsers.Items.Count > index)
        {
          listBoxUsers.SelectedIndex = index;
        }
        else if (listBoxUsers.Items.Count == index && index != 0)
        {
          listBoxUsers.SelectedIndex = index - 1;
        }
        else
        {
          // With SelectedIndex at -1, SelectedItem is null, so the selection handler returns
          // without loading anyone.
          listBoxUsers.SelectedIndex = -1;
        }
      }
    }

    /// <summary>
    /// The dialog receives _tableUsers along with the title. After OK, the account is stored, given
    /// default rights and then read back, so the list and editors show the stored record.
    /// </summary>
    void NewUser()
    {
      using (Alrelin.AppFramework.BaseControls.UserPasswordForm u = new UserPasswordForm("Новый пользователь", true, _tableUsers))
      {
        if (DialogResult.OK == u.ShowDialog())
        {
          UserRights r = new UserRights()
          {
            Name = u.Login
          };
          r.SetUncryptedPsw(u.Password);

          UserRequester.AddUser(r);

          // The id is taken as the last one added, so it is expected to belong to the user just
          // created.
          int newID = UserRequester.LastUserId();


          AccessRequester.SetDefaultRightForNewUser(newID);

          UserRights nur = UserRequester.GetUser(newID);
          // The name comes from the stored record. Hashtable.Add throws if the name is already a
          // key.
          _tableUsers.Add(nur.Name, nur.ID);


          listBoxUsers.Items.Add(nur.Name);
          // Changing the selection raises SelectedIndexChanged and runs ChangeUser. That may ask
          // to save the previously shown user first. The lines below then reload the new user
          // directly.
          listBoxUsers.SelectedIndex = listBoxUsers.Items.Count - 1;

          _loadedUR = nur;
          // The clone is what the editors change. _loadedUR stays as stored, so CheckEquals can
          // compare the two.
          _showedUR = _loadedUR.Clone();
          LoadUserRights(_showedUR);
          CheckEquals();
        }
        
      }
    }

    /// <summary>
    /// When an earlier handler has already cancelled the close, no prompt is shown.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (e.Cancel)
      {
        return;
      }

      // The enabled Save button serves as the unsaved-changes flag. Answering No closes the window
      // and drops the edits.
      if (buttonSave.Enabled)
      {
        DialogResult res =
          MessageBox.Show(string.Format("Права пользователя {0} были изменены.\r\nСохранить изменения?", _showedUR.Name),
                          App.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

        if (res == DialogResult.Yes)
        {
          SaveUser();
        }
        else if (res == DialogResult.Cancel)
        {
          e.Cancel = true;
          return;
        }
      }

      // Reached after Yes or No, or when nothing is pending. Base processing still raises Closing.
      base.OnClosing(e);
    }

    /// <summary>
    /// A null item means the selection was cleared, for example by DeleteUser on an empty list.
    /// </summary>
    void listBoxUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (listBoxUsers.SelectedItem == null||_onMyChange)
      {
        return;
      }
      string key = listBoxUsers.SelectedItem.ToString();
      // The name must be present in _tableUsers. Every row is added together with its table entry.
      int id = (int)_tableUsers[key];
      ChangeUser(id);
    }

    /// <summary>
    /// Public entry point that loads a user by id, prompting first to save any pending edits of the
    /// shown user.
    /// </summary>
    public void ChangeUser(int id)
    {
      // Reselecting the user already shown is ignored, so pending edits are not thrown away.
      if (_showedUR != null && id == _showedUR.ID)
      {
       
        return;
      }

      // The prompt must come before the reload, because the reload replaces _showedUR. Answering
      // No discards the edits.
      if (buttonSave.Enabled &&
        DialogResult.Yes == MessageBox.Show(string.Format("Настройки пользователя {0} были изменены.\r\nСохранить изменения?", _showedUR.Name), App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
      {
        SaveUser();
      }

      // Always reloads from storage, even after a save. The clone below is then the new editable
      // copy.
      _loadedUR = UserRequester.GetUser(id);
      _showedUR = _loadedUR.Clone();
      LoadUserRights(_showedUR);
      CheckEquals();
    }


    /// <summary>
    /// Save is enabled exactly when the edited copy differs from the stored one, as judged by
    /// UserRights.IsEqual.
    /// </summary>
    void CheckEquals()
    {
      // With no user loaded there is nothing to save.
      if (_loadedUR == null)
      {
        buttonSave.Enabled = false;
        return;
      }
      buttonSave.Enabled = !_loadedUR.IsEqual(_showedUR);
    }

    /// <summary>
    /// Set only inside LoadUserRights. Every edit handler returns early while it is true.
    /// </summary>
    private bool _onLoad;
    /// <summary>
    /// The user as last read or saved. It is null before any load and after a delete.
    /// </summary>
    private UserRights _loadedUR;
    /// <summary>
    /// The copy that handlers, RenameUser and SaveUser work on. It is null whenever _loadedUR is
    /// null.
    /// </summary>
    private UserRights _showedUR;


    /// <summary>
    /// Each global checkbox handler follows the same pattern: write one property of _showedUR, then
    /// recheck Save.
    /// </summary>
    private void checkBoxListsEdit_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.ChangeListsAllow = checkBoxListsEdit.Checked;
      CheckEquals();
    }

    private void checkBoxCarReg_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.RegNewCarAllow = checkBoxCarReg.Checked;
      CheckEquals();
    }

    private void checkBoxEdit_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.RegOldCarAllow = checkBoxEdit.Checked;
      CheckEquals();
    }

    private void checkBoxUncorAllwd_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.UncorrectCarNoSaveAllow = checkBoxUncorAllwd.Checked;
      CheckEquals();
    }



    /// <summary>
    /// Per-channel edits only re-check whether the user differs from the stored copy.
    /// </summary>
    void Items_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
    {
      if (_onLoad)
      {
        return;
      }
      CheckEquals();
    }

   

    /// <summary>
    /// Set only while LoadUserRights moves the list selection itself.
    /// </summary>
    private bool _onMyChange;

    /// <summary>
    /// Example: with Delete already unchecked, unchecking Save shows the message and checks Delete.
    /// checkBoxDelUnkn_CheckedChanged then stores true and rechecks, and its own rule passes
    /// because Delete is now checked.
    /// </summary>
    private void checkBoxSaveUnkn_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.UnknownCarNoSaveAllow = checkBoxSaveUnkn.Checked;
      CheckEquals();

      // At least one action on unrecognised numbers must stay allowed. Checking the other box
      // fires its own handler, which records that change in _showedUR.
      if (!checkBoxSaveUnkn.Checked && !checkBoxDelUnkn.Checked)
      {
        MessageBox.Show("Необходимо разрешение хотя бы одного действия над нераспознанными номерами", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        checkBoxDelUnkn.Checked = true;
      }
    }

    private void checkBoxDelUnkn_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.UnknownCarNoDeleteAllow = checkBoxDelUnkn.Checked;
      CheckEquals();

      // Same rule as in checkBoxSaveUnkn_CheckedChanged, applied from the other side.
      if (!checkBoxDelUnkn.Checked && !checkBoxSaveUnkn.Checked)
      {
        MessageBox.Show("Необходимо разрешение хотя бы одного действия над нераспознанными номерами", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        checkBoxSaveUnkn.Checked = true;
      }
    }


    /// <summary>
    /// Writes AllowHide into the edited copy.
    /// </summary>
    private void checkBoxAllowHide_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.AllowHide = checkBoxAllowHide.Checked;
      CheckEquals();
    }

    /// <summary>
    /// Writes AllowExit into the edited copy.
    /// </summary>
    private void checkBoxAllowExit_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.AllowExit = checkBoxAllowExit.Checked;
      CheckEquals();
    }

    /// <summary>
    /// Writes AllowRemoteCarRegistry into the edited copy.
    /// </summary>
    private void checkBoxRemoteCarReg_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.AllowRemoteCarRegistry = checkBoxRemoteCarReg.Checked;
      CheckEquals();
    }

    /// <summary>
    /// Writes AllowRemoteCarEdit into the edited copy.
    /// </summary>
    private void checkBoxRemoteEdit_CheckedChanged(object sender, EventArgs e)
    {
      if (_onLoad)
      {
        return;
      }
      _showedUR.AllowRemoteCarEdit = checkBoxRemoteEdit.Checked;
      CheckEquals();
    }
  }
}
