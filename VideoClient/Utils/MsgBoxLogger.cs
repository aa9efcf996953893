/*
 * Shows each debug message in a modal message box.
 */
using System.Windows.Forms;

namespace Utils {
    public class MsgBoxLogger {
        public void Debug(string msg){
            MessageBox.Show(msg);
        }
    }
}
