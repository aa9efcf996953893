/*
 * Lets the user edit correspondence points that pair a spot in a stationary camera's picture with
 * a position of its controlled PTZ camera. начатьРедактированиеТочекСоответствия attaches to the
 * edited set and its two video cells, sets the PTZ camera's RON to 0, shows three buttons and
 * subscribes to current-point changes. закончитьРедактированиеТочекСоответствия undoes all of this
 * and sets RON back to 7. Clicks in the stationary cell move the current point. "Задать" starts a
 * ПолучательПоложенияПоворотнойКамеры request, and its callback stores the PTZ position together
 * with the current stationary point and saves them. Mouse input stays blocked while that request
 * is pending.
 */
using Cells;
using System;
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using Domination.Drawing;
using packetParser;
using Clients;
using ptz;
using vi;

namespace ВидеоКлиент.Логика {

    public class МеханизмРедактированияТочекСоответствия {
        private ДиспетчерСерверов диспетчерСерверов;
        private ILogSystem logSystem;
        private IТаймер секундныйТаймер;
        private VideoPanelsManager videoPanel;
        private ПанельКомманд панельКомманд;
        private ТочкиСоответствия редактируемыеТочкиСоответствия;
        private TVideoCell ячейкаСтационарнойКамеры;
        private TVideoCell ячейкаПоворотнойКамеры;
        private Button button_New;
        private Button button_Delete;
        private Button button_Set;

        /// <summary>
        /// True from the moment a PTZ position request is sent until its callback runs; while set,
        /// clicks and button handlers return at once and the cursor over the edited camera is a
        /// wait cursor.
        /// </summary>
        private bool вводЗаблокирован;

        /// <summary>
        /// Resolves the PTZ camera marker of the edited stationary camera through the server
        /// dispatcher; it is null when nothing is being edited or when the marker does not resolve
        /// to a Видеовход.
        /// </summary>
        public Видеовход УправляемаяКамера {
            get {
                if (редактируемыеТочкиСоответствия == null || редактируемыеТочкиСоответствия.Камера == null) {
                    return null;
                }
                return Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, редактируемыеТочкиСоответствия.Камера.УправляемаяPTZКамера, true) as Видеовход;
            }
        }

        public МеханизмРедактированияТочекСоответствия(ДиспетчерСерверов диспетчерСерверов, VideoPanelsManager videoPanel, ПанельКомманд панельКомманд,
            ILogSystem logSystem, IТаймер секундныйТаймер) {
            this.диспетчерСерверов = диспетчерСерверов;
            this.logSystem = logSystem;
            this.секундныйТаймер = секундныйТаймер;
            this.videoPanel = videoPanel;
            this.панельКомманд = панельКомманд;
        }

        /// <summary>
        /// The first call creates the buttons. A call for another camera first restores the
        /// previous camera's RON to 7, rereads its points and unsubscribes from it, then only
        /// refreshes the existing buttons. A call for the camera already being edited changes
        /// nothing.
        /// </summary>
        public void начатьРедактированиеТочекСоответствия(ТочкиСоответствия точкиСоответствия) {
            if (редактируемыеТочкиСоответствия == null) {
                редактируемыеТочкиСоответствия = точкиСоответствия;
                показатьКнопкиУправления();
            } else {
                if (редактируемыеТочкиСоответствия.Камера == точкиСоответствия.Камера) {
                    return;
                }
                SetRON(редактируемыеТочкиСоответствия.Камера, 7);
                редактируемыеТочкиСоответствия.прочитатьТочки();
                редактируемыеТочкиСоответствия.ТекущаяТочкаСоответствияИзменена -= редактируемыеТочкиСоответствия_ТекущаяТочкаСоответствияИзменена;
                редактируемыеТочкиСоответствия = точкиСоответствия;
                обновитьСостояниеКнопок();
            }
            SetRON(редактируемыеТочкиСоответствия.Камера, 0); // выключить событийное поворотное управление
            // Old cell overlays are cleared before the new cells are looked up, so switching
            // cameras leaves no points or centre mark on the previous cells.
            освободитьЯчейки();
            ячейкаСтационарнойКамеры = Helpers.найтиСоответствующуюЯчейку(редактируемыеТочкиСоответствия.Камера, videoPanel) as TVideoCell;
            if (ячейкаСтационарнойКамеры != null) {
                ячейкаСтационарнойКамеры.установитьСвязанныеТочки(редактируемыеТочкиСоответствия.получитьТочкиСтационарнойКамеры());
                ячейкаСтационарнойКамеры.назначитьТекущейТочкойСоответствия(редактируемыеТочкиСоответствия.ТекущаяТочка);
                ячейкаСтационарнойКамеры.ПоказыватьТочкиСоответствия(true);
            }
            // The PTZ camera's cell only shows its centre mark, which is what the PTZ position
            // taken by "Задать" corresponds to.
            ячейкаПоворотнойКамеры = Helpers.найтиСоответствующуюЯчейку(УправляемаяКамера, videoPanel) as TVideoCell;
            if (ячейкаПоворотнойКамеры != null) {
                ячейкаПоворотнойКамеры.ПоказыватьЦентр(true);
            }
            // Every path that replaces or drops the edited set unsubscribes first, so this handler
            // is never attached twice to the same set.
            редактируемыеТочкиСоответствия.ТекущаяТочкаСоответствияИзменена += редактируемыеТочкиСоответствия_ТекущаяТочкаСоответствияИзменена;
        }

