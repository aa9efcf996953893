/*
 * A login dialog collects a user name and password and fills the name drop-down from the profile
 * files in Helpers.AppDataPath. It can also import a profile by copying a chosen file into that
 * folder. The constructor fills the list once and restores the last login from the settings
 * object. Each later drop-down rebuilds the list and leaves out names set through ExcludeNames.
 * Picking the browse entry opens a file dialog, and a failed or cancelled import selects the last
 * login again.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

#endregion

namespace ВидеоКлиент
{
    /// <summary>
    ///     Диалоговое окно входа в систему. В диалоге можно вводить всю информацию
    ///     полностью, добавлять пользователей, импортировать их настройки из
    ///     любого файла.
    /// </summary>
    public class ВходDialog : Form
    {
        #region Заготовленные компоненты диалога

        private Button buttonОтмена;
        private Button buttonOK;
        private Label label3;
        private TextBox пароль;
        private Label label2;
        private ComboBox имя;
        private Container components;
        private CheckBox checkBox_ПоказатьПароль;
        private Настройки настройки;

        #endregion

        /// <summary>
        /// Filter for the import file dialog: the text before the bar is the caption and the text
        /// after it is the pattern, so only .xml files are offered.
        /// </summary>
        public const string UserProfileTemplate = "Профиль пользователя (.xml)|*.xml";

        #region Public Properties

        /// <summary>
        ///     Не позволять менять имя.
        /// </summary>
        public bool ИмяФиксировано
        {
            // The flag is the inverse of the combo box's Enabled, so setting it true blocks both
            // typing and picking a name.
            get { return !имя.Enabled; }
            set { имя.Enabled = !value; }
        }

        public string Имя
        {
            get { return имя.Text; }
            set
            {
                имя.Text = value;
                // Only "guest" keeps the current password. Any other name clears it.
                if (value != "guest")
                    пароль.Text = "";
            }
        }

        public string Пароль
        {
            get { return пароль.Text; }
            set { пароль.Text = value; }
        }

        #endregion

        private List<string> excludedNames = new List<string>();
        
        public ВходDialog(Настройки настройки)
        {
            // The settings object is kept because a cancelled or failed import reads
            // ПоследнийЛогин from it again to reset the selection.
            this.настройки = настройки;
            InitializeComponent();
            // Under Mono a press that finds the list empty shows none, even though its DropDown event
            // then fills it: the list is filled once at the start too.
            имя_DropDown(имя, EventArgs.Empty);
            // This must come after InitializeComponent, because the setter writes to the controls.
            Имя = настройки.ПоследнийЛогин;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// This replaces the whole list rather than adding to it. It only takes effect on the next
        /// drop-down rebuild, so names already listed by the constructor stay until the user opens
        /// the list.
        /// </summary>
        public void ExcludeNames(string[] names)
        {
            excludedNames = new List<string>(names);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            var resources = new System.Resources.ResourceManager(typeof(ВходDialog));
            buttonОтмена = new Button();
            buttonOK = new Button();
            label3 = new Label();
            пароль = new TextBox();
            label2 = new Label();
            имя = new ComboBox();
            checkBox_ПоказатьПароль = new CheckBox();
            SuspendLayout();
            // 
            // buttonОтмена
            // 
            buttonОтмена.AccessibleDescription = resources.GetString("buttonОтмена.AccessibleDescription");
            buttonОтмена.AccessibleName = resources.GetString("buttonОтмена.AccessibleName");
            buttonОтмена.Anchor = ((AnchorStyles) (resources.GetObject("buttonОтмена.Anchor")));
            buttonОтмена.BackgroundImage = ((Image) (resources.GetObject("buttonОтмена.BackgroundImage")));
            buttonОтмена.DialogResult = DialogResult.Cancel;
            buttonОтмена.Dock = ((DockStyle) (resources.GetObject("buttonОтмена.Dock")));
            buttonОтмена.Enabled = ((bool) (resources.GetObject("buttonОтмена.Enabled")));
            buttonОтмена.FlatStyle = ((FlatStyle) (resources.GetObject("buttonОтмена.FlatStyle")));
            buttonОтмена.Font = ((Font) (resources.GetObject("buttonОтмена.Font")));
            buttonОтмена.Image = ((Image) (resources.GetObject("buttonОтмена.Image")));
            buttonОтмена.ImageAlign = ((ContentAlignment) (resources.GetObject("buttonОтмена.ImageAlign")));
            buttonОтмена.ImageIndex = ((int) (resources.GetObject("buttonОтмена.ImageIndex")));
            buttonОтмена.ImeMode = ((ImeMode) (resources.GetObject("buttonОтмена.ImeMode")));
            buttonОтмена.Location = ((Point) (resources.GetObject("buttonОтмена.Location")));
            buttonОтмена.Name = "buttonОтмена";
            buttonОтмена.RightToLeft = ((RightToLeft) (resources.GetObject("buttonОтмена.RightToLeft")));
            buttonОтмена.Size = ((Size) (resources.GetObject("buttonОтмена.Size")));
            buttonОтмена.TabIndex = ((int) (resources.GetObject("buttonОтмена.TabIndex")));
            buttonОтмена.Text = resources.GetString("buttonОтмена.Text");
            buttonОтмена.TextAlign = ((ContentAlignment) (resources.GetObject("buttonОтмена.TextAlign")));
            buttonОтмена.Visible = ((bool) (resources.GetObject("buttonОтмена.Visible")));
            // 
            // buttonOK
            // 
            buttonOK.AccessibleDescription = resources.GetString("buttonOK.AccessibleDescription");
            buttonOK.AccessibleName = resources.GetString("buttonOK.AccessibleName");
            buttonOK.Anchor = ((AnchorStyles) (resources.GetObject("buttonOK.Anchor")));
            buttonOK.BackgroundImage = ((Image) (resources.GetObject("buttonOK.BackgroundImage")));
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Dock = ((DockStyle) (resources.GetObject("buttonOK.Dock")));
            buttonOK.Enabled = ((bool) (resources.GetObject("buttonOK.Enabled")));
            buttonOK.FlatStyle = ((FlatStyle) (resources.GetObject("buttonOK.FlatStyle")));
            buttonOK.Font = ((Font) (resources.GetObject("buttonOK.Font")));
            buttonOK.Image = ((Image) (resources.GetObject("buttonOK.Image")));
            buttonOK.ImageAlign = ((ContentAlignment) (resources.GetObject("buttonOK.ImageAlign")));
            buttonOK.ImageIndex = ((int) (resources.GetObject("buttonOK.ImageIndex")));
            buttonOK.ImeMode = ((ImeMode) (resources.GetObject("buttonOK.ImeMode")));
            buttonOK.Location = ((Point) (resources.GetObject("buttonOK.Location")));
            buttonOK.Name = "buttonOK";
            buttonOK.RightToLeft = ((RightToLeft) (resources.GetObject("buttonOK.RightToLeft")));
            buttonOK.Size = ((Size) (resources.GetObject("buttonOK.Size")));
            buttonOK.TabIndex = ((int) (resources.GetObject("buttonOK.TabIndex")));
            buttonOK.Text = resources.GetString("buttonOK.Text");
            buttonOK.TextAlign = ((ContentAlignment) (resources.GetObject("buttonOK.TextAlign")));
            buttonOK.Visible = ((bool) (resources.GetObject("buttonOK.Visible")));
            // 
            // label3
            // 
            label3.AccessibleDescription = resources.GetString("label3.AccessibleDescription");
            label3.AccessibleName = resources.GetString("label3.AccessibleName");
            label3.Anchor = ((AnchorStyles) (resources.GetObject("label3.Anchor")));
            label3.AutoSize = ((bool) (resources.GetObject("label3.AutoSize")));
            label3.Dock = ((DockStyle) (resources.GetObject("label3.Dock")));
            label3.Enabled = ((bool) (resources.GetObject("label3.Enabled")));
            label3.Font = ((Font) (resources.GetObject("label3.Font")));
            label3.Image = ((Image) (resources.GetObject("label3.Image")));
            label3.ImageAlign = ((ContentAlignment) (resources.GetObject("label3.ImageAlign")));
            label3.ImageIndex = ((int) (resources.GetObject("label3.ImageIndex")));
            label3.ImeMode = ((ImeMode) (resources.GetObject("label3.ImeMode")));
            label3.Location = ((Point) (resources.GetObject("label3.Location")));
            label3.Name = "label3";
            label3.RightToLeft = ((RightToLeft) (resources.GetObject("label3.RightToLeft")));
            label3.Size = ((Size) (resources.GetObject("label3.Size")));
            label3.TabIndex = ((int) (resources.GetObject("label3.TabIndex")));
            label3.Text = resources.GetString("label3.Text");
            label3.TextAlign = ((ContentAlignment) (resources.GetObject("label3.TextAlign")));
            label3.Visible = ((bool) (resources.GetObject("label3.Visible")));
            // 
            // пароль
            // 
            пароль.AccessibleDescription = resources.GetString("пароль.AccessibleDescription");
            пароль.AccessibleName = resources.GetString("пароль.AccessibleName");
            пароль.Anchor = ((AnchorStyles) (resources.GetObject("пароль.Anchor")));
            пароль.AutoSize = ((bool) (resources.GetObject("пароль.AutoSize")));
            пароль.BackgroundImage = ((Image) (resources.GetObject("пароль.BackgroundImage")));
            пароль.Dock = ((DockStyle) (resources.GetObject("пароль.Dock")));
            пароль.Enabled = ((bool) (resources.GetObject("пароль.Enabled")));
            пароль.Font = ((Font) (resources.GetObject("пароль.Font")));
            пароль.ImeMode = ((ImeMode) (resources.GetObject("пароль.ImeMode")));
            пароль.Location = ((Point) (resources.GetObject("пароль.Location")));
            пароль.MaxLength = ((int) (resources.GetObject("пароль.MaxLength")));
            пароль.Multiline = ((bool) (resources.GetObject("пароль.Multiline")));
            пароль.Name = "пароль";
            пароль.PasswordChar = ((char) (resources.GetObject("пароль.PasswordChar")));
            пароль.RightToLeft = ((RightToLeft) (resources.GetObject("пароль.RightToLeft")));
            пароль.ScrollBars = ((ScrollBars) (resources.GetObject("пароль.ScrollBars")));
            пароль.Size = ((Size) (resources.GetObject("пароль.Size")));
            пароль.TabIndex = ((int) (resources.GetObject("пароль.TabIndex")));
            пароль.Text = resources.GetString("пароль.Text");
            пароль.TextAlign = ((HorizontalAlignment) (resources.GetObject("пароль.TextAlign")));
            пароль.Visible = ((bool) (resources.GetObject("пароль.Visible")));
            пароль.WordWrap = ((bool) (resources.GetObject("пароль.WordWrap")));
            пароль.Enter += new EventHandler(this.пароль_Enter);
            // 
            // label2
            // 
            label2.AccessibleDescription = resources.GetString("label2.AccessibleDescription");
            label2.AccessibleName = resources.GetString("label2.AccessibleName");
            label2.Anchor = ((AnchorStyles) (resources.GetObject("label2.Anchor")));
            label2.AutoSize = ((bool) (resources.GetObject("label2.AutoSize")));
            label2.Dock = ((DockStyle) (resources.GetObject("label2.Dock")));
            label2.Enabled = ((bool) (resources.GetObject("label2.Enabled")));
            label2.Font = ((Font) (resources.GetObject("label2.Font")));
            label2.Image = ((Image) (resources.GetObject("label2.Image")));
            label2.ImageAlign = ((ContentAlignment) (resources.GetObject("label2.ImageAlign")));
            label2.ImageIndex = ((int) (resources.GetObject("label2.ImageIndex")));
            label2.ImeMode = ((ImeMode) (resources.GetObject("label2.ImeMode")));
            label2.Location = ((Point) (resources.GetObject("label2.Location")));
            label2.Name = "label2";
            label2.RightToLeft = ((RightToLeft) (resources.GetObject("label2.RightToLeft")));
            label2.Size = ((Size) (resources.GetObject("label2.Size")));
            label2.TabIndex = ((int) (resources.GetObject("label2.TabIndex")));
            label2.Text = resources.GetString("label2.Text");
            label2.TextAlign = ((ContentAlignment) (resources.GetObject("label2.TextAlign")));
            label2.Visible = ((bool) (resources.GetObject("label2.Visible")));
            // 
            // имя
            // 
            имя.AccessibleDescription = resources.GetString("имя.AccessibleDescription");
            имя.AccessibleName = resources.GetString("имя.AccessibleName");
            имя.Anchor = ((AnchorStyles) (resources.GetObject("имя.Anchor")));
            имя.BackgroundImage = ((Image) (resources.GetObject("имя.BackgroundImage")));
            имя.Dock = ((DockStyle) (resources.GetObject("имя.Dock")));
            имя.Enabled = ((bool) (resources.GetObject("имя.Enabled")));
            имя.Font = ((Font) (resources.GetObject("имя.Font")));
            имя.ImeMode = ((ImeMode) (resources.GetObject("имя.ImeMode")));
            имя.IntegralHeight = ((bool) (resources.GetObject("имя.IntegralHeight")));
            имя.ItemHeight = ((int) (resources.GetObject("имя.ItemHeight")));
            имя.Location = ((Point) (resources.GetObject("имя.Location")));
            имя.MaxDropDownItems = ((int) (resources.GetObject("имя.MaxDropDownItems")));
            имя.MaxLength = ((int) (resources.GetObject("имя.MaxLength")));
            имя.Name = "имя";
            имя.RightToLeft = ((RightToLeft) (resources.GetObject("имя.RightToLeft")));
            имя.Size = ((Size) (resources.GetObject("имя.Size")));
            имя.TabIndex = ((int) (resources.GetObject("имя.TabIndex")));
            имя.Text = resources.GetString("имя.Text");
            имя.Visible = ((bool) (resources.GetObject("имя.Visible")));
            имя.DropDown += new EventHandler(this.имя_DropDown);
            имя.SelectedIndexChanged += new EventHandler(this.имя_SelectedIndexChanged);
            // 
            // checkBox_ПоказатьПароль
            // 
            checkBox_ПоказатьПароль.AccessibleDescription = resources.GetString(
                "checkBox_ПоказатьПароль.AccessibleDescription");
            checkBox_ПоказатьПароль.AccessibleName = resources.GetString("checkBox_ПоказатьПароль.AccessibleName");
            checkBox_ПоказатьПароль.Anchor = ((AnchorStyles) (resources.GetObject("checkBox_ПоказатьПароль.Anchor")));
            checkBox_ПоказатьПароль.Appearance =
                ((Appearance) (resources.GetObject("checkBox_ПоказатьПароль.Appearance")));
            checkBox_ПоказатьПароль.BackgroundImage =
                ((Image) (resources.GetObject("checkBox_ПоказатьПароль.BackgroundImage")));
            checkBox_ПоказатьПароль.CheckAlign =
                ((ContentAlignment) (resources.GetObject("checkBox_ПоказатьПароль.CheckAlign")));
            checkBox_ПоказатьПароль.Dock = ((DockStyle) (resources.GetObject("checkBox_ПоказатьПароль.Dock")));
            checkBox_ПоказатьПароль.Enabled = ((bool) (resources.GetObject("checkBox_ПоказатьПароль.Enabled")));
            checkBox_ПоказатьПароль.FlatStyle = ((FlatStyle) (resources.GetObject("checkBox_ПоказатьПароль.FlatStyle")));
            checkBox_ПоказатьПароль.Font = ((Font) (resources.GetObject("checkBox_ПоказатьПароль.Font")));
            checkBox_ПоказатьПароль.Image = ((Image) (resources.GetObject("checkBox_ПоказатьПароль.Image")));
            checkBox_ПоказатьПароль.ImageAlign =
                ((ContentAlignment) (resources.GetObject("checkBox_ПоказатьПароль.ImageAlign")));
            checkBox_ПоказатьПароль.ImageIndex = ((int) (resources.GetObject("checkBox_ПоказатьПароль.ImageIndex")));
            checkBox_ПоказатьПароль.ImeMode = ((ImeMode) (resources.GetObject("checkBox_ПоказатьПароль.ImeMode")));
            checkBox_ПоказатьПароль.Location = ((Point) (resources.GetObject("checkBox_ПоказатьПароль.Location")));
            checkBox_ПоказатьПароль.Name = "checkBox_ПоказатьПароль";
            checkBox_ПоказатьПароль.RightToLeft =
                ((RightToLeft) (resources.GetObject("checkBox_ПоказатьПароль.RightToLeft")));
            checkBox_ПоказатьПароль.Size = ((Size) (resources.GetObject("checkBox_ПоказатьПароль.Size")));
            checkBox_ПоказатьПароль.TabIndex = ((int) (resources.GetObject("checkBox_ПоказатьПароль.TabIndex")));
            checkBox_ПоказатьПароль.Text = resources.GetString("checkBox_ПоказатьПароль.Text");
            checkBox_ПоказатьПароль.TextAlign =
                ((ContentAlignment) (resources.GetObject("checkBox_ПоказатьПароль.TextAlign")));
            checkBox_ПоказатьПароль.Visible = ((bool) (resources.GetObject("checkBox_ПоказатьПароль.Visible")));
            checkBox_ПоказатьПароль.CheckedChanged +=
                new EventHandler(this.checkBox_ПоказатьПароль_CheckedChanged);
            // 
            // ВходDialog
            // 
            AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            AccessibleName = resources.GetString("$this.AccessibleName");
            AutoScaleBaseSize = (Size) (resources.GetObject("$this.AutoScaleBaseSize"));
            AutoScroll = ((bool) (resources.GetObject("$this.AutoScroll")));
            AutoScrollMargin = ((Size) (resources.GetObject("$this.AutoScrollMargin")));
            AutoScrollMinSize = ((Size) (resources.GetObject("$this.AutoScrollMinSize")));
            BackgroundImage = ((Image) (resources.GetObject("$this.BackgroundImage")));
            ClientSize = ((Size) (resources.GetObject("$this.ClientSize")));
            Controls.Add(checkBox_ПоказатьПароль);
            Controls.Add(имя);
            Controls.Add(buttonОтмена);
            Controls.Add(buttonOK);
            Controls.Add(label3);
            Controls.Add(пароль);
            Controls.Add(label2);
            Enabled = ((bool) (resources.GetObject("$this.Enabled")));
            Font = ((Font) (resources.GetObject("$this.Font")));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon) (resources.GetObject("$this.Icon")));
            ImeMode = ((ImeMode) (resources.GetObject("$this.ImeMode")));
            KeyPreview = true;
            Location = ((Point) (resources.GetObject("$this.Location")));
            MaximizeBox = false;
            MaximumSize = ((Size) (resources.GetObject("$this.MaximumSize")));
            MinimizeBox = false;
            MinimumSize = ((Size) (resources.GetObject("$this.MinimumSize")));
            Name = "ВходDialog";
            RightToLeft = ((RightToLeft) (resources.GetObject("$this.RightToLeft")));
            StartPosition = ((FormStartPosition) (resources.GetObject("$this.StartPosition")));
            Text = resources.GetString("$this.Text");
            KeyDown += new KeyEventHandler(this.ВходDialog_KeyDown);
            Closing += new CancelEventHandler(this.ВходDialog_Closing);
            ResumeLayout(false);
        }

        #endregion

        private void ВходDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Enter in any field presses OK.
            if (e.KeyData == Keys.Return)
                buttonOK.PerformClick();
        }

        private void ВходDialog_Closing(object sender, CancelEventArgs e)
        {
            // Closing through Cancel skips the name check. Any other close, including the window's
            // close box, is refused while the name is empty.
            if (buttonОтмена.Focused)
                return;
            if (имя.Text.Length < 1)
            {
                MessageBox.Show("Поле \"имя\" должно быть заполнено");
                e.Cancel = true;
            }
        }

        private void пароль_Enter( object sender, EventArgs e )
            {
            // An empty password for "guest" defaults to the name itself.
            if( имя.Text == "guest" && пароль.Text == "" )
                пароль.Text = имя.Text;
            }


        private void имя_DropDown( object sender, EventArgs e )
            {
            // The list is rebuilt on every drop-down so newly added files appear. The browse entry
            // always stays last.
            имя.Items.Clear();
            foreach(var listName in списокПрофилейВКаталоге())
            {
                // Every item comes from списокПрофилейВКаталоге, which adds only strings, so the
                // cast holds. The match is exact and case-sensitive.
                if (!excludedNames.Contains((string) listName))
                    имя.Items.Add(listName);
            }
            имя.Items.Add("<Обзор...>");
            }

        /// <summary>
        /// Returns profile names as strings in an untyped ArrayList. It is static, so other code
        /// can list profiles without a dialog. Two files can give the same name, for example
        /// "a.xml" and "a.b.xml" both give "a", and nothing removes the duplicate.
        /// </summary>
        public static ArrayList списокПрофилейВКаталоге()
        {
            var files = new ArrayList();
            foreach( string filename in Directory.GetFiles(Helpers.AppDataPath, "*" + StringConsts.xml_extension) )
                {
                var file = new FileInfo(filename);
                // A search pattern can also return files whose extension merely starts with the
                // given one. The exact, case-sensitive comparison keeps only that extension.
                if (file.Extension != StringConsts.xml_extension)
                    continue;

                // Only the text before the first dot becomes the profile name, so a file named
                // "a.b.xml" is listed as "a".
                var user_name = file.Name.Split('.')[0];

                files.Add(user_name);
                }
            return files;
        }


        private void checkBox_ПоказатьПароль_CheckedChanged( object sender, EventArgs e )
            {
            // '\0' shows the text in plain form and '*' masks it. Unchecking always uses '*',
            // whatever mask character the resources loaded at start-up.
            пароль.PasswordChar = checkBox_ПоказатьПароль.Checked ? '\0' : '*';
            }

        private void имя_SelectedIndexChanged( object sender, EventArgs e )
            {
            var combo = (ComboBox) sender;
            // The string comparison is also false when SelectedItem is null, so clearing the
            // selection does not open the file dialog.
            if( (string) combo.SelectedItem == "<Обзор...>" )
                {
                var browser = new OpenFileDialog()
                                  {
                                      Title = "Открыть профиль",
                                      Filter = UserProfileTemplate,
                                      FilterIndex = 1
                                  };
                // The flag becomes true only after a file is copied and selected, so every other
                // path below resets the selection.
                var succ = false; //предполагаем неудачу
                if (browser.ShowDialog() == DialogResult.OK)
                    {
                    var selected_file = browser.FileName;
                    // Example: picking "D:\backup\bob.profile" gives copy_as "bob" and a target of
                    // "bob.xml" in the data folder, so the name shown in the list matches the new
                    // file's name.
                    var copy_as = Path.GetFileNameWithoutExtension(selected_file);
                    var to_copy = Path.Combine(Helpers.AppDataPath, copy_as + ".xml");
                    try
                        {
                        //копируем в текущий каталог данных
                        if (!File.Exists(to_copy)) //проверяем что не перезаписываем уже существующий
                            {
                            // An existing profile is never overwritten. The copy is always saved
                            // with an .xml extension, whatever the source file's extension.
                            File.Copy(selected_file, to_copy);
                            // The new name is added after the browse entry, so it stays below it
                            // until the next drop-down rebuilds the list with the browse entry
                            // last.
                            имя.Items.Add(copy_as); //добавляем имя в список комбо-бокса
                            // This raises SelectedIndexChanged again, but the new item is not the
                            // browse entry, so no second file dialog opens.
                            имя.SelectedIndex = имя.Items.Count - 1;
                            succ = true;
                            }
                        else
                            MessageBox.Show("Файл для выбранного пользователя уже существует!");
                        }
                    catch (IOException ex)
                        {
                        // Only IOException and UnauthorizedAccessException are caught here, and
                        // either one leaves succ false so the last login is selected again. Any
                        // other exception from the copy propagates out of the handler.
                        MessageBox.Show("Ошибка копирования файла: " + ex.Message);
                        }
                    catch (UnauthorizedAccessException ex)
                        {
                        MessageBox.Show("Ошибка копирования файла: " + ex.Message);
                        }
                    }
                if (!succ)
                    {
                    // After a cancelled or failed import, the browse entry must not stay selected,
                    // so the last login is put back.
                    combo.SelectedItem = настройки.ПоследнийЛогин;
                    }
                }
            }
    }
}
