using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs.События;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>The client's sounds: a view's sound goes with the view; a local sound rule's file is kept and played.</summary>
    [Collection("packetConsts")]
    public class ClientSoundTests
    {
        [Fact]
        public void OpeningAViewWithoutSoundStopsThePreviousViewsSoundAndTurnsTheSoundButtonOff()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                // The GUID suffix keeps the names unique, since views are kept in the shared
                // profile and may be left there by other runs.
                var имена = new[] { "A " + Guid.NewGuid().ToString("N"), "B " + Guid.NewGuid().ToString("N") };
                foreach (var имя in имена)
                    форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 1, 1));
                try
                {
                    // The sound button is a private field of главнаяФорма, so it is read by
                    // reflection.
                    var кнопка = (ToolBarButton)typeof(главнаяФорма).GetField("toolBarButton_Sound", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма);
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имена[0]);
                    var звук = сервер.Аудиоустройства.OfType<IАудиоустройство>().First();
                    // Single fails the test if the device's menu has no command with this title or
                    // has more than one; the handler gets a selection holding only this device.
                    звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить звук в вид")
                        .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                    // The audio client appears asynchronously, so this waits up to ЖдатьПока's
                    // default 15 seconds.
                    Assert.True(ЖдатьПока(() => сервер.найтиАудиоКлиента(звук.ПорядковыйНомер) != null), "the view's sound is not played");
                    Assert.True(кнопка.Enabled);

                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имена[1]);
                    // There is no wait here: the view switch itself must already have removed the
                    // audio client.
                    Assert.Null(сервер.найтиАудиоКлиента(звук.ПорядковыйНомер));
                    Assert.False(кнопка.Enabled, "the sound button is on in a view without sound");
                    Assert.True(форма.рабочийПроект.GetSoundAttributes(имена[0], out _, out _), "view A lost its sound");
                }
                finally
                {
                    // The views are removed even when an assertion fails, so the shared profile
                    // does not gather test views.
                    foreach (var имя in имена)
                        форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                }
            });
        }

        /// <summary>The file typed into the rule's "Звуковой сигнал" cell is kept in the profile; the camera's motion plays it
        /// (a FIFO: its opening by the winmm stand-in's sndPlaySound is seen here).</summary>
        [Fact]
        public void ALocalSoundRulesFileIsKeptInTheProfileAndPlayedAtTheRulesEvent()
        {
            var файл = Path.Combine(Path.GetTempPath(), "sound-rule-" + Guid.NewGuid().ToString("N") + ".wav");
            // WaitForExit makes sure the pipe exists before its path is typed in or opened.
            Process.Start("mkfifo", файл).WaitForExit();
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    // Without an address, any ready server's first camera is taken.
                    var камера = Готовый(форма).Видеоустройства[0];
                    var инспектор = Все(форма.УправляемаяФорма).OfType<ИнспекторОбъектов>().First();
                    // The camera is chosen in the inspector so that the dialog's new rule is made
                    // for it.
                    инспектор.ПоказатьЭлементВДереве(камера.Маркер);
                    Assert.True(ЖдатьПока(() => инспектор.ВыбранныйОбъект == камера), "the camera was not chosen in the inspector");
                    форма.УправляемаяФорма.Show();
                    // Проект → Локальные события, its tab "Звук. оповещения"
                    Func<СписокЛокСобытийДиалог> открыть = () =>
                    {
                        // The menu item's private click handler is invoked directly, with a null
                        // sender.
                        typeof(главнаяФорма).GetMethod("menuItem_ЛокСобытия_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(форма, new object[] { null, EventArgs.Empty });
                        // Single requires the previous dialog to have been closed before the next
                        // one is opened.
                        var д = Все(форма.УправляемаяФорма).OfType<СписокЛокСобытийДиалог>().Single();
                        var з = Все(д).OfType<TabControl>().First();
                        з.SelectedTab = з.TabPages.Cast<TabPage>().First(t => t.Text == "Звук. оповещения");
                        return д;
                    };
                    var диалог = открыть(); // a new rule for the camera, kept at once
                    var панель = Все(диалог).OfType<ToolBar>().First();
                    PtzTests.Raise(панель, "OnButtonClick", new ToolBarButtonClickEventArgs(панель.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == "Новое событие")));
                    диалог.Закрыть();
                    диалог = открыть(); // its sound chosen
                    var список = Все(диалог).OfType<TabControl>().First().SelectedTab.Controls.OfType<ListViewEx.ListViewEx>().Single();
                    // the cell's drop-down button pressed (the mouse over the cell makes it the list's hot one): the path typed into its editor's text box, Enter ends the edit
                    var таймер = new Timer { Interval = 100 };
                    таймер.Tick += (s, e) =>
                    {
                        var поле = typeof(ListViewEx.ListViewEx).GetField("_editingControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(список) as TextBox;
                        // Until the click has created the editor, the tick does nothing and waits
                        // for the next one.
                        if (поле == null)
                            return;
                        // The timer is stopped first so that a later tick cannot write the path
                        // again.
                        таймер.Stop();
                        поле.Text = файл;
                        список.EndEditing(true);
                    };
                    таймер.Start();
                    // The last row of the list is the rule made when the dialog was first opened.
                    var строка = (ListViewEx.ListViewExItem)список.ListViewItems[список.ListViewItems.Count - 1];
                    // FindIndex gives -1 if no column is bound to the "Звук" property.
                    int колонка = список.Columns.Cast<ListViewEx.ColumnHeaderEx>().ToList().FindIndex(c => c.PropertyName == "Звук");
                    typeof(ListViewEx.ListViewEx).GetMethod("OnItemEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(список, new object[] { строка, колонка });
                    список.OnSubItemClicked(строка, колонка, true);
                    таймер.Dispose();
                    диалог.Закрыть();
                    // The rule node is read after the dialog has closed, so this checks what was
                    // kept in the profile, not what the grid shows.
                    Assert.Contains("Sound=\"" + файл + "\"", форма.Project.GetNode(МенеджерЛокальныхСобытий.УзелПравил).OuterXml);
                    ClientAlarmsAndViewsTests.Звучит(файл, () => стенд.Детектор(0, 0x1, движение: true), "the rule's sound was not played");
                });
            }
            finally
            {
                // The pipe is deleted even if the client or an assertion fails.
                File.Delete(файл);
            }
        }
    }
}
