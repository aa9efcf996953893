using System;
using System.ComponentModel;
using System.Threading;
using vi;

namespace ВидеоКлиент.Imp.События
{
    /// <summary>
    /// Fills the alarm view: an alarm rule shows its camera in a cell of the view for the time it
    /// holds it. A camera already shown gets its time extended; otherwise a free cell takes it, or
    /// the cell of the lowest priority below the new one. A cell whose time is over is cleared (an
    /// enlarged cell stays until it is made small). The project asks for the cells it shows.
    /// </summary>
    public class ДиспетчерТрВида : IDisposable
    {
        private class Запись
        {
            public МаркерИсточника камера;
            public int приоритет;
            public DateTime до;
        }

        private readonly IТревожныйВидService service;
        private readonly Запись[] ячейки;
        private readonly object syncRoot = new object();
        private readonly Timer таймер;

        public ДиспетчерТрВида(IТревожныйВидService service)
            : this(service, 1)
        {
        }

        public ДиспетчерТрВида(IТревожныйВидService service, int числоЯчеек)
        {
            this.service = service;
            ячейки = new Запись[Math.Max(1, числоЯчеек)];
            таймер = new Timer(проверитьУдержание, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Shows the rule's camera (the source itself when the rule names none).
        /// </summary>
        public void обработать(IИсточникСигнала sender, АргументыВыводаКамеры аргументы)
        {
            var камера = аргументы.IsEmpty ? (sender != null ? sender.Маркер : null) : аргументы.камера;
            if (камера == null || камера.Номер < 0)
                return;
            int номер;
            lock (syncRoot)
            {
                номер = найтиЯчейку(камера, аргументы.приоритет);
                if (номер < 0)
                    return;
                var запись = ячейки[номер];
                var до = DateTime.Now + аргументы.удержание;
                if (запись != null && запись.камера.CompareTo(камера) == 0)
                {
                    if (до > запись.до)
                        запись.до = до;
                    запись.приоритет = Math.Max(запись.приоритет, аргументы.приоритет);
                    return;
                }
                ячейки[номер] = new Запись { камера = камера, приоритет = аргументы.приоритет, до = до };
            }
            var окно = service as ISynchronizeInvoke;
            if (окно != null && окно.InvokeRequired)
                окно.BeginInvoke(new Action<int, МаркерИсточника>(service.Выводить), new object[] { номер, камера });
            else
                service.Выводить(номер, камера);
        }

        /// <summary>
        /// The view's cells belong to the window's thread.
        /// </summary>
        private bool очистить(int номер)
        {
            var окно = service as ISynchronizeInvoke;
            if (окно != null && окно.InvokeRequired)
                return (bool)окно.Invoke(new Func<int, bool, bool>(service.ОчиститьЯчейку), new object[] { номер, false });
            return service.ОчиститьЯчейку(номер, false);
        }

        private int найтиЯчейку(МаркерИсточника камера, int приоритет)
        {
            int свободная = -1, слабейшая = -1;
            for (int i = 0; i < ячейки.Length; i++)
            {
                var запись = ячейки[i];
                if (запись == null)
                {
                    if (свободная < 0)
                        свободная = i;
                    continue;
                }
                if (запись.камера.CompareTo(камера) == 0)
                    return i;
                if (запись.приоритет < приоритет && (слабейшая < 0 || запись.приоритет < ячейки[слабейшая].приоритет))
                    слабейшая = i;
            }
            return свободная >= 0 ? свободная : слабейшая;
        }

        private void проверитьУдержание(object state)
        {
            var сейчас = DateTime.Now;
            for (int i = 0; i < ячейки.Length; i++)
            {
                lock (syncRoot)
                {
                    if (ячейки[i] == null || ячейки[i].до > сейчас)
                        continue;
                }
                if (очистить(i))
                    lock (syncRoot)
                        ячейки[i] = null;
            }
        }

        /// <summary>
        /// The cell the alarm view shows now, with the camera's viewing settings from the project;
        /// false for a cell no alarm filled.
        /// </summary>
        public bool GetCellAttributes(int cell_no, out CellType cell, ПроектСТрВидом проект)
        {
            cell = null;
            МаркерИсточника камера;
            lock (syncRoot)
            {
                if (cell_no < 0 || cell_no >= ячейки.Length || ячейки[cell_no] == null)
                    return false;
                камера = ячейки[cell_no].камера;
            }
            cell = new CellType(cell_no, камера.Host, камера.Номер, 0, false);
            if (проект != null)
                проект.получитьПараметрыПросмотра(камера, cell);
            return true;
        }

        public void RemoveCell(int cell_no, ПроектСТрВидом проект)
        {
            lock (syncRoot)
            {
                if (cell_no >= 0 && cell_no < ячейки.Length)
                    ячейки[cell_no] = null;
            }
        }

        public void Dispose()
        {
            таймер.Dispose();
        }
    }
}
