/*
 * Handles the base class's empty-view case by asking the user whether to drop the channel-to-view
 * link that names that view. If they confirm, the shared options remove the link and are written
 * to disk.
 */
using System.Windows.Forms;
using Alrelin.AutoClient.Options.Config;
using Alrelin.DominationWrapper;

namespace Alrelin.AutoClient
{
    /// <summary>
    /// Содержит методы-хэлперы для работы с DominationControl
    /// </summary>
    public class DominationHelper : DominationHelperBase
    {
        public DominationHelper(Domination.DominationControl dominationControl)
            : base(dominationControl)
        {
        }

        /// <summary>
        /// Returns false whatever the user answers.
        /// </summary>
        protected override bool OnEmptyViewOpen(string viewName)
        {
            // Button2 makes No the default answer, so pressing Enter keeps the link.
            var diagResult =
                MessageBox.Show(
                    string.Format(
                "Указанный в предустановках вид \"{0}\", соответствующий данному каналу, пустой.\r\nНеобходимо настроить вид в управлении клиентом или удалить соответствие между данным каналом и видом.\r\n\r\nУдалить соответствие этого канала с видом\"{0}\" сейчас?", viewName), "Domination АВТО Клиент",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (DialogResult.Yes == diagResult)
            {
                DCRClientOptions.Instance.Options.DeleteViewCorrByViewName(viewName);
                // Saves straight after the deletion so the change persists; write errors are
                // logged inside Save rather than thrown.
                DCRClientOptions.Instance.Save();
            }

            return false;
        }
    }
}
