/*
 * Shows the threads listed by ThreadsTracker in a debug dialog. Start creates the dialog, shows it
 * through the dialog manager with a callback that closes it, and fills the list at once by calling
 * the refresh handler. Refresh rebuilds every row from ThreadsTracker.ThreadList and leaves the
 * first column empty. "Get OS ID" later fills that column: the reported ids are marshalled back to
 * the UI thread and matched to rows by managed id. "Remove dead" prunes the tracker and then
 * refreshes.
 */
namespace ВидеоКлиент.Логика.Отладка
{
    using System;
    using System.Windows.Forms;
    using CommonControls.Dialogs;
    using commonUtils;
    using vi;

    public partial class ThreadsDialog :  ДиалогBase
    {
		private ILogSystem logSystem;

        public ThreadsDialog(ILogSystem logSystem) {
			this.logSystem = logSystem;
            InitializeComponent();
        }

        public static void Start(IДиалогManager диалогManager, ILogSystem logSystem)
        {
            ThreadsDialog Threads_dialog = new ThreadsDialog(logSystem);
            диалогManager.показатьДиалог(Threads_dialog, (sender, args) =>
            {
                диалогManager.закрытьДиалог();
            });

            // Called directly so the list is already filled when the dialog first appears.
            Threads_dialog.button_Refresh_Click(Threads_dialog.button_Refresh, EventArgs.Empty);
        }

        private void button_Refresh_Click(object sender, EventArgs e) {
            listView.Items.Clear();
            try {
                foreach(ThreadInfo thread in ThreadsTracker.ThreadList) {
                    // Column 0 (OS id) starts empty and is filled only by setID; column 1 holds
                    // the managed id that setID matches on.
                    ListViewItem i = new ListViewItem(new string[] {
						string.Empty,
						thread.ManagedID.ToString(),
						thread.Name,
						thread.Priority.ToString(),
						thread.State.ToString(),
						getFlags(thread)
					});
					listView.Items.Add(i);
				}
			} catch(Exception ex) {
				logSystem.log_добавитьСобытие(new Событие("Ошибка получения списка потоков: " + ex.Message, ТипСобытияEnum.Ошибка));
			}
		}

		/// <summary>
		/// Builds a short flag list, e.g. a pool thread that is also background gives "TP, B, ",
		/// which is trimmed to "TP, B"; with neither flag the result is empty.
		/// </summary>
		private static string getFlags(ThreadInfo thread) {
			string result = string.Empty;
			if(thread.IsThreadPoolThread) {
				result += "TP, ";
			}
			if(thread.IsBackground) {
				result += "B, ";
			}
			return result.TrimEnd(',', ' ');
        }

        private void button_Закрыть_Click(object sender, EventArgs e)
        {
            Закрыть();
        }

        private void button_GetIDs_Click(object sender, EventArgs e)
        {
            // Both ids are read when the delegate runs, i.e. on whatever thread ThreadsTracker
            // runs it, and BeginInvoke sends them to setID on the dialog's UI thread.
            ThreadsTracker.ForEach(
                () => base.BeginInvoke(
                    new Action<int, int>(setID),
                    AppDomain.GetCurrentThreadId(),
                    System.Threading.Thread.CurrentThread.ManagedThreadId
                ));
        }

        void setID(int id, int managedId)
        {
            // A reply can arrive after the dialog is closed, so the update is dropped then.
            if(base.IsDisposed)
            {
                return;
            }
            foreach(ListViewItem i in listView.Items)
            {
                // The first row whose managed id text matches gets the OS id in column 0; later
                // rows are not checked.
                if(i.SubItems[1].Text == managedId.ToString())
                {
                    i.SubItems[0].Text = id.ToString();
                    break;
                }
            }
        }

        private void button_RemoveDead_Click(object sender, EventArgs e)
        {
            ThreadsTracker.CollectDeadThreads();
            // PerformClick runs button_Refresh_Click, so the list reflects the pruned tracker.
            button_Refresh.PerformClick();
        }
    }
}
