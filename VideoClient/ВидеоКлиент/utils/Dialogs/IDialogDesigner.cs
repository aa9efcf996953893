/*
 * Adds a custom editor control to a dialog, or removes it again.
 */
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
	public interface IDialogDesigner
	{
		void AddCustomEditorControl(Control control);
		void RemoveCustomEditorControl();
	}
}
