using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// An archive interval exported into a folder storage is attached by the inspector's button "L",
    /// shows its cameras in the tree, and one of them put into an archive view's cell plays by the timeline.
    /// </summary>
    [Collection("packetConsts")]
    public class ExportedStorageTests
    {
        [Fact]
        public void AnExportedStorageAttachedByTheLButtonShowsItsCamerasAndOnePlaysInAnArchiveCell()
        {
            ВПапкеВЗаписанномЧасе("exported-storage", (папка, начало) => ЭкспортИзАрхивногоВидаВПапкуИИгра(папка, начало));
        }

        /// <summary>The stand-in's camera 1 in an archive view, three seconds (or those given) from the start exported into the folder
        /// as a storage (in one folder, or as the job куда sets the panel and the server), the folder attached by "L", its camera
        /// in the tree put into a cell and played.</summary>
        internal static void ЭкспортИзАрхивногоВидаВПапкуИИгра(string папка, DateTime начало, int секунд = 3, Action<ПанельЭкспорта, Сервер> куда = null)
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var сервер = САрхивнымВидом(форма, адрес, 1);
                ЖдатьПока(() => false, 300);

                // "Экспорт" → "Хранилище", into one folder unless the job says where
                форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);
                var экспорт = Все(форма).OfType<ПанельЭкспорта>().Single();
                ExportPanelTests.Экспортировать(экспорт, 0, начало, начало.AddSeconds(секунд), () =>
                {
                    if (куда != null)
                    {
                        куда(экспорт, сервер);
                        return;
                    }
                    Поле<RadioButton>(экспорт, "radioButton_вОднуПапку").Checked = true;
                    Поле<TextBox>(экспорт, "textBox_ПутьЭкспортаВида").Text = папка;
                }, 30000 + секунд * 1000);
                форма.menuItem_Экспорт_Click(форма, EventArgs.Empty);

                // the button "L" at its place in the inspector's buttons, its dialog given the folder
                var кнопка = Поле<Panel>(форма, "panel_КнопокВИнспекторе").GetChildAtPoint(new Point(110, 8));
                Assert.Equal("L", кнопка?.Text);
                Нажать(кнопка);
                var диалог = Все(форма).OfType<ПодключитьЛокХранилищеDialog>().Single();
                диалог.Путь.Text = папка;
                Нажать(Поле<Button>(диалог, "button_OK"));
                var хранилище = форма.ДиспетчерХранилищ.Найти(new PathString(папка));
                Assert.True(ЖдатьПока(() => хранилище?.Готов == true, 10000), "the storage did not open");

                // its camera under it in the tree, put into the cell and played by the timeline from the interval's start
                // (the list puts the players' frames out in time order: the server's camera in the other cell, played from
                // earlier, would hold the storage's frames back until its time reached them)
                var дерево = Все(форма).OfType<TreeView>().Single(t => t.Nodes.Cast<TreeNode>().Any(n => n.Tag == хранилище));
                var узел = дерево.Nodes.Cast<TreeNode>().Single(n => n.Tag == хранилище);
                Assert.True(ЖдатьПока(() => узел.Nodes.Count == 1), "the storage's camera is not in the tree");
                var камера = (IВидеовход)((IОбъектВДереве)узел.Nodes[0].Tag).ОбъектВРеале;
                Assert.Same(хранилище, камера.Сервер);
                // the frames the players' list puts out to the cell, in time with the played records
                int кадров = 0;
                Поле<PlayerEventListener>(форма, "players").OnImageOutputCallback += (decoder, client) => кадров += Equals(client.Host, хранилище.Host) ? 1 : 0;
                Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер));
                Assert.True(ЖдатьПока(() => хранилище.Плеер.DaysList.Count > 0), "the storage's player got no days");
                var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                плеер.установитьДату(начало);
                var часы = System.Diagnostics.Stopwatch.StartNew();
                плеер.PerformButtonPlayClick();
                Assert.True(ЖдатьПока(() => кадров >= 10, 10000), "the storage's camera was not played: " + кадров + " frames");
                Assert.True(часы.ElapsedMilliseconds > 1000, "10 frames of 5 a second put out in " + часы.ElapsedMilliseconds + " ms"); // at the records' pace (x1)
            });
        }
    }
}
