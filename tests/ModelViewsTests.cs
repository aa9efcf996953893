/*
 * Checks the idle return from an archive view. A view manager that only records the name it is
 * asked to switch to stands in front of Open1stViewLogic, and a project saved to a temporary XML
 * file holds an archive view and "Двор". While the play direction is nonzero, no switch may happen
 * within several 30 ms timeouts. Once the direction is set to zero, the logic must open "Двор"
 * within about a second. The project file is deleted whatever the outcome.
 */
using System;
using System.IO;
using System.Threading;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Логика;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Return to the first realtime view of the project when the client stays idle in an archive
    /// view (ВидеоКлиент.Логика.Open1stViewLogic driving ВидеоКлиент.IViewManager).
    /// </summary>
    public class ModelViewsTests
    {
        /// <summary>
        /// Implements only the view switch the logic is expected to use. Every other member throws
        /// NotSupportedException, so any other call the logic makes fails the test loudly.
        /// </summary>
        private sealed class Views : IViewManager
        {
            public ВидType Вид { get; set; }
            public CommonControls.Interfaces.IView CurrentView => null;
            /// <summary>
            /// Volatile because the logic writes it from its own timing while the test thread polls
            /// it in a loop.
            /// </summary>
            public volatile string Открыт;

            /// <summary>
            /// Keeping the name lets the test assert which view the logic picked; null means no
            /// switch happened yet.
            /// </summary>
            public void сменаВидаНезакрываяДиалоги(string имяВида) { Открыт = имяВида; }
            public void открытьВиртуальныйВид() { throw new NotSupportedException(); }
            public void открытьВиртуальныйВид(ВидType вид) { throw new NotSupportedException(); }
            public void закрытьВиртуальныйВид() { throw new NotSupportedException(); }
            public ErrorCodes добавитьКамеруВВиртуальныйВид(string host, int source, OperationResultHandler resultCallback) { throw new NotSupportedException(); }
            public ErrorCodes добавитьКамеруВВид(string host, int source, Cells.TVideoCell cell, bool connectDisconnected, OperationResultHandler resultCallback) { throw new NotSupportedException(); }
            public ErrorCodes убратьКамеруИзВида(string host, int source) { throw new NotSupportedException(); }
            public ErrorCodes добавитьКамеруВВиртуальныйВид(Host host, int номерКамеры, OperationResultHandler результат) { throw new NotSupportedException(); }
            public ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры) { throw new NotSupportedException(); }
            public ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры, IVideoCell ячейка, bool подключатьОтключённую, OperationResultHandler результат) { throw new NotSupportedException(); }
            public ErrorCodes убратьКамеруИзВида(Host host, int номерКамеры) { throw new NotSupportedException(); }
        }

        [Fact]
        public void IdleArchiveViewGoesBackToTheFirstRealtimeViewUnlessPlaybackMoves()
        {
            // A GUID in the file name keeps concurrent runs from sharing one project file.
            string file = Path.Combine(Path.GetTempPath(), "model-views-" + Guid.NewGuid() + ".xml");
            try
            {
                var project = new XMLProject(file, new Version(1, 0), new XMLProject.Defaults { Timegap = 80 });
                project.Load("оператор");
                // "Архив" is set before "Двор", so seeing "Двор" opened shows the logic skips the
                // archive view rather than taking the project's first view as is.
                var архив = new ВидType(GridType.Grid_15, "Архив", false, 1, 1);
                project.SetView(архив);
                project.SetView(new ВидType(GridType.Grid_15, "Двор", true, 1, 1));

                // The manager starts inside the archive view, the state whose idleness the logic
                // watches.
                var views = new Views { Вид = архив };
                var logic = new Open1stViewLogic(views, project, null, TimeSpan.FromMilliseconds(30));
                // A nonzero direction means playback is moving. The 150 ms sleep covers five 30 ms
                // timeouts, and still no view may be opened.
                logic.ChangePlayDirection(1);
                logic.Start();
                Thread.Sleep(150);
                Assert.Null(views.Открыт);

                // Direction zero means playback has stopped, so the idle timeout may now fire.
                logic.ChangePlayDirection(0);
                // Polls at most 100 times 10 ms, about one second, and leaves early as soon as a
                // view name is recorded.
                for (int i = 0; i < 100 && views.Открыт == null; i++)
                    Thread.Sleep(10);
                // Stopped before the assert, so the logic is halted even when the assert throws.
                logic.Stop();
                Assert.Equal("Двор", views.Открыт);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
