/*
 * Runs one console program with redirected input, output and error, and shows what it writes in a
 * read-only multiline text box. Start makes the process and begins reading both output streams
 * asynchronously. Each line arrives on another thread and goes through print, which moves it to
 * the UI thread once the control has a handle. On exit, process_Exited reads the exit code and
 * raises EndProcess the same way. StandardInput and WaitForExit need Start to have run first,
 * since process is null until then.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ВидеоКлиент.Логика
{
    public delegate void КонсольEndProcessHandler(Консоль sender, int errorCode);

    /// <summary>
    /// A text window running one console program: shows its output, passes it input, and tells
    /// when it ends with its exit code.
    /// </summary>
    public class Консоль : TextBox
    {
        Process process;

        public event КонсольEndProcessHandler EndProcess;

        public Консоль()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Both;
        }

        public StreamWriter StandardInput { get { return process.StandardInput; } }

        /// <summary>The encoding the program writes its output in (null: the system's).</summary>
        public System.Text.Encoding Encoding { get; set; }

        public void Start(string fileName, string arguments)
        {
            var psi = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding,
                StandardErrorEncoding = Encoding,
            };
            // EnableRaisingEvents is needed for Exited to fire at all.
            process = new Process { StartInfo = psi, EnableRaisingEvents = true };
            // A null Data marks the end of the stream and is skipped; the newline is added back
            // because each event carries one line without its terminator.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) print(e.Data + Environment.NewLine); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) print(e.Data + Environment.NewLine); };
            process.Exited += process_Exited;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Waits until the program has ended.</summary>
        public void WaitForExit()
        {
            process.WaitForExit();
        }

        void process_Exited(object sender, EventArgs e)
        {
            // WaitForExit without a timeout also waits for the redirected output handlers to
            // finish, so the last lines are printed before EndProcess.
            process.WaitForExit();
            int code = process.ExitCode;
            // Without a window handle BeginInvoke cannot run, so the event is raised on the
            // calling thread.
            if (InvokeRequired && IsHandleCreated) BeginInvoke(new Action(() => EndProcess?.Invoke(this, code)));
            else EndProcess?.Invoke(this, code);
        }

        public void print(string text)
        {
            if (InvokeRequired && IsHandleCreated) BeginInvoke(new Action<string>(AppendText), text);
            else AppendText(text);
        }
    }
}
