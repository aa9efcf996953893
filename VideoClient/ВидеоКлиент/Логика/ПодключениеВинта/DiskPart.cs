/*
 * Wipes a physical disk and creates one primary partition by starting diskPart.exe through a
 * Консоль and feeding it a fixed script on standard input. createPartition starts the process and
 * writes the commands; the exit handler sets РазделСоздан from the exit code, prints the outcome
 * and raises EndProcess.
 */
using System;
using ВидеоКлиент.installers;
using System.ComponentModel;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public class DiskPart
    {
        private Консоль консоль;
        private UInt32 disk;
        private bool разделСоздан = false;
        public event EventHandler EndProcess;

        public DiskPart(Консоль консоль)
        {
            this.консоль = консоль;
        }

        public UInt32 Disk
        {
            get { return disk; }
        }

        public bool РазделСоздан
        {
            get { return разделСоздан; }
        }

        public void createPartition(UInt32 disk) 
        {
            this.disk = disk;
            var файл = "diskPart.exe";
            // For disk 2 the script runs "select disk 2", then "clean", which removes all
            // partitions on it, then "create partition primary", then "exit" so the process ends
            // and EndProcess fires.
            string[] команды = {
                                   "select disk " + disk,
                                   "clean",
                                   "create partition primary",
                                   "exit"
                               };
            try
            {
                консоль.Start(файл, string.Empty);
            }
            catch (Exception ex)
            {
                var win32ex = ex.InnerException as Win32Exception;
                // Native error 2 means the file was not found; on systems older than XP this is
                // reported as diskpart being absent there.
                if (win32ex != null && win32ex.NativeErrorCode == 2 && !ДроваExt3Installer.isXPOrHigher(Environment.OSVersion.Version))
                {
                    throw new Exception(ex.Message + ". Утилита \"diskPart\" присутствует в Windows начиная с версии XP.");
                }
                throw ex;                
            }            
            консоль.EndProcess += process_Exited;

            foreach (var команда in команды)
            {
                консоль.StandardInput.WriteLine(команда);
            }
        }

        void process_Exited(Консоль sender, int errorCode)
        {
            консоль.EndProcess -= process_Exited;
            // Any nonzero exit code, including a failure inside the script, counts as not created.
            разделСоздан = (errorCode == 0);
            if (!разделСоздан)
            {
                консоль.print("Создание раздела не было выполнено или было выполнено с ошибкой." + Environment.NewLine);
            }
            else
            {
                консоль.print("Создание раздела закончено." + Environment.NewLine);
            }
            if (EndProcess != null)
                EndProcess(this, EventArgs.Empty);
        }


    }
}
