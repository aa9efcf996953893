/*
 * Turns a text box into a command prompt. Enter sends the text to the Command callback, Escape
 * clears the box, and Up/Down step through the commands entered so far. The callback's Result is
 * then shown as the box's grey cue text through the EM_SETCUEBANNER message. After each new
 * command, commandsHistoryIndex points one past the last entry, so the first Up recalls the newest
 * command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.utils
{
    public class CommandLineTextBox : TextBox
    {
        /// <summary>
        /// Passed to the Command callback, which reads Command and can set Result. Result becomes
        /// the cue text after the callback returns.
        /// </summary>
        public class CommandContext
        {
            public string Command { get; private set; }
            public string Result { get; set; }

            public CommandContext(string command)
            {
                Command = command;
            }
        }

        /// <summary>
        /// Called once for each non-blank command entered. When it is null the command is still
        /// recorded in history, and the cue text is set to null.
        /// </summary>
        public Action<CommandContext> Command = null;

        List<string> commandsHistory = new List<string>();
        /// <summary>
        /// The position within commandsHistory. It equals Count after a new command is added, and
        /// moves down or up only while the target position passes InRange.
        /// </summary>
        int commandsHistoryIndex = 0;
        string cueText = String.Empty;

        static uint ECM_FIRST = 0x1500;
        static uint EM_SETCUEBANNER = ECM_FIRST + 1;

        #region Обёртки Windows API
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = false)]
        private static extern IntPtr SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, string lParam);
        #endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    // Only the typed text is cleared. The history position is left where it was.
                    ResetText();
                    e.Handled = true;
                    break;

                case Keys.Enter:
                    string command = Text;
                    // The box is emptied before the callback runs, so the callback sees an empty
                    // box and not the command.
                    ResetText();
                    if (!String.IsNullOrWhiteSpace(command))
                    {
                        //последняя введённая команда
                        string last = commonUtils.Utils.InRange(commandsHistoryIndex, commandsHistory) ? commandsHistory[commandsHistoryIndex] : null;

                        // The command is compared with the entry the index points at, which is the
                        // one last recalled with Up/Down. Example: history ["a","b"] with index 2;
                        // Up moves to 1 and shows "b"; Enter with "b" unchanged adds nothing and
                        // the index stays 1; Enter with "c" appends it and sets the index to 3.
                        if (command != last)
                        {
                            commandsHistory.Add(command);
                            commandsHistoryIndex = commandsHistory.Count;
                        }

                        CommandContext context = new CommandContext(command);
                        if (Command != null)
                            Command(context);

                        CueText = context.Result;
                    }
                    e.Handled = true;
                    break;

                case Keys.Up:
                    if (commonUtils.Utils.InRange(commandsHistoryIndex - 1, commandsHistory))
                    {
                        commandsHistoryIndex--;
                        Text = commandsHistory[commandsHistoryIndex];
                    }
                    e.Handled = true;
                    break;

                case Keys.Down:
                    if (commonUtils.Utils.InRange(commandsHistoryIndex + 1, commandsHistory))
                    {
                        commandsHistoryIndex++;
                        Text = commandsHistory[commandsHistoryIndex];
                    }
                    e.Handled = true;
                    break;
            }

            // The base handler runs even for keys handled here, so KeyDown subscribers still see
            // them.
            base.OnKeyDown(e);
        }

        private string CueText
        {
            get { return cueText; }
            set
            {
                // The message is sent only when the value changes. When the handle does not exist
                // yet, the value is only stored.
                if (!String.Equals(cueText, value))
                {
                    cueText = value;
                    if (IsHandleCreated)
                        SendMessage(new HandleRef(this, Handle), EM_SETCUEBANNER, new System.IntPtr(1), cueText);
                }
            }
        }
    }
}
