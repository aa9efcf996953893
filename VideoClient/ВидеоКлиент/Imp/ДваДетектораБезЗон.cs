/*
 * Pairs a motion detector and an alarm detector for one camera and time zone, using detector types
 * without zones. Saving an edit copies both masks out of the video cell and builds the undo
 * object. Only then are the masks assigned to the two detectors.
 */
using Domination.VideoOutput;

namespace ВидеоКлиент.Imp
{
    public class ДваДетектораБезЗон : ДваДетектора
    {
        public ДваДетектораБезЗон(Видеовход камера, IВременнаяЗона временная_зона) : base(камера, временная_зона)
        {
        }

        public override void создатьДетекторы()
        {
            детекторДвижения = new ДетекторДвиженияБезЗон(this);
            детекторТревоги = new ДетекторТревогиБезЗон(this);
        }

        #region методы видеовыхода

        public override void очиститьПоле(IVideoCellDetector cell, int поле)
        {
            cell.AlarmMask[поле] = false;
            cell.MotionMask[поле] = false;
        }

        public override ОтменаИзмененияПоляДетектора сохранитьРедактирование(IVideoCellDetector cell)
        {
            // With no cell or a hidden mask, nothing is saved and null is returned.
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

        internal override void изменитьВсёПолеДетектора(bool заполнить, bool тревога)
        {
            // Filling sets only the chosen detector's field and clears the other, while clearing
            // empties both. For example, filling with тревога true gives motion false and alarm
            // true.
            bool движ = заполнить && !тревога;
            bool тр = заполнить && тревога;
            Движение.изменитьВсёПолеДетектораInternal(движ);
            Тревога.изменитьВсёПолеДетектораInternal(тр);
        }
        #endregion
    }
}
