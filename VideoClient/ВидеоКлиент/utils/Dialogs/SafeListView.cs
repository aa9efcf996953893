using System;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// The file list of the file dialogs. Like the suite's other Safe* controls, a failure of the
    /// base handle creation does not bring the dialog down.
    /// </summary>
    public class SafeListView : ListView
    {
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                base.OnHandleCreated(e);
            }
            catch (Exception)
            {
            }
        }
    }
}
