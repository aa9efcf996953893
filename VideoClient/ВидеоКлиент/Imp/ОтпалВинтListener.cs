using System.Globalization;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Watches the number of disks a server reports ("server.disks"): when it drops, a disk has
    /// fallen off; the journal gets a warning and, while the extended disk dialog is open, the
    /// server is asked for its disk details again so the dialog's owner shows the new list.
    /// </summary>
    public class ОтпалВинтListener
    {
        private readonly Сервер сервер;
        private int числоНосителей = -1;
        private object диалог;

        public ОтпалВинтListener(Сервер сервер)
        {
            this.сервер = сервер;
            сервер.ParameterChanged += сервер_ParameterChanged;
        }

        /// <summary>
        /// The disk dialog shown now, null once it is closed.
        /// </summary>
        public void показываемДиалог(object диалог)
        {
            this.диалог = диалог;
        }

        public bool ДиалогПоказан
        {
            get { return диалог != null; }
        }

        private void сервер_ParameterChanged(IParamsStorage paramsStorage, string paramName, string value)
        {
            if (paramName != "disks")
                return;
            int число;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out число))
                return;
            int было = числоНосителей;
            числоНосителей = число;
            if (было < 0 || число >= было)
                return;

            string сообщение = string.Format("На сервере {0} отключился носитель: было {1}, осталось {2}.", сервер.ToLongNameString(), было, число);
            сервер.оповеститьОПотереВинта(сообщение);
            if (диалог != null && сервер.ПоддерживаемРасширеннуюИнформацию)
                сервер.получитьРасширеннуюИнформацию();
        }
    }
}
