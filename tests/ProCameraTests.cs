using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// The video server stand-in's PRO mode, a server whose cameras send H.264 in PRO frames: the live view decodes
    /// them, an H.264 export of a view with two cameras ends with the client's own message, a PRO camera's compression and
    /// detector rows edit the server's settings.
    /// </summary>
    [Collection("packetConsts")]
    public class ProCameraTests
    {
        /// <summary>The PRO stand-in's archive view with those cameras; the job exports by its panel into an H.264 file of the
        /// folder (the recorded hour's time, seconds) and gets the file.</summary>
        internal static void ЭкспортH264(int[] камеры, Action<КлиентскаяФорма, Func<DateTime, int, string>, DateTime> работа)
        {
            ВПапкеВЗаписанномЧасе("h264-export", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var экспорт = ExportPanelTests.ПанельВида(форма, адрес, камеры);
                работа(форма, (с, секунд) =>
                {
                    // as a user pauses between two exports: the player's flush after the one before (2 s at the most) has
                    // rewound the server's player, whose frames would go on coming into the new file
                    ЖдатьПока(() => false, 3000);
                    var файл = Path.Combine(папка, с.ToString("HHmmss") + ".264");
                    ExportPanelTests.Экспортировать(экспорт, 3, с, с.AddSeconds(секунд), () => Поле<TextBox>(экспорт, "textBox_H264File").Text = файл, 240000);
                    return файл;
                }, начало);
            }, pro: true));
        }

        [Fact]
        public void AnH264ExportOfAViewWithTwoPROCamerasEndsWithTheClientsOwnMessage()
        {
            ЭкспортH264(new[] { 0, 1 }, (форма, экспортировать, начало) =>
            {
                экспортировать(начало, 120);
                Assert.Contains("Получены данные, более чем с одного источника. Экспорт прекращён.", ExportPanelTests.Журнал(форма));
            });
        }

        [Fact]
        public void APROCamerasLiveVideoIsDecodedByTheClientsMPEG4Decoder()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                int кадров = 0;
                // (the asynchronous decoder hands on its own copy of the camera's client)
                форма.СистемныеОбъекты.DecodersManager.ImageDecoded += (decoder, client, buffer) =>
                    кадров += decoder is Decoders.MPEG4AsyncVideoDecoder && ((Decoders.ClientDataMemento)client).OriginalClient is Clients.IVideoClient в
                        && в.SourceNo == 0 && buffer.BmpBuf.Width == 352 ? 1 : 0;
                форма.ДиспетчерСерверов.подключить(адрес);
                Assert.True(Готовый(форма).Версия.IsPROorHL, "the server is not PRO");
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                Assert.True(ЖдатьПока(() => кадров >= 20), "the PRO camera's live video was decoded " + кадров + " times");
            }, pro: true);
        }

        [Fact]
        public void APROCamerasCompressionAndDetectorRowsOpenTheirEditorsAndTheServerKeepsTheChange()
        {
            ServerRowDialogsTests.СИнспектором((форма, адрес, сервер, стенд) =>
            {
                сервер.Временные_зоны[0].Включена = true;
                var камера = (КамераСоЗвуком)сервер.Видеоустройства[0];
                // (the camera's work mode takes its sound's recording mode in the zone, made again after the camera's)
                Assert.True(ЖдатьПока(() => камера.Аудиовход.Режим_записи.Length == 1 && камера.РежимыРаботы.Length == 1, 5000), "the time zone was not switched on");
                Assert.IsType<РежимРаботыВоВременнойЗонеPRO25>(камера.РежимыРаботы[0]);
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                инспектор.отметитьВДереве(камера);
                Assert.True(ЖдатьПока(() => ВидеоКлиент.utils.ОбъектСоСлужбами.Снять(сетка.SelectedObject) == камера, 5000), "the camera is not shown");
                // the rows as the grid holds them, each editor opened as the grid opens it, its drop-down answered as the user does
                foreach (var (родитель, имя, ответ) in new (string, string, Action<Control>)[] {
                    ("Движение", "Компрессия", c => ((ListBox)c).SelectedIndex = 7), // 2
                    ("Детектор", "Порог", c => ((ВидеоКлиент.utils.Dialogs.myTrackBar)c).Value = 5) })
                {
                    var строка = InspectorEditorsTests.Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance).GetValue(сетка)).First(g => g.Label == имя && g.Parent?.Label == родитель);
                    var службы = new InspectorEditorsTests.Службы(строка, сбой => Assert.True(false, имя + ": " + сбой), ответ);
                    Assert.Null(InspectorEditorsTests.Редактировать(строка, (UITypeEditor)InspectorEditorsTests.Вызвать(строка, "GetEditor"), службы, out var значение));
                }
                // kept by the server: read again over a new connection
                var режим = Assert.IsType<РежимРаботыВоВременнойЗонеPRO25>(((Видеовход)ServerRowDialogsTests.Снова(форма, адрес, сервер).Видеоустройства[0]).РежимыРаботы[0]);
                Assert.Equal(2, Assert.IsType<КачествоДвижениеPRO>(режим.Качество.Движение).Компрессия);
                Assert.Equal(5, Assert.IsType<ДваДетектораPRO>(режим.Детекторы).Grade);
            }, pro: true);
        }
    }

    /// <summary>
    /// H.264 exports of a PRO camera, a two-minute interval and then another (sent in real time, so in a test host of their
    /// own): each is the file the client's writer framed (its header with the picture's size, then the frames) with the interval's
    /// frames, five a second, that ffmpeg decodes.
    /// </summary>
    [Collection("packetConsts")]
    public class ProH264ExportTests
    {
        [Fact]
        public void TwoH264ExportsOfAPROCameraAreFilesOfTheirIntervalsFramesThatFfmpegDecodes()
        {
            ProCameraTests.ЭкспортH264(new[] { 0 }, (форма, экспортировать, начало) =>
            {
                foreach (var (с, секунд) in new[] { (начало, 120), (начало.AddMinutes(30), 20) })
                {
                    var данные = File.ReadAllBytes(экспортировать(с, секунд));
                    Assert.Equal("4HKH", Encoding.ASCII.GetString(данные, 0, 4));
                    Assert.Equal(352, BitConverter.ToUInt16(данные, 28));
                    Assert.Equal(288, BitConverter.ToUInt16(данные, 30));
                    // (the player is stopped once past the end: a second more at the most)
                    Assert.InRange(Кадры(данные), секунд * 5, секунд * 5 + 10);
                }
            });
        }

        /// <summary>The pictures of 352x288 that ffmpeg (the client's wrapper, Domination) decodes from the file's H.264 after its 40-byte
        /// header, a NAL unit at a time.</summary>
        static int Кадры(byte[] данные)
        {
            var начала = Enumerable.Range(40, данные.Length - 42).Where(i => данные[i] == 0 && данные[i + 1] == 0 && данные[i + 2] == 1).Append(данные.Length).ToList();
            int кадров = 0;
            using (var декодер = new Domination.VideoDecoder(CodecFfmpegTests.Dll.Value, CodecFfmpegTests.AV_CODEC_ID_H264))
                for (int i = 0; i + 1 < начала.Count; i++)
                {
                    var блок = new byte[начала[i + 1] - начала[i]];
                    Array.Copy(данные, начала[i], блок, 0, блок.Length);
                    try
                    {
                        кадров += CodecFfmpegTests.Decode(декодер, блок).width == 352 ? 1 : 0;
                    }
                    catch (ApplicationException)
                    {
                        // a NAL unit of no picture (SPS, PPS, SEI): no frame
                    }
                }
            return кадров;
        }
    }
}
