using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using packetParser;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// Dialogs opened from a server's rows in the client's object inspector (the grid's own "..."
    /// button): what they edit is stored on the video server and a new connection reads it back.
    /// </summary>
    [Collection("packetConsts")]
    public class EvListTests
    {
        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));
        static object Поле(object o, string имя) => o.GetType().GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        static void Вызвать(object o, string метод, params object[] аргументы) =>
            o.GetType().GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, аргументы);

        /// <summary>The client shown with its inspector and connected to the stand-in; the job gets the ready server.</summary>
        static void СИнспектором(Action<КлиентскаяФорма, IPAddress, Сервер> работа) =>
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                форма.ДиспетчерСерверов.подключить(адрес);
                работа(форма, адрес, Готовый(форма));
            });

        /// <summary>Presses the "..." button of the object's row with this label, as the grid's view handles its click.</summary>
        static void ОткрытьРедактор(КлиентскаяФорма форма, IОбъектВДереве объект, string подпись)
        {
            var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
            var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
            инспектор.отметитьВДереве(объект);
            GridItem строка = null;
            Assert.True(ЖдатьПока(() => (строка = Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка))
                .FirstOrDefault(g => g.Label == подпись)) != null, 5000), подпись + " is not in the grid");
            сетка.SelectedGridItem = строка;
            var вид = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка);
            вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The server again over a new connection.</summary>
        static Сервер Снова(КлиентскаяФорма форма, IPAddress адрес, Сервер сервер)
        {
            ЖдатьПока(() => false, 1000); // what was sent goes out before the link is dropped
            форма.ДиспетчерСерверов.отключить(сервер);
            форма.ДиспетчерСерверов.подключить(адрес);
            var снова = Готовый(форма);
            Assert.NotSame(сервер, снова);
            return снова;
        }

        [Fact]
        public void AUserEventAddedInTheEventListDialogIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                ОткрытьРедактор(форма, сервер, "Список событий");
                var диалог = Все(форма).OfType<СписокСобытийДиалог>().Single();
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView_списокПользовательских");
                Assert.True(ЖдатьПока(() => список.EmptyMessage == string.Empty, 5000), "the server's event list did not come");
                ((TabControl)Поле(диалог, "tabControl")).SelectedTab = (TabPage)Поле(диалог, "tabPage_Пользовательские");
                Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_New")));
                Assert.Equal(1, список.Items.Count);
                Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_Save")));

                var снова = Снова(форма, адрес, сервер);
                снова.получитьСписокСобытий();
                Assert.True(ЖдатьПока(() => снова.СписокСобытий.Any(), 5000), "the event list did not come back");
                Assert.Equal(EEventType.ДС_ТИП_ПОЛЬЗ, Assert.Single(снова.СписокСобытий).et);
            });
        }

        [Fact]
        public void AMacroMadeInTheMacrosDialogIsStoredOnTheServerWithItsCommand()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                ОткрытьРедактор(форма, сервер, "Макросы");
                var внешний = Все(форма).OfType<МакросыИСобытияДиалог>().Single();
                ((TabControl)Поле(внешний, "tabControl")).SelectedTab = (TabPage)Поле(внешний, "tabPage_Макросы");
                var диалог = (СписокМакросовДиалог)Поле(внешний, "списокМакросов");
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView_Макросы");
                Assert.True(ЖдатьПока(() => список.EmptyMessage == string.Empty, 5000), "the server's macro list did not come");
                Action<string> кнопка = имя => Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, имя)));
                кнопка("toolBarButton_НовыйМакрос");
                кнопка("toolBarButton_НоваяКоманда"); // a pause, the default command
                кнопка("toolBarButton_Save");

                var снова = Снова(форма, адрес, сервер);
                снова.получитьСписокМакросов();
                Assert.True(ЖдатьПока(() => снова.СписокМакросов.Any(), 5000), "the macro list did not come back");
                var заголовок = Assert.Single(снова.СписокМакросов);
                Assert.Equal("Новый макрос 1", заголовок.caption);
                Assert.True(заголовок.macros_id >= 0, "the new macro was stored under id " + заголовок.macros_id);
                macros.TMacros макрос = null;
                снова.ПолучилиМакрос += m => макрос = m;
                снова.получитьМакрос(заголовок.macros_id);
                Assert.True(ЖдатьПока(() => макрос != null, 5000), "the macro did not come back");
                Assert.Equal(заголовок.macros_id, макрос.macros_id);
                Assert.Single(макрос.CommandList);
            });
        }

        [Fact]
        public void ATimeZoneAddedInTheTimeZonesDialogIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                Assert.False(сервер.Временные_зоны[0].Включена);
                ОткрытьРедактор(форма, сервер, "Временные зоны");
                var диалог = Все(форма).OfType<ВременнаяЗонаDialog>().Single();
                ((NumericUpDown)Поле(Все(диалог).OfType<ВременнаяЗонаControl>().Single(), "числоЗон")).Value = 2;
                Все(диалог).OfType<Button>().Single(b => b.Text == "OK").PerformClick();

                var снова = Снова(форма, адрес, сервер);
                Assert.True(снова.Временные_зоны[0].Включена, "the morning zone is not on");
                Assert.True(снова.Временные_зоны[3].Включена, "the night zone is not on");
            });
        }

        [Fact]
        public void AUsersRightChangedInTheSecurityPolicyDialogIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                сервер.добавитьПользователя("operator", "1", 5);
                Assert.True(ЖдатьПока(() => сервер.Пользователи.Any(п => п.Имя == "operator"), 5000), "the user was not added");
                ОткрытьРедактор(форма, сервер, "Политика безопасности");
                var диалог = Все(форма).OfType<ПолитикаБезопасностиСервераДиалог>().Single();
                Пользователь п = null;
                Assert.True(ЖдатьПока(() => (п = диалог.Пользователи.Cast<Пользователь>().FirstOrDefault(x => x.Имя == "operator")) != null, 3000), "the user is not in the dialog");
                диалог.ВыбранныйПользователь = п; // chosen in the dialog's list of users
                var строка = Assert.IsType<ПолитикаБезопасностиОбъектаДляСервера>(диалог.Разрешения[0]);
                Assert.True(строка.Воспроизведение_Архива);
                строка.Воспроизведение_Архива = false;
                Вызвать(диалог, "button_Save_Click", null, EventArgs.Empty);

                var снова = Снова(форма, адрес, сервер);
                var пользователь = снова.Пользователи.Single(п => п.Имя == "operator");
                Assert.False(new ПолитикиБезопасности(пользователь, снова.Версия).политикаНа(снова).Воспроизведение_Архива);
            });
        }
    }
}
