using System;
using System.Windows.Forms;

namespace CommonControls.Dialogs
{
	/// <summary>
	/// The base of a dialog shown inside the main form (at the side or over the video) rather than
	/// as a window of its own: it adds itself to the host control, and on closing removes itself and
	/// runs the continuation once, with its result in dialogResult.
	/// </summary>
	public class ДиалогBase : UserControl, IДиалог
	{
		protected System.ComponentModel.Container components = null;
		protected Control parent;
		protected IДиалогManager dialogManager;
		private Action<IДиалог, IДиалогManager> продолжение;

		public DialogResult dialogResult = DialogResult.Cancel;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				components?.Dispose();
			base.Dispose(disposing);
		}

		public virtual bool Закрыть()
		{
			parent?.Controls.Remove(this);
			var p = продолжение;
			продолжение = null;
			p?.Invoke(this, dialogManager);
			return true;
		}

		public virtual void ShowDialog(Control parent, IДиалогManager dialogManager, Action<IДиалог, IДиалогManager> продолжение)
		{
			this.parent = parent;
			this.dialogManager = dialogManager;
			this.продолжение = продолжение;
			parent?.Controls.Add(this);
			Focus();
		}
	}
}
