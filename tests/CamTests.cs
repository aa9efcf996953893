using System;
using System.Linq;
using System.Runtime.Serialization;
using Cells;
using Xunit;
using ВидеоКлиент.Imp;

namespace Tests
{
    /// <summary>
    /// The detector field of a camera as the board's detectors edit it in a video cell: the cell's
    /// masks (TVideoCell.GetDetectorMask) are taken into the two detectors by
    /// ДваДетектораБезЗон.сохранитьРедактирование, kept as the server's detector mask and given back
    /// row by row; the undo step puts the fields back.
    /// </summary>
    public class CamTests
    {
        private class Зона : IВременнаяЗона
        {
            public int ПорядковыйНомер { get { return 0; } }
            public TimeSpan Начало { get; set; }
            public bool Включена { get; set; }
            public bool Текущая { get { return true; } }
        }

        // A camera and a cell with no server or panel behind them: the field's path touches neither.
        private static Видеовход Камера()
        {
            return (Видеовход)FormatterServices.GetUninitializedObject(typeof(Видеовход));
        }

        private static TVideoCell Ячейка()
        {
            var cell = (TVideoCell)FormatterServices.GetUninitializedObject(typeof(TVideoCell));
            cell.DetectorZonesX = 24;
            cell.DetectorZonesY = 18;
            cell.AlarmMask = new bool[24 * 18];
            cell.MotionMask = new bool[24 * 18];
            cell.ShowMask = true;
            return cell;
        }

        [Fact]
        public void FieldDrawnInTheCellIsSavedRowByRowAndTheUndoPutsItBack()
        {
            var детекторы = new ДваДетектораБезЗон(Камера(), new Зона());
            var cell = Ячейка();
            cell.AlarmMask[0] = true;            // row 0, column 0
            cell.AlarmMask[5 * 24 + 3] = true;   // row 5, column 3
            cell.MotionMask[17 * 24 + 23] = true; // row 17, last column

            var отмена = детекторы.сохранитьРедактирование(cell);

            int[] тревога = детекторы.Тревога.Область;
            int[] движение = детекторы.Движение.Область;
            Assert.Equal(1 << 23, тревога[0]);
            Assert.Equal(1 << 20, тревога[5]);
            Assert.Equal(2, тревога.Count(x => x != 0));
            Assert.Equal(1, движение[17]);
            Assert.Equal(1, движение.Count(x => x != 0));
            // the server's mask: a byte a cell, the alarm bit and the motion bit apart
            Assert.Equal(0x80, детекторы.Маска[0]);
            Assert.Equal(0x40, детекторы.Маска[17 * 24 + 23]);

            // the same rows drawn back into a fresh cell light the same fields
            var другая = Ячейка();
            другая.SetDetectorMask(тревога, true);
            другая.SetDetectorMask(движение, false);
            Assert.Equal(cell.AlarmMask, другая.AlarmMask);
            Assert.Equal(cell.MotionMask, другая.MotionMask);

            отмена.отменить();
            Assert.All(детекторы.Тревога.Область, x => Assert.Equal(0, x));
            Assert.All(детекторы.Движение.Область, x => Assert.Equal(0, x));
        }

        [Fact]
        public void CellShowingNoMaskGivesNoUndoStepAndChangesNothing()
        {
            var детекторы = new ДваДетектораБезЗон(Камера(), new Зона());
            var cell = Ячейка();
            cell.AlarmMask[0] = true;
            cell.ShowMask = false;

            Assert.Null(детекторы.сохранитьРедактирование(cell));
            Assert.All(детекторы.Тревога.Область, x => Assert.Equal(0, x));
        }
    }
}
