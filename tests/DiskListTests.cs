using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// The server's disk list, opened by its inspector row "Список носителей", and the list's details
    /// ("Дополнительно"), against the video server stand-in (a system disk and two archive disks).
    /// </summary>
    [Collection("packetConsts")]
    public class DiskListTests
    {
        static object Поле(object o, System.Type t, string имя) => t.GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static ListView Винты(Control диалог) => Все(диалог).OfType<ListView>().Single();

        [Fact]
        public void TheDiskListRowsButtonOpensTheServersDiskListWithItsThreeDisks()
        {
            ServerRowDialogsTests.СИнспектором((форма, адрес, сервер) =>
            {
                // the row's own "..." button (Mono's grid shows it for a get-only row with a modal editor of a reference type only)
                var вид = Поле(ServerRowDialogsTests.ОткрытьСтроку(форма, сервер, "Список носителей"), typeof(PropertyGrid), "property_grid_view");
                var текст = Поле(вид, вид.GetType(), "grid_textbox");
                var кнопка = (Button)Поле(текст, текст.GetType(), "dialog_button");
                Assert.True(кнопка.Visible, "the row offers no \"...\"");
                кнопка.PerformClick();
                var список = Все(форма).OfType<ВинтыРасширенныйViewer>().Single();
                Assert.True(ЖдатьПока(() => Винты(список).Items.Count == 3), "the server's disks are not in the list");
            });
        }

        [Fact]
        public void TheDiskListRefreshedAgainShowsItsDisksAgain()
        {
            ServerRowDialogsTests.СИнспектором((форма, адрес, сервер) =>
            {
                сервер.ПоказатьДиалогНосителей();
                var список = Все(форма).OfType<ВинтыРасширенныйViewer>().Single();
                Assert.True(ЖдатьПока(() => Винты(список).Items.Count == 3), "the server's disks are not in the list");
                список.обновитьСписок();
                Assert.True(ЖдатьПока(() => Винты(список).Items.Count == 3), "the disks did not come again");
            });
        }

        [Fact]
        public void TheDetailsAskedForBeforeTheListsFirstReplyOpenOnceAndCloseWithTheList()
        {
            ServerRowDialogsTests.СИнспектором((форма, адрес, сервер) =>
            {
                сервер.ПоказатьДиалогНосителей();
                var список = Все(форма).OfType<ВинтыРасширенныйViewer>().Single();
                Все(список).OfType<Button>().Single(b => b.Name == "button_Advanced").PerformClick(); // the list's reply has not come yet
                Assert.True(ЖдатьПока(() => Все(форма).OfType<РасширеннаяИнфаОВинтахДиалог>().Any()), "the details were not shown");
                ЖдатьПока(() => false, 1000);
                Все(список).OfType<Button>().Single(b => b.Name == "button_OK").PerformClick();
                Assert.Empty(Все(форма).OfType<РасширеннаяИнфаОВинтахДиалог>());
            });
        }

        [Fact]
        public void TheDisksDetailsCloseBackToTheListAndTheListOpenedAgainShowsItsDisks()
        {
            ServerRowDialogsTests.СИнспектором((форма, адрес, сервер) =>
            {
                ВинтыРасширенныйViewer список = null;
                РасширеннаяИнфаОВинтахДиалог подробно = null;
                System.Action открыть = () =>
                {
                    сервер.ПоказатьДиалогНосителей(); // what the row's editor calls
                    список = Все(форма).OfType<ВинтыРасширенныйViewer>().Single();
                    Assert.True(ЖдатьПока(() => Винты(список).Items.Count == 3), "the server's disks are not in the list");
                    Все(список).OfType<Button>().Single(b => b.Name == "button_Advanced").PerformClick();
                    Assert.True(ЖдатьПока(() => (подробно = Все(форма).OfType<РасширеннаяИнфаОВинтахДиалог>().FirstOrDefault()) != null), "the details were not shown");
                    Assert.Equal(3, Винты(подробно).Items.Count);
                };
                открыть();
                // the details' close goes back to the list (it ended the client: the list was closed under them)
                Все(подробно).OfType<Button>().Single(b => b.Text == "X").PerformClick();
                Assert.Empty(Все(форма).OfType<РасширеннаяИнфаОВинтахДиалог>());
                Assert.Same(список, Все(форма).OfType<ВинтыРасширенныйViewer>().Single());
                Все(список).OfType<Button>().Single(b => b.Name == "button_OK").PerformClick();
                Assert.Empty(Все(форма).OfType<ВинтыРасширенныйViewer>());

                // opened again; its OK while the details are open closes them too
                открыть();
                Все(список).OfType<Button>().Single(b => b.Name == "button_OK").PerformClick();
                Assert.Empty(Все(форма).Where(c => c is ВинтыРасширенныйViewer || c is РасширеннаяИнфаОВинтахДиалог));
            });
        }
    }
}
