using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Логика;
using Xunit;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The export panel as the user meets it in an archive view at the default width of the right column:
    /// opened by the player's button "Э", its destination chosen in "Куда".
    /// </summary>
    [Collection("packetConsts")]
    public class ExportPanelPlaceTests
    {
        static T Поле<T>(object o, string имя) =>
            (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        static void Нажать(Control кнопка) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(кнопка, new object[] { EventArgs.Empty });

        /// <summary>The client with an archive view open, its export panel opened by the player's button "Э".</summary>
        static void СПанелью(Action<КлиентскаяФорма, ПанельЭкспорта> работа) => СФормой(форма =>
        {
            форма.УправляемаяФорма.Show();
            ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "", false, 1, 1));
            var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
            Нажать(Поле<Button>(плеер, "button_Export"));
            работа(форма, Все(форма).OfType<ПанельЭкспорта>().Single());
        });

        [Fact]
        public void TheExportPanelTakesThePlayersPlaceAndItsButtonPlayerBringsThePlayerBack()
        {
            СПанелью((форма, панель) =>
            {
                var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                var место = панель.Parent;
                место.PerformLayout();
                Assert.Equal(место.ClientRectangle, панель.Bounds);
                Assert.False(плеер.Visible);
                Нажать(Поле<Button>(панель, "button_Плеер"));
                Assert.True(плеер.Visible);
                Assert.False(панель.Visible);
            });
        }

        [Fact]
        public void TheDestinationIsChosenInTheComboNotOnTheTabs()
        {
            СПанелью((форма, панель) =>
            {
                // the pages' tab strip lies above the panel under it: no click reaches a tab
                var вкладки = Поле<TabControl>(панель, "tabControl_Destination");
                Assert.True(вкладки.Top + вкладки.GetTabRect(2).Bottom <= 0, "the WAV tab can be clicked");
                Поле<ComboBox>(панель, "comboBox_Destination").SelectedIndex = 2;
                Assert.Equal(2, вкладки.SelectedIndex);
                Assert.True(панель.Визуальный_Контроль);
            });
        }

        [Fact]
        public void TheDestinationCombosItemsAreDrawn()
        {
            СПанелью((форма, панель) =>
            {
                // the item as Mono's combo draws it (its theme draws the text only when the item's height holds the line)
                var куда = Поле<ComboBox>(панель, "comboBox_Destination");
                using (var картинка = new Bitmap(куда.Width, куда.ItemHeight))
                {
                    using (var g = Graphics.FromImage(картинка))
                    {
                        g.Clear(Color.White);
                        typeof(ComboBox).GetMethod("HandleDrawItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(куда, new object[] {
                            new DrawItemEventArgs(g, куда.Font, new Rectangle(0, 0, куда.Width, куда.ItemHeight), 2, DrawItemState.None, Color.Black, Color.White) });
                    }
                    Assert.True(Enumerable.Range(0, картинка.Width).Any(x => Enumerable.Range(0, картинка.Height).Any(y => картинка.GetPixel(x, y).R < 128)),
                        "the item \"WAV\" is drawn blank");
                }
            });
        }
    }
}
