/*
 * Adds a checkable item to a form's window system menu that toggles the form's TopMost state. The
 * constructor hooks the form's Shown event, when the form already has a handle, and then adds a
 * separator and the item with a check mark matching TopMost. The owning form must forward its
 * window messages to HandleWndProc. When the item's command arrives, TopMost is flipped and the
 * menu is reset and rebuilt so the check mark follows the new state. The nested SystemMenu class
 * wraps the USER32 menu calls it needs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ВидеоКлиент.UI
{
    public class TopMostWindowProvider
    {
        private const string Text = "Поверх всех окон";
        /// <summary>
        /// Command id of the added item: HandleWndProc matches the WM_SYSCOMMAND wParam against it,
        /// and AddSystemMenu passes it both as the new item's id and as the position argument of
        /// InsertMenu.
        /// </summary>
        private const int MAboutID = 256;

        private readonly Form parentForm;


        public TopMostWindowProvider(Form parentForm)
        {
            this.parentForm = parentForm;
            this.parentForm.Shown += _parentForm_Load;
        }

        private void _parentForm_Load(object sender, EventArgs e)
        {
            AddSystemMenu(SystemMenu.FromForm(parentForm), parentForm.TopMost);
        }

        private static void AddSystemMenu(SystemMenu systemMenu, Boolean boolValue)
        {
            // FromForm returns null when GetSystemMenu gives no menu handle, and in that case
            // nothing is added.
            if (systemMenu == null)
                return;
            systemMenu.AppendSeparator();
            SystemMenu.ItemFlags topMenuFlagsValue =
                boolValue ? SystemMenu.ItemFlags.MfChecked : SystemMenu.ItemFlags.MfUnchecked;
            systemMenu.InsertMenu(MAboutID, topMenuFlagsValue, MAboutID, Text);
        }

        private void UpdateSystemMenu(bool value)
        {
            // Resetting restores the default system menu and drops the separator and item added
            // earlier, so the next call adds them once with the new check state instead of adding
            // duplicates.
            SystemMenu.ResetSystemMenu(parentForm);
            AddSystemMenu(SystemMenu.FromForm(parentForm), value);
        }

        /// <summary>
        /// Returns true when the message was the toggle command and has been handled, and false for
        /// every other message so the caller can pass it on.
        /// </summary>
        internal bool HandleWndProc(ref Message m)
        {
            if (m.Msg == (int) SystemMenu.WindowMessages.WmSysCommand)
                if (m.WParam.ToInt32() == MAboutID)
                {
                    parentForm.TopMost = !parentForm.TopMost;
                    UpdateSystemMenu(parentForm.TopMost);
                    return true;
                }
            return false;
        }

        #region Inner definitions

        private class SystemMenu
        {
            public enum WindowMessages
            {
                WmSysCommand = 0x0112
            }

            public enum ItemFlags
            {
                MfUnchecked = 0,
                MfString = 0,
                MfDisabled = 0x02,
                MfGrayed = 0x01,
                MfChecked = 0x08,
                MfPopup = 0x10,
                MfBarBreak = 0x20,
                MfBreak = 0x40,
                MfByPosition = 0x400,
                MfByCommand = 0,
                MfSeparator = 0x800
            }

            [DllImport("USER32", EntryPoint = "GetSystemMenu", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern IntPtr apiGetSystemMenu(IntPtr windowHandle, int bReset);

            [DllImport("USER32", EntryPoint = "AppendMenuW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern int apiAppendMenu(IntPtr menuHandle, int flags, int newID, string item);

            [DllImport("USER32", EntryPoint = "InsertMenuW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern int apiInsertMenu(IntPtr hMenu, int position, int flags, int newId, string item);

            public bool InsertSeparator(int pos)
            {
                return InsertMenu(pos, ItemFlags.MfSeparator | ItemFlags.MfByPosition, 0, "");
            }

            public bool InsertMenu(int pos, int id, string item)
            {
                return InsertMenu(pos, ItemFlags.MfByPosition, id, item);
            }

            public bool InsertMenu(int pos, ItemFlags flags, int id, string iItem)
            {
                return apiInsertMenu(mSysMenu, pos, (int) flags, id, iItem) == 0;
            }

            public bool AppendSeparator()
            {
                return AppendMenu(0, "", ItemFlags.MfSeparator);
            }

            public bool AppendMenu(int id, string item)
            {
                return AppendMenu(id, item, ItemFlags.MfUnchecked);
            }

            public bool AppendMenu(int id, string item, ItemFlags flags)
            {
                return apiAppendMenu(mSysMenu, (int) flags, id, item) == 0;
            }

            public static SystemMenu FromForm(Form frm)
            {
                var sysMenu = new SystemMenu();
                sysMenu.mSysMenu = apiGetSystemMenu(frm.Handle, 0);
                if (sysMenu.mSysMenu == IntPtr.Zero) return null;
                return sysMenu;
            }

            public static void ResetSystemMenu(Form frm)
            {
                apiGetSystemMenu(frm.Handle, 1);
            }

            /// <summary>
            /// Win32 requires application command ids in a system menu to stay below 0xF000, where
            /// the predefined system commands begin; zero is rejected as well.
            /// </summary>
            public static bool VerifyItemID(int id)
            {
                return id < 0xF000 && id > 0;
            }

            private IntPtr mSysMenu = IntPtr.Zero;
        }

        #endregion
    }
}
