/*
 * A modal list explains the row colours of the parking list or of the report, one row per colour
 * with its meaning. Each row's background is read from ColorsRequester and its Tag keeps the
 * ColorEnum, so a double click stores a new colour for exactly that entry. ChangeExists is set
 * after any stored change, which tells the caller to reload its rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.BL.BD.Colors;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Lists
{
    /// <summary>
    /// The legend of the row colours of the parking list or of the report; a double click on a row
    /// chooses another colour for it, stored in the colours table (ChangeExists tells the list to reload).
    /// </summary>
    public class LegendListForm : Form
    {
        private readonly ListView _list;

        public bool ChangeExists { get; private set; }

        public LegendListForm(bool parking)
        {
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
            // One column wide enough for the texts; the header row is hidden, so its empty title
            // never shows.
            _list.Columns.Add("", 320);
            // Both legends map the same colour values to different meanings; the report also lists
            // UnknownCarColor, which gives seven rows against six.
            if (parking)
            {
                Add(ColorEnum.StandartColor, "Незарегистрированный автомобиль");
                Add(ColorEnum.RegCarColor, "Зарегистрирован из списка");
                Add(ColorEnum.UserAddColor, "Добавлен вручную");
                Add(ColorEnum.UserAddRegCarColor, "Добавлен вручную, зарегистрирован");
                Add(ColorEnum.UncorrectCarColor, "Некорректный номер");
                Add(ColorEnum.DeletedCarColor, "Удалён");
            }
            else
            {
                Add(ColorEnum.StandartColor, "Въезд");
                Add(ColorEnum.RegCarColor, "Выезд");
                Add(ColorEnum.UserAddColor, "Въезд, номер откорректирован");
                Add(ColorEnum.UserAddRegCarColor, "Выезд, номер откорректирован");
                Add(ColorEnum.UncorrectCarColor, "Некорректный номер");
                Add(ColorEnum.UnknownCarColor, "Номер не распознан");
                Add(ColorEnum.DeletedCarColor, "Удалён");
            }
            _list.DoubleClick += list_DoubleClick;
            Button close = new Button { Text = "Закрыть", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(_list);
            // Added after the list, so the button docks to the bottom first and the list fills the
            // rest; it closes the form with OK and is also the Esc button.
            Controls.Add(close);
            CancelButton = close;
            ClientSize = new Size(340, 220);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Легенда";
        }

        private void Add(ColorEnum color, string text)
        {
            ListViewItem item = new ListViewItem(text) { BackColor = ColorsRequester.GetColor(color), Tag = color };
            _list.Items.Add(item);
        }

        private void list_DoubleClick(object sender, EventArgs e)
        {
            if (_list.SelectedItems.Count == 0)
                return;
            ListViewItem item = _list.SelectedItems[0];
            using (ColorDialog dialog = new ColorDialog { Color = item.BackColor })
            {
                // Cancelling the colour dialog or picking the same colour stores nothing and
                // leaves ChangeExists as it was.
                if (dialog.ShowDialog(this) != DialogResult.OK || dialog.Color == item.BackColor)
                    return;
                // The table is written before the row is recoloured, so if SetColor throws, the
                // row keeps showing the stored colour.
                ColorsRequester.SetColor((ColorEnum)item.Tag, dialog.Color);
                item.BackColor = dialog.Color;
                ChangeExists = true;
            }
        }
    }
}