        /// <summary>
        /// Resolves the controlled PTZ camera of the given stationary camera, asks its PTZ protocol
        /// for the commands that set RON, packs them and sends them to that camera's server. It
        /// returns silently when the camera is null, the PTZ camera cannot be resolved or has no
        /// PTZ, or the protocol returns no commands.
        /// </summary>
        private void SetRON(Видеовход редактируемаяКамера, int ron) {
            if (редактируемаяКамера == null) {
                return;
            }
            Видеовход управляемаяКамера = Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, редактируемаяКамера.УправляемаяPTZКамера, true) as Видеовход;
            if (управляемаяКамера == null || управляемаяКамера.PTZ == null) {
                return;
            }
            ptz.Command[] commands = управляемаяКамера.PTZ.SetRON(ron);
            if (commands.Length == 0) {
                return;
            }
            CommandPackage package = new CommandPackage();
            foreach (ptz.Command com in commands) {
                package.AddCommand(com);
            }
            управляемаяКамера.Сервер.послатьПакетPTZКоманд(управляемаяКамера.ПорядковыйНомер, 5, 0, package.GetBytes());
        }

        /// <summary>
        /// Clears overlays and drops both cell references; a second call does nothing because the
        /// fields are already null.
        /// </summary>
        private void освободитьЯчейки() {
            if (ячейкаСтационарнойКамеры != null) {
                ячейкаСтационарнойКамеры.очиститьСвязанныеТочки();
                ячейкаСтационарнойКамеры.ПоказыватьТочкиСоответствия(false);
                ячейкаСтационарнойКамеры = null;
            }
            if (ячейкаПоворотнойКамеры != null) {
                ячейкаПоворотнойКамеры.ПоказыватьЦентр(false);
                ячейкаПоворотнойКамеры = null;
            }
        }

        /// <summary>
        /// Cells are released before the null check, so the overlays are cleared even when no set
        /// is being edited. Points are then reread from storage and the camera refreshed before the
        /// handler and the buttons are removed.
        /// </summary>
        public void закончитьРедактированиеТочекСоответствия() {
            освободитьЯчейки();
            if (редактируемыеТочкиСоответствия == null) {
                return;
            }
            SetRON(редактируемыеТочкиСоответствия.Камера, 7);
            редактируемыеТочкиСоответствия.прочитатьТочки();
            редактируемыеТочкиСоответствия.Камера.Refresh();
            редактируемыеТочкиСоответствия.ТекущаяТочкаСоответствияИзменена -= редактируемыеТочкиСоответствия_ТекущаяТочкаСоответствияИзменена;
            videoPanel.SetCursor(Cursors.Default);
            скрытьКнопкиУправления();
            редактируемыеТочкиСоответствия = null;
        }

        /// <summary>
        /// Returns true only when the click lands in the edited stationary camera's cell. It reads
        /// редактируемыеТочкиСоответствия.Камера directly, so call it only while editing is active.
        /// </summary>
        public bool обработатьКлик(AbsoluteCoords mouseAbsoluteCoords) {
            if (вводЗаблокирован) {
                return false;
            }
            TVideoCell ячейка = videoPanel.GetCellByCoords(mouseAbsoluteCoords) as TVideoCell;
            if (ячейка == null) {
                return false;
            }
            Видеовход камера = ячейка.Tag as Видеовход;
            if (камера == null) {
                return false;
            }
            if (камера == редактируемыеТочкиСоответствия.Камера) { // можно редактировать выходную камеру
                // The click is converted to cell-relative coordinates on a 0..4095 scale; for
                // example, a click in the middle of the cell gives about (2047, 2047).
                Point положениеМыши = ячейка.получитьОтносительныеКоординаты(mouseAbsoluteCoords, 4095);
                if (ячейкаСтационарнойКамеры != null) {
                    ячейкаСтационарнойКамеры.задатьТекущуюТочку(положениеМыши);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing happens when no set is being edited or the panel is disabled.
        /// </summary>
        public void OnVideoPanelMouseMove(AbsoluteCoords absoluteCoords) {
            if (редактируемыеТочкиСоответствия == null || !videoPanel.Enabled) {
                return;
            }
            Cursor cursor = выбратьСоответствующийКурсор(absoluteCoords);
            videoPanel.SetCursor(cursor);
        }

        /// <summary>
        /// With no points the cursor is the default one. Outside any cell, or over a cell without a
        /// camera, it is NoDrop. Over the edited camera it is a wait cursor while input is blocked
        /// and a cross otherwise. Over the controlled PTZ camera it is the default cursor, and over
        /// any other camera it is NoDrop.
        /// </summary>
        private Cursor выбратьСоответствующийКурсор(AbsoluteCoords mouseAbsoluteCoords) {
            if (редактируемыеТочкиСоответствия.Count <= 0) {
                return Cursors.Default;
            }
            Domination.VideoOutput.IVideoCell cell = videoPanel.GetCellByCoords(mouseAbsoluteCoords);
            if (cell == null) {
                return MyCursors.NoDrop;
            }
            Видеовход videoInput = cell.Tag as Видеовход;
            if (videoInput == null) {
                return MyCursors.NoDrop;
            }
            if (videoInput == редактируемыеТочкиСоответствия.Камера) { // можно редактировать выходную камеру
                if (вводЗаблокирован) {
                    return Cursors.WaitCursor;
                } else {
                    return MyCursors.Cross;
                }
            } else { // не можем установить точки для других камер, но можем посмотреть
                if (редактируемыеТочкиСоответствия.Камера.УправляемаяPTZКамера.Equals(videoInput.Маркер)) {
                    return Cursors.Default;
                } else {
                    return MyCursors.NoDrop;
                }
            }
        }

        /// <summary>
        /// New buttons are created on each call and disposed in скрытьКнопкиУправления, so the two
        /// calls must stay paired.
        /// </summary>
        private void показатьКнопкиУправления() {
            button_New = new Button();
            button_New.Text = "Новая";
            button_New.Click += button_New_Click;
            button_New.ForeColor = Color.Blue;

            button_Delete = new Button();
            button_Delete.Text = "Удалить";
            button_Delete.Click += button_Delete_Click;
            button_Delete.ForeColor = Color.Blue;

            button_Set = new Button();
            button_Set.Text = "Задать";
            button_Set.Click += button_Set_Click;
            button_Set.ForeColor = Color.Blue;

            обновитьСостояниеКнопок();

            панельКомманд.Показать(new Control[] { button_New, button_Delete, button_Set });
        }

        /// <summary>
        /// All buttons are disabled when nothing is edited, no PTZ camera resolves or the user
        /// lacks configure rights. Otherwise "Новая" needs fewer than 20 points and none left
        /// unset, so with 20 points it is disabled. "Удалить" and "Задать" need at least one point.
        /// </summary>
        private void обновитьСостояниеКнопок() {
            if (редактируемыеТочкиСоответствия == null || УправляемаяКамера == null || !редактируемыеТочкиСоответствия.Камера.МожемНастраивать) {
                button_Delete.Enabled = button_New.Enabled = button_Set.Enabled = false;
            } else {
                button_New.Enabled = редактируемыеТочкиСоответствия.Count < 20 && редактируемыеТочкиСоответствия.НетНеЗаданныхТочек;
                button_Delete.Enabled = button_Set.Enabled = редактируемыеТочкиСоответствия.Count > 0;
            }
        }

        private void скрытьКнопкиУправления() {
            панельКомманд.Убрать();

            button_New.Dispose();
            button_Delete.Dispose();
            button_Set.Dispose();
        }

        //--------------------обработчики кнопок------------------
        private void button_New_Click(object sender, EventArgs e) {
            // Returns when there is no stationary cell, because a new point could not be shown or
            // positioned there.
            if (ячейкаСтационарнойКамеры == null || вводЗаблокирован) {
                return;
            }
            // The new point starts at (2047, 2047), the centre of the 0..4095 range used by
            // обработатьКлик.
            Point положениеМыши = new Point(2047, 2047);
            if (редактируемыеТочкиСоответствия.НетНеЗаданныхТочек) {
                // Points are reread before creating, so the new point is added to the stored list
                // and not to unsaved edits. The cell overlay is then rebuilt to show the new list
                // and whatever ТекущаяТочка now is.
                редактируемыеТочкиСоответствия.прочитатьТочки();
                редактируемыеТочкиСоответствия.создатьНовую(положениеМыши, new ПоложениеПоворотнойКамеры(-1, -1, -1));
                редактируемыеТочкиСоответствия.Камера.Refresh();
                обновитьСостояниеКнопок();
                if (ячейкаСтационарнойКамеры != null) {
                    ячейкаСтационарнойКамеры.установитьСвязанныеТочки(редактируемыеТочкиСоответствия.получитьТочкиСтационарнойКамеры());
                    ячейкаСтационарнойКамеры.назначитьТекущейТочкойСоответствия(редактируемыеТочкиСоответствия.ТекущаяТочка);
                }
            }
        }

        private void заблокироватьВводСМыши() {
            вводЗаблокирован = true;
            button_New.Cursor = button_Delete.Cursor = button_Set.Cursor = Cursors.WaitCursor;
            обновитьСостояниеКнопок();
        }

        private void разблокироватьВводСМыши() {
            вводЗаблокирован = false;
            button_New.Cursor = button_Delete.Cursor = button_Set.Cursor = Cursors.Default;
            // The cursor is re-evaluated at the current mouse position, so the wait cursor is
            // replaced without waiting for the next mouse move.
            AbsoluteCoords mouseAbsoluteCoords = new AbsoluteCoords(Control.MousePosition);
            OnVideoPanelMouseMove(mouseAbsoluteCoords);
            обновитьСостояниеКнопок();
        }

        private void button_Delete_Click(object sender, EventArgs e) {
            if (вводЗаблокирован) {
                return;
            }
            // The deletion is saved at once, and the overlay and buttons are rebuilt from the
            // updated list.
            редактируемыеТочкиСоответствия.удалитьТекущую();
            редактируемыеТочкиСоответствия.сохранитьТочки();
            редактируемыеТочкиСоответствия.Камера.Refresh();
            if (ячейкаСтационарнойКамеры != null) {
                ячейкаСтационарнойКамеры.установитьСвязанныеТочки(редактируемыеТочкиСоответствия.получитьТочкиСтационарнойКамеры());
                ячейкаСтационарнойКамеры.назначитьТекущейТочкойСоответствия(редактируемыеТочкиСоответствия.ТекущаяТочка);
            }
            обновитьСостояниеКнопок();
        }

        private void button_Set_Click(object sender, EventArgs e) {
            if (вводЗаблокирован) {
                return;
            }
            // The constructor throws ArgumentException when there is no PTZ camera, it has no PTZ,
            // its protocol cannot extract coordinates or control rights are missing. The message
            // is logged as an error against the stationary camera, and input is not blocked.
            ПолучательПоложенияПоворотнойКамеры получательПоложенияПоворотнойКамеры = null;
            try {
                получательПоложенияПоворотнойКамеры = new ПолучательПоложенияПоворотнойКамеры(УправляемаяКамера, редактируемыеТочкиСоответствия, секундныйТаймер, logSystem);
            } catch (Exception ex) {
                logSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.Ошибка, редактируемыеТочкиСоответствия.Камера.Маркер));
                return;
            }
            // Input is blocked before the request is sent; ПолучениеПоложенияPTZКамеры unblocks it
            // on both success and timeout.
            заблокироватьВводСМыши();
            получательПоложенияПоворотнойКамеры.получить(ПолучениеПоложенияPTZКамеры);
        }

        /// <summary>
        /// Unblocking comes first, so a timeout also releases input. On success the result is
        /// dropped if editing has ended in the meantime. Otherwise the PTZ position and the
        /// stationary cell's current point are stored into the current point and saved together.
        /// </summary>
        private void ПолучениеПоложенияPTZКамеры(ПолучательПоложенияПоворотнойКамеры sender, ПолучательПоложенияПоворотнойКамеры.АргуметыПолученияПоложения args) {
            разблокироватьВводСМыши();
            if (args.ПревышеноВремяОжиданияПриходаОтвета) {
                string msg = "Ошибка получения данных о положении поворотной камеры \"" + УправляемаяКамера + "\". Превышено время ожидания ответа.";
                МаркерИсточника источникСобытий = null;
                if (редактируемыеТочкиСоответствия != null && редактируемыеТочкиСоответствия.Камера != null) {
                    источникСобытий = редактируемыеТочкиСоответствия.Камера.УправляемаяPTZКамера;
                }
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Предупреждение, источникСобытий));
            } else {
                if (редактируемыеТочкиСоответствия == null) {
                    return;
                }
                редактируемыеТочкиСоответствия.задатьПоложениеПоворотнойКамеры(args.ПоложениеПоворотнойКамеры);
                if (ячейкаСтационарнойКамеры != null) {
                    редактируемыеТочкиСоответствия.задатьТочкуСтационарнойКамеры(ячейкаСтационарнойКамеры.ОтносительныеКоординатыТекущейТочки);
                }
                редактируемыеТочкиСоответствия.сохранитьТочки();
                обновитьСостояниеКнопок();
            }
        }

        /// <summary>
        /// Events from a set other than the one being edited are ignored. Otherwise points are
        /// reread, and the overlay is rebuilt and marks the reported index as current.
        /// </summary>
        private void редактируемыеТочкиСоответствия_ТекущаяТочкаСоответствияИзменена(ТочкиСоответствия sender, Int32 индексТекущейТочки) {
            if (sender != редактируемыеТочкиСоответствия) {
                return;
            }
            редактируемыеТочкиСоответствия.прочитатьТочки();
            if (ячейкаСтационарнойКамеры != null) {
                ячейкаСтационарнойКамеры.установитьСвязанныеТочки(редактируемыеТочкиСоответствия.получитьТочкиСтационарнойКамеры());
                ячейкаСтационарнойКамеры.назначитьТекущейТочкойСоответствия(индексТекущейТочки);
            }
            обновитьСостояниеКнопок();
        }

    } // класс МеханизмРедактированияТочекСоответствия

    /// <summary>
    /// Performs one PTZ position request. The constructor validates the camera, получить sends the
    /// GetPTZ commands and starts listening, and the first of two outcomes wins. Either a PTZ3
    /// answer for this camera has a Mask the extractor decodes, or MaxTime timer ticks pass. The
    /// winner unsubscribes both events and calls the handler with either (pan, tilt, 0) or the
    /// timeout flag.
    /// </summary>
    public class ПолучательПоложенияПоворотнойКамеры {

        public delegate void ПолучениеПоложенияPTZКамерыHandler(ПолучательПоложенияПоворотнойКамеры sender, АргуметыПолученияПоложения args);

        public const int Delay = 1;
        public const int Priority = 0;

        private ILogSystem logSystem;
        private Видеовход камера;
        private ТочкиСоответствия точкиСоответствия;
        private ПолучениеПоложенияPTZКамерыHandler handler;
        /// <summary>
        /// Serialises the answer handler and the timer handler so they never run their checks and
        /// Dispose at the same time.
        /// </summary>
        private NamedObject syncRoot = new NamedObject("ПолучательПоложенияПоворотнойКамеры");
        private IТаймер секундныйТаймер;
        /// <summary>
        /// Ticks counted since получить; it is reset there and compared with MaxTime.
        /// </summary>
        private Int32 tickCount;
        private const Int32 MaxTime = 8; // время ожидания ответа, секунд.
        private PTZ.IЭкстракторКоординат экстрактор;

        public ПолучательПоложенияПоворотнойКамеры(Видеовход камера, ТочкиСоответствия точкиСоответствия, IТаймер секундныйТаймер, ILogSystem logSystem) {
            if (камера == null) {
                throw new ArgumentException("Не задана или не подключена управляемая поворотная камера.");
            }
            if (камера.PTZ == null) {
                throw new ArgumentException("Управляемая камера не сконфигурирована как поворотная или сконфигурирована неверно.");
            }
            экстрактор = камера.PTZ.ЭкстракторКоординат;
            if (экстрактор == null) {
                throw new ArgumentException("Протокол управления камеры \"" + камера + "\" не поддерживает получение позиций.");
            }
            if (!камера.МожемУправлять) {
                throw new ArgumentException("Недостаточно прав для управления камерой \"" + камера + "\".");
            }
            this.камера = камера;
            this.точкиСоответствия = точкиСоответствия;
            this.секундныйТаймер = секундныйТаймер;
            this.logSystem = logSystem;
        }

        /// <summary>
        /// The handler is stored and the answer event is subscribed before the packet is sent, so
        /// an immediate reply is not missed. The timeout count starts only after sending.
        /// </summary>
        public void получить(ПолучениеПоложенияPTZКамерыHandler handler) {
            this.handler = handler;
            ptz.Command[] commands = камера.PTZ.GetPTZ();
            CommandPackage package = new CommandPackage();
            foreach (ptz.Command com in commands) {
                package.AddCommand(com);
            }
            камера.Сервер.ПолучилиPTZ3Ответ += Сервер_ПолучилиPTZ3Ответ;
            камера.Сервер.послатьПакетPTZКоманд(камера.ПорядковыйНомер, 1, 0, package.GetBytes());
            секундныйТаймер.Tick += секундныйТаймер_Tick;
            tickCount = 0;
        }

        /// <summary>
        /// Answers for other camera numbers on the same server are ignored. Each command with a
        /// non-empty Mask is passed to the extractor, and an extractor exception is logged as a
        /// warning before the next command is tried.
        /// </summary>
        private void Сервер_ПолучилиPTZ3Ответ(TControlClient sender, PTZ3CommandsPacket commandsPacket) {
            using (TimedLock timedLock = TimedLock.Lock(syncRoot)) {
                if (камера.ПорядковыйНомер != commandsPacket.CamNo) {
                    return;
                }
                CommandPackage package = new CommandPackage(commandsPacket.data);
                for (Int32 i = 0; i < package.CommandCountInPackage; i++) {
                    if (package[i].Mask == null || package[i].Mask.Length == 0) {
                        continue;
                    }
                    Double pan, tilt;
                    bool смогли = false;
                    try {
                        смогли = экстрактор.получитьКоординаты(package[i].Mask, out pan, out tilt);
                    } catch (Exception ex) {
                        string msg = ex.Message;
                        logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Предупреждение, камера.УправляемаяPTZКамера));
                        continue;
                    }
                    if (смогли) {
                        Dispose();
                        АргуметыПолученияПоложения aргументы = new АргуметыПолученияПоложения(new ПоложениеПоворотнойКамеры(pan, tilt, 0), false);
                        handler(this, aргументы);
                    }
                }
            }
        }

        private void Dispose() {
            секундныйТаймер.Tick -= секундныйТаймер_Tick;
            камера.Сервер.ПолучилиPTZ3Ответ -= Сервер_ПолучилиPTZ3Ответ;
        }

        /// <summary>
        /// Example: with MaxTime 8, ticks 1 to 7 return early and the 8th tick times out. The
        /// handler then gets position (0, 0, 0) with the timeout flag set.
        /// </summary>
        private void секундныйТаймер_Tick(object sender, EventArgs e) {
            using (TimedLock timedLock = TimedLock.Lock(syncRoot)) {
                if (++tickCount < MaxTime) {
                    return;
                }
                Dispose();
                АргуметыПолученияПоложения aргументы = new АргуметыПолученияПоложения(new ПоложениеПоворотнойКамеры(0, 0, 0), true);
                handler(this, aргументы);
            }
        }

        public class АргуметыПолученияПоложения {
            public ПоложениеПоворотнойКамеры ПоложениеПоворотнойКамеры;
            public bool ПревышеноВремяОжиданияПриходаОтвета;

            public АргуметыПолученияПоложения(ПоложениеПоворотнойКамеры положениеПоворотнойКамеры, bool превышеноВремяОжиданияПриходаОтвета) {
                ПоложениеПоворотнойКамеры = положениеПоворотнойКамеры;
                ПревышеноВремяОжиданияПриходаОтвета = превышеноВремяОжиданияПриходаОтвета;
            }
        } // АргуметыПолученияПоложения

    } // ПолучательПоложенияПоворотнойКамеры

} // namespace
