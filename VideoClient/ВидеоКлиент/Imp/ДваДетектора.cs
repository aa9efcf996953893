using System.ComponentModel;
using System.Drawing.Design;
using Domination.VideoOutput;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The motion and the alarm detector of a camera in one time zone (a work mode's
    /// "Детекторы"). Subclasses choose the detectors of their board (создатьДетекторы) and how the
    /// cell's field is edited.
    /// </summary>
    [TypeConverter(typeof(utils.Convertors.СложныйОбъектConverter))]
    public abstract class ДваДетектора : IДваДетектора
    {
        protected readonly Видеовход камера;
        protected readonly IВременнаяЗона временная_зона;
        protected Детектор детекторДвижения;
        protected Детектор детекторТревоги;
        private РисованиеСвязка рисование;
        private byte[] маска = new byte[Clients.TControlClient.РАЗМЕР_МАСКИ_ДЕТЕКТОРА];
        private bool маскаЗапрошена;

        protected ДваДетектора(Видеовход камера, IВременнаяЗона временная_зона)
        {
            this.камера = камера;
            this.временная_зона = временная_зона;
            создатьДетекторы();
            var сервер = камера.Сервер;
            if (сервер != null)
                сервер.ПолучилиДанныеДетектора += сервер_ПолучилиДанныеДетектора;
        }

        /// <summary>
        /// The server's detector mask of the camera in this zone (a byte a cell); asked of the
        /// server on first read, kept up to date by its answers.
        /// </summary>
        [Browsable(false)]
        public byte[] Маска
        {
            get
            {
                if (!маскаЗапрошена)
                {
                    маскаЗапрошена = true;
                    var сервер = камера.Сервер;
                    if (сервер != null)
                        сервер.соединение.получитьДанныеДекодера(камера.ПорядковыйНомер, временная_зона.ПорядковыйНомер);
                }
                return маска;
            }
        }

        /// <summary>Sends a new mask of the camera in this zone to the server.</summary>
        internal void записатьМаску(byte[] новая)
        {
            маска = новая;
            var сервер = камера.Сервер;
            if (сервер != null)
                сервер.установитьДанныеДекодера(камера.ПорядковыйНомер, временная_зона.ПорядковыйНомер, новая);
            камера.OnОбновитьДетекторыВЯчейке();
        }

        private void сервер_ПолучилиДанныеДетектора(byte camno, byte timezone, byte[] mask)
        {
            if (camno != камера.ПорядковыйНомер || timezone != временная_зона.ПорядковыйНомер || mask == null)
                return;
            маска = mask;
            камера.OnОбновитьДетекторыВЯчейке();
        }

        [Browsable(false)]
        public Видеовход Видеовход
        {
            get { return камера; }
        }

        [Browsable(false)]
        public IВременнаяЗона Временная_зона
        {
            get { return временная_зона; }
        }

        [Description("Чувствительность детектора движения")]
        [DisplayName("Движение")]
        [Editor(typeof(ДетекторДвиженияEditor), typeof(UITypeEditor))]
        public Детектор Движение
        {
            get { return детекторДвижения; }
        }

        [Description("Чувствительность детектора тревоги")]
        [DisplayName("Тревога")]
        [Editor(typeof(ДетекторТревогиEditor), typeof(UITypeEditor))]
        public Детектор Тревога
        {
            get { return детекторТревоги; }
        }

        [Description("Редактирование зон детекции")]
        [DisplayName("Зоны")]
        public virtual РисованиеСвязка Рисование
        {
            get { return рисование ?? (рисование = new_РисованиеСвязка()); }
            set { рисование = value; }
        }

        protected virtual РисованиеСвязка new_РисованиеСвязка()
        {
            return new РисованиеСвязка(this);
        }

        public abstract void создатьДетекторы();

        /// <summary>Clears one field of the cell's masks (both detectors).</summary>
        public virtual void очиститьПоле(IVideoCellDetector cell, int поле)
        {
            cell.AlarmMask[поле] = false;
            cell.MotionMask[поле] = false;
        }

        /// <summary>
        /// Takes the cell's edited masks into the detectors and gives the undo step (the fields as
        /// they were); null when the cell shows no mask.
        /// </summary>
        public virtual ОтменаИзмененияПоляДетектора сохранитьРедактирование(IVideoCellDetector cell)
        {
            if (cell == null || !cell.ShowMask) return null;
            int[] тревогаМаска = new int[Детектор.РАЗМЕР_ЗОНЫ];
            int[] движениеМаска = new int[Детектор.РАЗМЕР_ЗОНЫ];
            cell.GetDetectorMask(ref тревогаМаска, true);
            cell.GetDetectorMask(ref движениеМаска, false);
            ОтменаИзмененияПоляДетектора отмена = new ОтменаИзмененияПоляДетектораБезЗон(this);
            Тревога.Область = тревогаМаска;
            Движение.Область = движениеМаска;
            return отмена;
        }

        /// <summary>Fills or clears the whole field of one detector (тревога: the alarm one).</summary>
        internal virtual void изменитьВсёПолеДетектора(bool заполнить, bool тревога)
        {
            (тревога ? Тревога : Движение).изменитьВсёПолеДетектораInternal(заполнить);
        }

        /// <summary>Shows both fields in the cell.</summary>
        public virtual void показатьВЯчейке(IVideoCellDetector cell)
        {
            cell.SetDetectorMask(Тревога.Область, true);
            cell.SetDetectorMask(Движение.Область, false);
            cell.InvalidateMask();
        }

        public virtual bool опознатьНастройку(string настройка, string value)
        {
            if (!Движение.ЭтоКлюч(настройка) && !Тревога.ЭтоКлюч(настройка))
                return false;
            камера.OnОбновитьДетекторыВЯчейке();
            камера.Refresh();
            return true;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
