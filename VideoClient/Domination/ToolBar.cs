/*
 * Lets a COM-side caller show or hide a toolbar panel and a help menu item that the host hands in
 * through write-only properties. Panel visibility is read and written on the panel's UI thread
 * through a blocking Invoke, while the menu item is accessed directly. With nothing assigned,
 * reads give false and writes do nothing.
 */
using System.Windows.Forms;

namespace Domination {
    public class ToolBar : IToolBar2 {

        private Panel panel;
        private MenuItem menuItem_Help;
        public Panel Panel {
            set {
                panel = value;
            }
        }
        public MenuItem MenuItem_Help {
            set {
                menuItem_Help = value;
            }
        }

        public ToolBar() {
        }

        #region IToolBar Members

        public bool Visible {
            get {  
                return getIToolBar_Visible();
            } set {
                setIToolBar_Visible(value);
            }
        }
        private delegate bool getIToolBar_VisibleInvoke();

        /// <summary>
        /// From another thread this calls itself through Invoke and waits, so the value returned
        /// comes from a read on the UI thread.
        /// </summary>
        private bool getIToolBar_Visible() {
            if (panel == null)
                return false;
            if (panel.InvokeRequired) {
                return (bool)panel.Invoke(new getIToolBar_VisibleInvoke(getIToolBar_Visible));
            } else {
                return panel.Visible;
            }
        }

        private delegate void setIToolBar_VisibleInvoke(bool value);

        private void setIToolBar_Visible(bool value) {
            if (panel == null)
                return;
            if (panel.InvokeRequired) {
                panel.Invoke(new setIToolBar_VisibleInvoke(setIToolBar_Visible), value);
            } else {
                panel.Visible = value;
            }
        }

        public bool MenuItem_Help_Visible {
            get {
                return menuItem_Help != null && menuItem_Help.Visible;
            } set {
                if (menuItem_Help != null) {
                    menuItem_Help.Visible = value;
                }
            }
        }

        #endregion
    }
}
