using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using Cells;
using vi;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils;

namespace Tests
{
    /// <summary>
    /// Cameras in their settings (a camera built with no server: its settings chain ends in a
    /// dictionary, read back with the quotes dropped as the server connection reads them).
    /// The detector field of a camera as the board's detectors edit it in a video cell: the cell's
    /// masks (TVideoCell.GetDetectorMask) are taken into the two detectors by
    /// ДваДетектораБезЗон.сохранитьРедактирование, kept as the server's detector mask and given back
    /// row by row; the undo step puts the fields back.
    /// </summary>
    public class CameraTests
    {
        private class Зона : IВременнаяЗона
        {
            public int ПорядковыйНомер { get { return 0; } }
            public TimeSpan Начало { get; set; }
            public bool Включена { get; set; }
            public bool Текущая { get { return true; } }
        }

        /// <summary>The end of a settings chain: the server connection's dictionary.</summary>
        private class Настройки : ПередатчикКомманды
        {
            public readonly Dictionary<string, string> Словарь = new Dictionary<string, string>();

            public Настройки() : base(null, 0) { }

            protected override string строкаНастройки { get { return string.Empty; } }

            public override string получитьНастройку(string настройка, string значениеПоУмолчанию)
            {
                string значение;
                return Словарь.TryGetValue(настройка, out значение) ? значение.Trim('"') : значениеПоУмолчанию;
            }

            protected override void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
            {
                Словарь[настройка] = valueToSet;
            }
        }

        /// <summary>An interface answered member by member (get_X for a property).</summary>
        private class Подделка<T> : RealProxy
        {
            private readonly Dictionary<string, object> ответы;

            public Подделка(Dictionary<string, object> ответы) : base(typeof(T)) { this.ответы = ответы; }

            public T Объект { get { return (T)GetTransparentProxy(); } }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object результат;
                ответы.TryGetValue(call.MethodName, out результат);
                return new ReturnMessage(результат, null, 0, call.LogicalCallContext, call);
            }
        }

        // A camera and a cell with no server or panel behind them: the paths under test touch
        // neither; the camera's settings go to the given chain end.
        private static T Камера<T>(Настройки настройки = null, int номер = 0) where T : Видеовход
        {
            var камера = (T)FormatterServices.GetUninitializedObject(typeof(T));
            const BindingFlags поле = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(ПередатчикКомманды).GetField("передатчик", поле).SetValue(камера, настройки);
            typeof(ПередатчикКомманды).GetField("порядковыйНомер", поле).SetValue(камера, номер);
            return камера;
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
            var детекторы = new ДваДетектораБезЗон(Камера<Видеовход>(), new Зона());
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
            var детекторы = new ДваДетектораБезЗон(Камера<Видеовход>(), new Зона());
            var cell = Ячейка();
            cell.AlarmMask[0] = true;
            cell.ShowMask = false;

            Assert.Null(детекторы.сохранитьРедактирование(cell));
            Assert.All(детекторы.Тревога.Область, x => Assert.Equal(0, x));
        }

        [Fact]
        public void PROMotionQualityMinusFiveKeepsTheResolutionAndARealCompressionLeavesThatState()
        {
            var настройки = new Настройки();
            var качество = new КачествоДвижениеPRO(Камера<Видеовход>(настройки, 2), new Зона());

            качество.Компрессия = -5;
            Assert.Equal(-5, качество.Компрессия);
            Assert.True(качество.РазрешениеНеИзменять);
            Assert.Equal("-1", настройки.Словарь["video.input.[2].motionmode.[0]"]);

            качество.Компрессия = 7;
            Assert.Equal(7, качество.Компрессия);
            Assert.Equal(КачествоДвижениеType.Низкое, качество.Разрешение);
            Assert.False(качество.РазрешениеНеИзменять);
            Assert.Equal("7", настройки.Словарь["video.input.[2].motionquality.[0]"]);
        }

        [Fact]
        public void OnvifDetectorSwitchesTheIPCameraToPullPointWithTheCameraEventsAddressAndBack()
        {
            var настройки = new Настройки();
            var камера = Камера<IPКамера>(настройки, 5);
            const string адрес = "http://127.0.0.1/onvif/events";
            var устройство = new Подделка<IOnvifDeviceManager>(new Dictionary<string, object> { { "get_Events_XAddr", адрес } }).Объект;
            var менеджер = new Подделка<IOnvifManager>(new Dictionary<string, object> { { "get_OnvifDeviceManager", устройство } }).Объект;
            var логика = new IPCamSettingsLogic(камера, null, null);

            логика.SetDetectorOnvif(true, менеджер);
            Assert.Equal(IPCamMediaType.Onvif_PullPoint, камера.MediaType);
            Assert.Equal(адрес, камера.OnvifEventsUrl);
            Assert.Equal(камера.PortOnvif, камера.PortForDetector);

            логика.SetDetectorOnvif(false, менеджер);
            Assert.Equal(IPCamMediaType.RTSPStreamOnly, камера.MediaType);
            Assert.Equal(string.Empty, камера.OnvifEventsUrl);
        }
    }
}
