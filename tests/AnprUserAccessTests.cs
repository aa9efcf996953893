/*
 * Opens the users' access editor at the screen's top-left corner, clicks real screen points
 * through the WinApiTests helpers, and checks one right both on screen and in the database.
 * Because pixels are read straight from the screen, the form must be visible and uncovered. A
 * change is detected by comparing the cell's pixels before and after the click, not by reading a
 * property.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.Users;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition server's users' rights (Программа → Пользователи, Alrelin.Auto UserAccessEditForm): the per-channel cells
    /// show their rights as their editors paint them, a click changes one and Save stores it in the access table.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprUserAccessTests
    {
        /// <summary>
        /// Copies the rectangle from the screen and returns its ARGB values row by row: index i is
        /// the pixel at x = i % width, y = i / width, so in a 10-wide rectangle index 13 is x 3, y
        /// 1.
        /// </summary>
        static int[] Пиксели(Rectangle r)
        {
            using (var снимок = new Bitmap(r.Width, r.Height))
            {
                using (var g = Graphics.FromImage(снимок))
                    g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                return Enumerable.Range(0, r.Width * r.Height).Select(i => снимок.GetPixel(i % r.Width, i / r.Width).ToArgb()).ToArray();
            }
        }

        [Fact]
        public void AUsersRightForAChannelIsShownChangedInItsCellAndStored()
        {
            WinApiTests.ВходВБазу();
            // the four channels as the server's setup mode stores them
            ChannelsRequester.SetChannels(Enumerable.Range(0, 4).Select(i => new ChannelDescription("127.0.0.1", 7000, i, "Канал " + (i + 1), i)).ToArray(),
                ConfigManager.Instance.Current.ApplicationKey);
            // Single throws unless exactly one user is named guest. Its id is used to read the
            // stored rights at the end.
            int гость = UserRequester.UsersNames().Single(u => u.name == "guest").id;
            // At Point.Empty the form's client rectangles map to known screen points for the
            // clicks.
            using (var форма = new Alrelin.Auto.Controls.Lists.UserAccessEditForm { StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                форма.Show();
                var пользователи = (ListBox)WinApiTests.Поле(форма, "listBoxUsers");
                var список = (ListViewEx.ListViewEx)WinApiTests.Поле(форма, "listView");
                var панель = (ToolBar)WinApiTests.Поле(форма, "toolBar1");
                WinApiTests.Сценарий(форма, ждать =>
                {
                    // The rectangle is computed on the form's thread through Invoke. The click
                    // lands 10 pixels in from the left of the second entry, at half its height.
                    var r = (Rectangle)форма.Invoke((Func<Rectangle>)(() => пользователи.RectangleToScreen(пользователи.GetItemRectangle(1))));
                    WinApiTests.Щёлкнуть(new Point(r.X + 10, r.Y + r.Height / 2));
                    Assert.True(ждать(() => ((ListView)список).Items.Count == 14), "the guest's rights were not shown");
                    // the requests' report "Поиск" (the fourth row), second channel: the guest has it not
                    var ячейка = (Rectangle)форма.Invoke((Func<Rectangle>)(() => список.RectangleToScreen(список.GetSubItemBounds(((ListView)список).Items[3], 2))));
                    // Shrinking by 2 pixels on every side keeps the cell's edges out of the
                    // comparison.
                    ячейка.Inflate(-2, -2);
                    int[] было = null;
                    // The cell counts as painted once any pixel has a brightness under 0.3. The
                    // last such read is kept as the before state.
                    Assert.True(ждать(() => (было = Пиксели(ячейка)).Any(p => Color.FromArgb(p).GetBrightness() < 0.3)), "the cell shows no value");
                    WinApiTests.Щёлкнуть(new Point(ячейка.X + 8, ячейка.Y + ячейка.Height / 2));
                    // Any differing pixel counts as the changed value.
                    Assert.True(ждать(() => !Пиксели(ячейка).SequenceEqual(было)), "the click changed nothing in the cell");
                    // The fifth toolbar button (index 4) is clicked at its centre. The next assert
                    // polls the guest's stored rights at index 1 until search is enabled.
                    r = (Rectangle)форма.Invoke((Func<Rectangle>)(() => панель.RectangleToScreen(панель.Buttons[4].Rectangle)));
                    WinApiTests.Щёлкнуть(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                    Assert.True(ждать(() => RequestSettings.SearchEnabled(UserRequester.GetUser(гость).Request[1])), "the right was not stored");
                });
            }
        }
    }
}
