using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Dialogs
{
    /// <summary>
    /// A dialog shown inside the client's window (in a side panel or over the view): it is put into
    /// the parent control it is given, and on closing it takes itself out and hands the result to
    /// the continuation with the manager that showed it.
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
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        public virtual void ShowDialog(Control parent, IДиалогManager dialogManager, Action<IДиалог, IДиалогManager> продолжение)
        {
            this.parent = parent;
            this.dialogManager = dialogManager;
            this.продолжение = продолжение;
            if (parent != null)
                parent.Controls.Add(this);
            Focus();
        }

        /// <summary>
        /// Takes the dialog out of its parent and runs the continuation once; false from an
        /// override keeps the dialog open.
        /// </summary>
        public virtual bool Закрыть()
        {
            if (parent != null)
                parent.Controls.Remove(this);
            var h = продолжение;
            продолжение = null;
            if (h != null)
                h(this, dialogManager);
            return true;
        }

        Size IДиалог.Size
        {
            get { return Size; }
            set { Size = value; }
        }
    }
}
