/*
 * Formats a drive by running mke2fs.exe from the running assembly's folder through a shared
 * Консоль, then prints the outcome on that console and raises EndFormat when the process ends.
 * FormatExt2 starts the run and the exit handler reports its result, detaching itself so the
 * console can be reused.
 */
using System;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public class DiskFormat
    {
        private Консоль консоль;
        private char disk;
        public event EventHandler EndFormat;

        public DiskFormat(Консоль консоль)
        {
            this.консоль = консоль;
        }

        public char Disk
        {
            get { return disk; }
        }

        public void FormatExt2(char disk)
        {
            this.disk = disk;
            var путьДоМоегоИсполняемогоФайла =  System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var путьДоУтилитФорматирования = путьДоМоегоИсполняемогоФайла + System.IO.Path.DirectorySeparatorChar; 
            string файлФорматированияExt = путьДоУтилитФорматирования + "mke2fs.exe"; 
            // The tool gets the bare volume as its argument, so disk 'E' gives "E:".
            string файлФорматирования = disk.ToString() + System.IO.Path.VolumeSeparatorChar;
            консоль.Start(файлФорматированияExt, файлФорматирования);
            консоль.EndProcess += process_Exited;
            консоль.StandardInput.WriteLine("y");
        }

        void process_Exited(Консоль sender, int errorCode)
        {
            // Detaching first keeps a later run on the same console from calling this handler a
            // second time.
            консоль.EndProcess -= process_Exited;
            if (errorCode != 0)
            {
                консоль.print("Форматирование не было выполнено или было выполнено с ошибкой." + Environment.NewLine);
            }
            else
            {
                консоль.print("Форматирование закончено." + Environment.NewLine);
            }
            if (EndFormat != null)
                EndFormat(this, EventArgs.Empty);
        }


    }
}
