/*
 * Runs a modal wizard that takes one disk on a video server out of service, waits while the user
 * swaps it by hand, and then brings the new disk into service. Run builds eight frames whose
 * button handlers move between them through a shared array. It picks the first frame from whether
 * pictures exist for the server's bay count and whether the disk is already disabled. The disable
 * and enable steps each create a short-lived HddSwitchLogic. It sends the switch command, polls
 * disk information on a timer until the disk's enabled flag matches the requested state or
 * attempts run out, and completes a task with the flag it observed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using packetParser;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    /// <summary>
    /// Holds the disk and server for one replacement and builds the wizard form in the constructor,
    /// which Run later fills with frames and shows.
    /// </summary>
    public class HDDHotExchangeLogic
    {
        #region Поля

        private readonly DiskInfo diskInfo;
        private readonly IШтукаСВинтами сервер;
        private readonly IWin32Window owner;
        private readonly ISynchronizeInvoke synchronizeInvoke;
        private readonly WizardForm wizard;
        /// <summary>
        /// Always taken from the 12-bay picture set, whatever the server's bay count.
        /// </summary>
        private readonly Image startHddImage;
        // ReSharper disable RedundantDefaultMemberInitializer
        private readonly Image endHddImage = null;
        private readonly Image hddImage = null;

        #endregion

        #region Конструктор

        public HDDHotExchangeLogic(DiskInfo diskInfo, IШтукаСВинтами сервер, IWin32Window owner, ISynchronizeInvoke synchronizeInvoke)
        {
            this.diskInfo = diskInfo;
            this.сервер = сервер;
            this.owner = owner;
            this.synchronizeInvoke = synchronizeInvoke;
            startHddImage = HddHotSwapBitmaps12._0;
            // The number from GetDiskImageIndex selects the slot picture, and HotSwappedHddCount
            // selects the picture set.
            var images = ChoiseImage(diskInfo.GetDiskImageIndex(сервер.CaseId, сервер.HotSwappedHddCount, сервер.Storage_mptnum), сервер.HotSwappedHddCount);
            if (images != null)
            {
                hddImage = images.Item1;
                endHddImage = images.Item2;
            }
            // ReSharper restore RedundantDefaultMemberInitializer

            wizard = new WizardForm
            {
                FormTitle = "Мастер замены диска.",
            };
        }

        #endregion

        #region Реализация

        /// <summary>
        /// Maps a bay count of 4, 12, 16 or 24 to its resource set and returns null for any other
        /// count. The slot picture is named "_" plus the index padded to two digits, so index 3
        /// gives "_03" and 11 gives "_11"; the second picture is always "_100" from the same set. A
        /// name missing from the set comes back null from GetObject.
        /// </summary>
        internal static Tuple<Image, Image> ChoiseImage(int index, int hddsCount)
        {
            ResourceManager manager;
            switch (hddsCount)
            {
                case 4:
                    manager = HddHotSwapBitmaps4.ResourceManager;
                    break;
                case 12:
                    manager = HddHotSwapBitmaps12.ResourceManager;
                    break;
                case 16:
                    manager = HddHotSwapBitmaps16.ResourceManager;
                    break;
                case 24:
                    manager = HddHotSwapBitmaps24.ResourceManager;
                    break;
                default:
                    return null;
            }
            return Tuple.Create((Image)manager.GetObject("_" + index.ToString("00")), (Image)manager.GetObject("_100"));
        }

        public void Run()
        {
            // A negative disk index or case id returns without showing any window.
            if (diskInfo.Index < 0 || сервер.CaseId < 0)
                return;

            // Handlers read frames[n] when a button is clicked, not when the frame is built, so
            // the array can be filled in any order as long as every slot is set before ShowDialog.
            var frames = new WizardForm.Frame[8];

            // Shared by frames 0 and 1. TaskEx.FromResult(0) returns an already completed task, so
            // synchronous handlers fit the Func<WizardForm, Task> signature.
            var btnCancel = Tuple.Create("Отмена", new Func<WizardForm, Task>(w =>
                                                                                   {
                                                                                       w.Close();
                                                                                       return TaskEx.FromResult(0);
                                                                                   }));
            // Has only a Complete button; it is shown when no slot picture could be found.
            frames[7] = new WizardForm.Frame
                             {
                                 Title = "Ошибка!",
                                 Description = "Не удалось опознать конфигурацию!",
                                 ButtonComplete = Tuple.Create("Завершить", new Func<WizardForm, Task>(w =>
                                 {
                                      w.Close();
                                      return TaskEx.FromResult(0);
                                 })),
                             };

            // Reached when the disable poll reports the disk still enabled; «Повторить» returns to
            // frame 1, which sends the disable command again.
            frames[6] = new WizardForm.Frame
                            {
                                Title = "Ошибка!",
                                Description = "Не удалось отключить жесткий диск! Нажмите «Повторить», или нажмите «Завершить» без подключения нового диска.",
                                ButtonNext = Tuple.Create("Повторить", new Func<WizardForm, Task>(w =>
                                {
                                                                                         w.SetFrame(frames[1]);
                                                                                         return TaskEx.FromResult(0);
                                                                                         
                                })),
                                ButtonComplete = Tuple.Create("Завершить", new Func<WizardForm, Task>(w =>
                                                                                   {
                                                                                       w.Close();
                                                                                       return TaskEx.FromResult(0);
                                                                                   })),
                            };

            // Reached when the enable poll reports the disk not enabled; «Повторить» returns to
            // frame 3, which restarts the countdown and the enable attempt.
            frames[5] = new WizardForm.Frame
                            {
                                Title = "Ошибка!",
                                Description = "Не удалось подключить жесткий диск! Вставте новый жесткий диск и нажмите «Повторить», или нажмите «Завершить» без подключения нового диска. В дальнейшем, для установки нового диска может потребоваться перезапуск сервера!",
                                ButtonNext = Tuple.Create("Повторить", new Func<WizardForm, Task>(w =>
                                                                                         {
                                                                                             w.SetFrame(frames[3]);
                                                                                             return TaskEx.FromResult(0);
                                                                                         })),
                                ButtonComplete = Tuple.Create("Завершить", new Func<WizardForm, Task>(w =>
                                {
                                    w.Close();
                                    return TaskEx.FromResult(0);
                                })),
                            };

            frames[4] = new WizardForm.Frame
            {
                Title = "Успешно!",
                Description = "Новый жесткий диск успешно подключен. При первом использовании будет произведено его форматирование.",
                ButtonComplete = Tuple.Create("Завершить", new Func<WizardForm, Task>(w =>
                                                                                   {
                                                                                       w.Close();
                                                                                       return TaskEx.FromResult(0);
                                                                                   })),
                Image = endHddImage,
            };

            // Final step: waits ten seconds, then asks the server to enable the disk.
            frames[3] = new WizardForm.Frame
                            {
                                Title = "Подключение нового диска.",
                                Description = "Нажмите «Далее» для завершения процедуры замены диска.",

                                ButtonNext = Tuple.Create("Далее", new Func<WizardForm, Task>(async w =>
                                                                                                   {
                                                                                                       // The wait state is toggled on the wizard field,
                                                                                                       // while frames are switched through the handler's
                                                                                                       // argument w.
                                                                                                       wizard.StartWait();

                                                                                                       // The button reads «Далее (10 сек.)», then counts
                                                                                                       // down to «Далее (1 сек.)», and is reset after about
                                                                                                       // ten seconds.
                                                                                                       await DelaySeconds(10, i => w.ButtonNextText = string.Format("Далее ({0} сек.)", i));

                                                                                                       w.ButtonNextText = "Далее";

                                                                                                       bool success;
                                                                                                       // A fresh HddSwitchLogic is created for each attempt
                                                                                                       // because its completion source can complete only
                                                                                                       // once. CancellationToken.None never cancels, so the
                                                                                                       // task ends only through a matching reply or a
                                                                                                       // timeout.
                                                                                                       using (var logic = new HddSwitchLogic(сервер, diskInfo, CancellationToken.None))
                                                                                                       {
                                                                                                           success = await logic.EnableAsync();
                                                                                                       }
                                                                                                       // The result is the observed enabled flag. True
                                                                                                       // leads to the success frame; false, which includes
                                                                                                       // a timeout, leads to frame 5.
                                                                                                       w.SetFrame(success ? frames[4] : frames[5]);

                                                                                                       wizard.StopWait();
                                                                                                   })),
                            };

                frames[2] = new WizardForm.Frame
                {
                    Title = "Жесткий диск отключен.",
                    Description = "Извлеките старый жесткий диск " + (string.IsNullOrEmpty(diskInfo.Model) ? "" : "(" + diskInfo.Model + ")") + " и замените его новым. Нажмите «Далее».",
                    ButtonNext =
                        Tuple.Create(
                            "Далее", new Func<WizardForm, Task>(w =>
                            {
                                w.SetFrame(frames[3]);
                                return TaskEx.FromResult(0);
                            })),
                    Image = hddImage,
                };


                frames[1] = new WizardForm.Frame
                {
                    Title = "Отключение диска.",
                    Description = "Приготовьте новый жесткий диск и нажмите «Далее».  Старый жесткий диск будет отключен.",
                    ButtonNext = Tuple.Create("Далее", new Func<WizardForm, Task>(async w =>
                                {
                                    wizard.StartWait();

                                    bool success;
                                    using (var logic = new HddSwitchLogic(сервер, diskInfo, CancellationToken.None))
                                    {
                                        // The result is the disk's enabled flag after the command,
                                        // not a success flag; a timeout yields true as well.
                                        success = await logic.DisableAsync();
                                    }
                                    // True means the disk is still enabled, so it leads to error
                                    // frame 6; false means it is off, so the user proceeds to
                                    // remove it in frame 2.
                                    w.SetFrame(success ? frames[6] : frames[2]);

                                    wizard.StopWait();
                                })),
                    ButtonCancel = btnCancel,
                };

                frames[0] = new WizardForm.Frame
                {
                    Title = "",
                    Description = "Данный мастер позволяет заменить жесткий диск без выключения видеосервера. Для начала процедуры замены диска нажмите «Далее».",
                    ButtonNext = Tuple.Create("Далее", new Func<WizardForm, Task>(w =>
                    {
                        w.SetFrame(frames[1]);
                        return TaskEx.FromResult(0);

                    })),
                    ButtonCancel = btnCancel,
                    Image = startHddImage
                };


            // Also true when the bay count is known but the set lacks the slot's picture.
            if (hddImage == null)
            {
                wizard.SetFrame(frames[7]);
            }
            else
                wizard.SetFrame(diskInfo.Enabled == 0 ? frames[2] : frames[0]);
            // Blocks until a handler closes the wizard; the timers and awaits inside the handlers
            // run on this dialog's message loop.
            wizard.ShowDialog(owner);
        }



        /// <summary>
        /// Calls progress with seconds, seconds-1, …, 1, each followed by a one-second wait, and
        /// never with 0; a value of zero or less returns at once without calling progress.
        /// </summary>
        private static async Task DelaySeconds(int seconds, Action<int> progress)
        {
            for (int i = seconds; i > 0; --i)
            {
                progress(i);
                await TaskEx.Delay(TimeSpan.FromSeconds(1));
            }
        }

        #endregion

        #region Вспомогательные классы

        /// <summary>
        /// Runs one switch of one disk: sends the command, polls disk information every two seconds
        /// and completes a task with the enabled flag it observes or, on timeout, with the opposite
        /// of the requested state.
        /// </summary>
        private class HddSwitchLogic : IDisposable
        {

            #region Поля

            private readonly IШтукаСВинтами server;
            private readonly DiskInfo diskInfo;
            /// <summary>
            /// Holds a single result. Whichever of a reply, a timeout or a cancellation comes first
            /// sets it, and the Try* calls make later attempts no-ops.
            /// </summary>
            private readonly TaskCompletionSource<bool> completionSource;
            private CancellationTokenRegistration cancellationRegistration;
            /// <summary>
            /// The requested state, which is also the value each reply is compared against.
            /// </summary>
            private bool startEnabled;
            /// <summary>
            /// A Windows Forms timer raises Tick through the message loop of the thread that runs
            /// it.
            /// </summary>
            private readonly System.Windows.Forms.Timer timer;


            /// <summary>
            /// Counts ticks since Start; each tick increments it before it sends a request.
            /// </summary>
            private int requestsCounter;

            private const int MaxRequests = 8;
            private const int RequestsInterval = 2000;

            #endregion

            #region Конструктор

            public HddSwitchLogic(IШтукаСВинтами server, DiskInfo diskInfo, CancellationToken cancellationToken)
            {
                this.server = server;
                this.diskInfo = diskInfo;

                completionSource = new TaskCompletionSource<bool>();
                cancellationRegistration = cancellationToken.Register(Cancel);

                // Created stopped; Start enables it, so the first information request goes out one
                // interval (2 s) after the switch command.
                timer = new System.Windows.Forms.Timer {Interval = RequestsInterval, Enabled = false};
                timer.Tick += (sender, args) =>
                                     {
                                         // A handler left from an unanswered request is dropped,
                                         // so at most one stays subscribed.
                                         server.ПолучилиИнформациюОНосителях -= СерверOnПолучилиИнформациюОНосителях;
                                         if (requestsCounter++ > MaxRequests)
                                         {
                                             // No matching reply in time: report the state as not
                                             // reached.
                                             Dispose();
                                             // Timeout result for a disable request is !false =
                                             // true (still enabled); for an enable request it is
                                             // false.
                                             completionSource.TrySetResult(!startEnabled);
                                             return;
                                         }
                                         server.ПолучилиИнформациюОНосителях += СерверOnПолучилиИнформациюОНосителях;
                                         // The reply arrives through the
                                         // ПолучилиИнформациюОНосителях event, which the line
                                         // above subscribed to.
                                         server.получитьРасширеннуюИнформацию();
                                     };
            }

            #endregion

            #region Управление ресурсами

            /// <summary>
            /// Stops polling by unsubscribing the reply handler, releasing the cancellation
            /// registration and disposing the timer. It is called on a reply, on a timeout, on
            /// cancellation and again by the caller's using block.
            /// </summary>
            public void Dispose()
            {
                server.ПолучилиИнформациюОНосителях -= СерверOnПолучилиИнформациюОНосителях;
                cancellationRegistration.Dispose();
                timer.Dispose();
            }


            /// <summary>
            /// Tears down polling first, then completes the task as canceled.
            /// </summary>
            private void Cancel()
            {
                Dispose();
                completionSource.TrySetCanceled();
            }

            #endregion

            #region Отключение и включение дисков

            /// <summary>
            /// Completes with true if the disk is still reported enabled, and false once it is
            /// reported off.
            /// </summary>
            public Task<bool> DisableAsync()
            {
                startEnabled = false;
                Start();
                return completionSource.Task;
            }

            /// <summary>
            /// Completes with true once the disk is reported enabled, and false if it never is.
            /// </summary>
            public Task<bool> EnableAsync()
            {
                startEnabled = true;
                Start();
                return completionSource.Task;
            }

            private void Start()
            {
                // The second argument is 1 to enable the disk and 0 to disable it, following
                // startEnabled.
                server.HddHotExchange(diskInfo.Index, startEnabled ? 1 : 0);
                // Reset before the timer starts, so the first tick sees 0 and the full run of
                // requests is available.
                requestsCounter = 0;
                timer.Start();
            }

            #endregion

            #region Обработчики событий

            private void СерверOnПолучилиИнформациюОНосителях(Clients.TControlClient sender, List<DiskInfo> info)
            {
                // Each tick drops any pending handler and subscribes before requesting, and each
                // reply unsubscribes first. This keeps at most one handler, so a reply is never
                // counted twice.
                server.ПолучилиИнформациюОНосителях -= СерверOnПолучилиИнформациюОНосителях;

                // Matched by Index; a disk missing from the list counts as disabled, so a disable
                // request that gets a list without it completes with false.
                var currentDiskInfo = info.FirstOrDefault(disk => disk.Index == diskInfo.Index);
                bool currentEnabled = currentDiskInfo != null && currentDiskInfo.Enabled != 0;
                if (currentEnabled != startEnabled)
                {
                    // Each tick increments the counter, so mismatching replies are ignored while
                    // it is 1..8. The ninth mismatching reply ends polling, as does a tenth tick
                    // without a reply; at 2000 ms per tick that is roughly 18 seconds plus latency.
                    if (requestsCounter <= MaxRequests)
                        return;
                }
                // Polling stops before the result is set, so no later tick or reply reaches the
                // completed source.
                Dispose();
                completionSource.TrySetResult(currentEnabled);
            }

            #endregion
        }

        #endregion
    }
}
