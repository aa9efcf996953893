/*
 * A Windows Forms control that shows a macro document's commands in a list and keeps that list in
 * step with the document's change events. Alt+right-click switches between the list and a text box
 * that holds the macro translated to code. Switching back re-translates the text into commands
 * only if the user edited it. If translation fails, an error message is shown and the text view
 * stays open. The constructor subscribes to document changes, and the subscription holds until
 * отвязаться is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ВидеоКлиент.Imp.Макросы;
using ListViewEx;

namespace ВидеоКлиент.utils.Dialogs.Макросы {
   public class МакросView : UserControl {
      public ListViewEx.ListViewEx listView_команды;
      private ListViewEx.ColumnHeaderEx columnHeaderEx_Команда;
      private ListViewEx.ColumnHeaderEx columnHeaderEx_Аргумент;
      private ListViewEx.ColumnHeaderEx columnHeaderEx_Значение;
      private System.ComponentModel.IContainer components;
      private TextBox textBox_Code;
      private ImageList imageList_ДляВыравнивания;
      private МакросДокумент макрос;
      public МакросДокумент Документ {
         get { return макрос; }
      }
      public МакросView(МакросДокумент макрос, ImageList imageList) {
         this.макрос = макрос;
         макрос.МакросИзменён += макрос_МакросИзменён;
         InitializeComponent();
         // The caller's image list is registered as a service on the list view, separately from
         // the alignment image list that the designer sets as SmallImageList.
         listView_команды.AddService(typeof(ImageList), imageList);
         listView_команды.SelectedIndexChanged += listView_команды_SelectedIndexChanged;
      }

      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
          this.components = new System.ComponentModel.Container();
          this.listView_команды = new ListViewEx.ListViewEx();
          this.columnHeaderEx_Команда = new ListViewEx.ColumnHeaderEx();
          this.columnHeaderEx_Аргумент = new ListViewEx.ColumnHeaderEx();
          this.columnHeaderEx_Значение = new ListViewEx.ColumnHeaderEx();
          this.imageList_ДляВыравнивания = new System.Windows.Forms.ImageList(this.components);
          this.textBox_Code = new System.Windows.Forms.TextBox();
          this.SuspendLayout();
          // 
          // listView_команды
          // 
          this.listView_команды.AllowColumnReorder = true;
          this.listView_команды.Columns.AddRange(new ListViewEx.ColumnHeaderEx[] {
            this.columnHeaderEx_Команда,
            this.columnHeaderEx_Аргумент,
            this.columnHeaderEx_Значение});
          this.listView_команды.Dock = System.Windows.Forms.DockStyle.Fill;
          this.listView_команды.FullRowSelect = true;
          this.listView_команды.GridLines = true;
          this.listView_команды.HideSelection = false;
          this.listView_команды.Location = new System.Drawing.Point(0, 0);
          this.listView_команды.Name = "listView_команды";
          this.listView_команды.Size = new System.Drawing.Size(592, 150);
          this.listView_команды.SmallImageList = this.imageList_ДляВыравнивания;
          this.listView_команды.TabIndex = 8;
          this.listView_команды.View = System.Windows.Forms.View.Details;
          this.listView_команды.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_команды_MouseDown);
          // 
          // columnHeaderEx_Команда
          // 
          this.columnHeaderEx_Команда.PropertyName = "Команда";
          this.columnHeaderEx_Команда.Text = "Команда";
          this.columnHeaderEx_Команда.ToolTipText = "";
          this.columnHeaderEx_Команда.Width = 109;
          // 
          // columnHeaderEx_Аргумент
          // 
          this.columnHeaderEx_Аргумент.PropertyName = "Аргумент";
          this.columnHeaderEx_Аргумент.Text = "Аргумент";
          this.columnHeaderEx_Аргумент.ToolTipText = "";
          this.columnHeaderEx_Аргумент.Width = 256;
          // 
          // columnHeaderEx_Значение
          // 
          this.columnHeaderEx_Значение.PropertyName = "Значение";
          this.columnHeaderEx_Значение.Text = "Значение";
          this.columnHeaderEx_Значение.ToolTipText = "";
          this.columnHeaderEx_Значение.Width = 230;
          // 
          // imageList_ДляВыравнивания
          // 
          this.imageList_ДляВыравнивания.ImageSize = new System.Drawing.Size(16, 16);
          this.imageList_ДляВыравнивания.TransparentColor = System.Drawing.Color.Transparent;
          // 
          // textBox_Code
          // 
          this.textBox_Code.AcceptsReturn = true;
          this.textBox_Code.AcceptsTab = true;
          this.textBox_Code.Dock = System.Windows.Forms.DockStyle.Fill;
          this.textBox_Code.HideSelection = false;
          this.textBox_Code.Location = new System.Drawing.Point(0, 0);
          this.textBox_Code.Multiline = true;
          this.textBox_Code.Name = "textBox_Code";
          this.textBox_Code.Size = new System.Drawing.Size(592, 150);
          this.textBox_Code.TabIndex = 9;
          this.textBox_Code.Text = "";
          this.textBox_Code.Visible = false;
          this.textBox_Code.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox_Code_MouseDown);
          // 
          // МакросView
          // 
          this.Controls.Add(this.textBox_Code);
          this.Controls.Add(this.listView_команды);
          this.Name = "МакросView";
          this.Size = new System.Drawing.Size(592, 150);
          this.ResumeLayout(false);

      }

      #endregion

      public override string ToString() {
         return макрос.ToString();
      }

      /// <summary>
      /// Repeats each document change in the list view at the same index, and Reset rebuilds the
      /// whole list from Команды. For ItemMoved, the item at OldIndex is taken out and reinserted
      /// at NewIndex.
      /// </summary>
      private void макрос_МакросИзменён(ListChangedEventArgs e) {
         listView_команды.EndEditing(true); // если в этот момент редактируется значение в поле - то нужно завершить это действие
         switch (e.ListChangedType) {
            case ListChangedType.Reset:
               listView_команды.Items.Clear();
               listView_команды.Items.AddRange((System.Collections.ICollection)макрос.Команды);
               break;
            case ListChangedType.ItemAdded:
               listView_команды.Items.Add(макрос.Команды[e.NewIndex]);
               break;
            case ListChangedType.ItemDeleted:
               listView_команды.Items.RemoveAt(e.NewIndex);
               break;
            case ListChangedType.ItemChanged:
               listView_команды.RefreshItem(e.OldIndex);
               break;
            case ListChangedType.ItemMoved:
               var буфер = listView_команды.Items[e.OldIndex];
               listView_команды.Items.RemoveAt(e.OldIndex);
               listView_команды.Items.Insert(e.NewIndex, буфер);
               break;
            default:
               // они не интересны
               break;
         }
      }
      /// <summary>
      /// Set by the first edit in the text box after видКода and read by видКомманд to decide
      /// whether to re-translate.
      /// </summary>
      private bool textChanged = false;

      /// <summary>
      /// If the text was not edited, only the visibility is swapped. Otherwise the text is
      /// translated into a fresh list. On an exception the method returns, so the document is left
      /// unchanged and the code view stays visible.
      /// </summary>
      private void видКомманд(object sender, EventArgs e) {
         if (!textChanged) {
            listView_команды.Visible = true;
            textBox_Code.Visible = false;
            return;
         }
         var список = new System.Collections.ArrayList();
         try {
            ТрансляторМакросов.транслировать(textBox_Code.Text, ref список);
         } catch (Exception ex) {
            MessageBox.Show(this, ex.Message);
            return;
         }
         // The handler may already have removed itself on the first edit, and removing a handler
         // that is not attached has no effect.
         textBox_Code.TextChanged -= textBox_Code_TextChanged;
         макрос.Commands = список;
         // Replacing Commands does not mark the document as unsaved by itself here, so NeedSave is
         // set explicitly.
         макрос.NeedSave = true;
         listView_команды.Visible = true;
         textBox_Code.Visible = false;
      }
      private void видКода(object sender, EventArgs e) {
         listView_команды.Visible = false;
         textBox_Code.Visible = true;
         // The text is filled before the handler is attached, so loading it is not counted as an
         // edit.
         textBox_Code.Text = ТрансляторМакросов.транслировать(макрос.Commands);
         textChanged = false;
         textBox_Code.TextChanged += textBox_Code_TextChanged;
      }
      private void textBox_Code_TextChanged(object sender, EventArgs e) {
         textChanged = true;
         // Only the fact that a change happened matters, so the handler detaches itself after the
         // first keystroke.
         textBox_Code.TextChanged -= textBox_Code_TextChanged;
      }

      public void отвязаться() {
         макрос.МакросИзменён -= макрос_МакросИзменён;
      }

      /// <summary>
      /// Only the document is changed here; the row disappears through the ItemDeleted event.
      /// </summary>
      public void удалитьАктивнуюКоманду() {
         if (listView_команды.SelectedObject != null) {
            макрос.Remove((КомандаBase)listView_команды.SelectedObject);
         }
      }

      /// <summary>
      /// Moves the selected rows as a block by one step and then reselects them at their new
      /// positions. For example, with rows {2,3,4} selected and moving up, the call is Move(1,4),
      /// and rows 1,2,3 are selected afterwards.
      /// </summary>
      public void переместитьАктивнуюКоманду(bool вверх) {
         if (listView_команды.SelectedIndices.Count == 0)
            return;
         var selected = new int[listView_команды.SelectedIndices.Count];
         listView_команды.SelectedIndices.CopyTo(selected, 0);
         var max = 0;
         // Starting min at Count ensures any selected index replaces it.
         var min = listView_команды.Items.Count;
         foreach (var s in selected) {
            max = Math.Max(s, max);
            min = Math.Min(s, min);
         }
         if (вверх) {
            if (min == 0)
               return;
            макрос.Move(min - 1, max);
         } else {
            if (max == listView_команды.Items.Count - 1)
               return;
            // For example, with rows {2,3} selected and moving down, the call is Move(4,2), and
            // rows 3,4 are reselected afterwards.
            макрос.Move(max + 1, min);
         }
         listView_команды.SelectedItems.Clear();
         foreach (ListViewItem i in listView_команды.ListViewItems) {
            if (Array.BinarySearch(selected, вверх ? i.Index + 1 : i.Index - 1) >= 0)
               i.Selected = true;
         }
      }
      /// <summary>
      /// Shows a loading placeholder while the list is empty; УбратьЗагрузку restores the grid
      /// lines and clears the message.
      /// </summary>
      public void ПоказатьЗагрузку() {
         listView_команды.GridLines = false;
         listView_команды.EmptyMessage = "[ Загрузка ]";
      }

      public void УбратьЗагрузку() {
         listView_команды.GridLines = true;
         listView_команды.EmptyMessage = "";
      }

      private delegate void переместитьАктивнуюКомандуDelegate(bool вверх);

      private void listView_команды_SelectedIndexChanged(object sender, EventArgs e) {
      }

      /// <summary>
      /// Alt+right-click on the list opens the code view.
      /// </summary>
      private void listView_команды_MouseDown(object sender, MouseEventArgs e) {
         if (e.Button == System.Windows.Forms.MouseButtons.Right && ModifierKeys == Keys.Alt) {
            видКода(sender, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The same key-and-click combination in the text box returns to the command list.
      /// </summary>
      private void textBox_Code_MouseDown(object sender, MouseEventArgs e) {
         if (e.Button == System.Windows.Forms.MouseButtons.Right && ModifierKeys == Keys.Alt) {
            видКомманд(sender, EventArgs.Empty);
         }
      }
   }
}
