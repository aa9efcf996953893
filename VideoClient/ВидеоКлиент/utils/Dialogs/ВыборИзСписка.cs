/*
 * Shows a list and raises выбранНовыйПараметр with the chosen item when the selection changes,
 * then closes.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace ВидеоКлиент.utils.Dialogs					   
{
	public class ВыборИзСписка : MyMenu.ViewList
	{
		public event ВыбранНовыйПараметрHandler выбранНовыйПараметр;
		
		public ВыборИзСписка(ArrayList data) : base(data)
		{
			listBox.SelectedIndexChanged+= listBox_SelectedIndexChanged;
		}
		public ВыборИзСписка(ArrayList data,string DisplayMember) : base(data,DisplayMember)
		{
			listBox.SelectedIndexChanged+=new EventHandler(listBox_SelectedIndexChanged);
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( (listBox.SelectedItem != null) && (выбранНовыйПараметр != null) )
			{
				выбранНовыйПараметр( this, listBox.SelectedItem );
			}
			
			// Close runs even when nothing is selected or nobody subscribed, so any selection
			// change ends the list.
			Close();
		}
		
		public void SetSelected(object параметр)
		{
			// Setting SelectedItem to a different item raises SelectedIndexChanged, which fires
			// the event and closes the list.
			listBox.SelectedItem = параметр;
		}
	}
}
