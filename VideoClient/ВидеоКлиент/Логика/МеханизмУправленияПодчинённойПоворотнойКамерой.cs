/*
 * Turns a rectangle drawn on a stationary camera's video cell into a PTZ command for the camera
 * linked to it. обработать first runs a chain of checks: the cell exists, the linked camera is
 * found and reachable, its server supports the feature, and its PTZ can report position. Each
 * failing check returns false, and some also log an event. It then scales the rectangle to 0..4095
 * cell-relative units, fetches the source's ДиспетчерПодчинённойКамеры and flashes the validity
 * zone when the rectangle leaves it. Finally it builds the commands and sends them to the server
 * as one package. A nested helper, attached to the cell as a service, drives the flashing from a
 * WinForms timer.
 */
using System;
using System.ComponentModel.Design;
using System.Threading;
using System.Drawing;
using Domination.Drawing;
namespace ВидеоКлиент.Логика
{
    /// <summary>
    /// Механизм управления подчинённой поворотной камерой.
    /// </summary>
    public class МеханизмУправленияПодчинённойПоворотнойКамерой
    {
        #region Процедуры
        public bool обработать( AbsoluteRectangle zoomRect, Domination.VideoOutput.IVideoCell ячейка )
        {
            // A false result means the request was not handled here. true is returned once a
            // command is sent, and also when calculation fails, because that failure is logged
            // instead.
            if (ячейка == null)
            {
                return false;
            }
            ВидеоКлиент.Imp.Видеовход источник = ячейка.Tag as ВидеоКлиент.Imp.Видеовход;
            if (источник == null || !источник.ИспользоватьУправляемуюPTZКамеру)
            {
                return false;
            }
            if (источник.УправляемаяPTZКамера.IsEmpty())
            {
                return false;
            }

            ВидеоКлиент.Imp.Видеовход управляемаяКамера = ВидеоКлиент.Imp.Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, источник.УправляемаяPTZКамера, true) as ВидеоКлиент.Imp.Видеовход;
            if (управляемаяКамера == null)
            {
                string messageText = "Внимание! Связанная с камерой \"" + источник + "\" управляемая камера  недоступна.";
                источник.Сервер.LogSystem.log_добавитьСобытие(new vi.Событие(messageText, vi.ТипСобытияEnum.СерьезноеСобытие, источник.Маркер, null));
                return false;
            }
            if (!источник.проверитьДоступностьУправляемойPTZКамеры(управляемаяКамера))
            {
                return false;
            }
            if (!управляемаяКамера.Сервер.Версия.ПоддерживаемPTZ3)
            {
                string messageText = "Внимание! Сервер \"" + управляемаяКамера.Сервер + "\" c поворотной камерой \"" + управляемаяКамера + "\" не поддерживает управление поворотными камерами через стационарные.";
                управляемаяКамера.Сервер.LogSystem.log_добавитьСобытие(new vi.Событие(messageText, vi.ТипСобытияEnum.СерьезноеСобытие, управляемаяКамера.Сервер.Маркер, null));
                return false;
            }
            if (управляемаяКамера.PTZ == null || !управляемаяКамера.PTZ.ПоддерживаемПолучениеТекущегоПоложения)
            {
                string messageText = "Внимание! Камера \"" + управляемаяКамера + "\" не настроена как поворотная, либо настроена неверно.";
                управляемаяКамера.Сервер.LogSystem.log_добавитьСобытие(new vi.Событие(messageText, vi.ТипСобытияEnum.СерьезноеСобытие, управляемаяКамера.Маркер, null));
                return false;
            }
            
            // From here on the rectangle is in relative units, where 4095 spans the full width or
            // height of the cell.
            zoomRect = GetRelativeCoords(zoomRect, ячейка.GetCellBoundsInScreenCoords(false), X_Y_WHOLE);


            ДиспетчерПодчинённойКамеры расчётчик = источник.получитьДиспетчерПодчинённойКамеры(управляемаяКамера);
            if (расчётчик == null)
            {
                return false;
            }

            // Leaving the zone only triggers the visual warning; the command is still built and
            // sent below.
            bool проверкаЗоныВалидностиSuccess = проверкаЗоныВалидности(расчётчик.ЗонаВалидности, zoomRect);

            ячейка.ПоказыватьЗонуВалидности(!проверкаЗоныВалидностиSuccess, расчётчик.ЗонаВалидности);
            if (!проверкаЗоныВалидностиSuccess)
            {
                // подписаться на несколько тиков и потом удалить и отписаться.
                ВыключательЗоныВалидностиНаЯчейке выключатель = (ВыключательЗоныВалидностиНаЯчейке) ((IServiceProvider) ячейка).GetService( typeof( ВыключательЗоныВалидностиНаЯчейке ) );
                // The helper lives on the cell as a service, so repeated requests reuse one timer
                // instead of starting another.
                if( выключатель  == null )
                {
                    выключатель = new ВыключательЗоныВалидностиНаЯчейке(ячейка);
                    ((IServiceContainer) ячейка).AddService( typeof( ВыключательЗоныВалидностиНаЯчейке ), выключатель ); 
                }
                // Restarts the two-second countdown; if the timer is already running, only the
                // tick count is reset.
                выключатель.выключитьЧерез( 2 );
            }

            ptz.Command[] commandList = null;
            try
            {
                // Any exception from the native transform, the lazily created ZoomCalculator or
                // PTZ command construction ends up here. It is logged through the mechanism's own
                // log, not the server's.
                commandList = построитьКоманду(управляемаяКамера, расчётчик, zoomRect);
            }
            catch (Exception ex)
            {
                string messageText = "Ошибка вычисления положения камеры \"" + управляемаяКамера + "\" : " + ex.Message;
                logSystem.log_добавитьСобытие(new vi.Событие(messageText, vi.ТипСобытияEnum.НекритичнаяОшибка, управляемаяКамера.Маркер, null));
                return true;
            }

            ptz.CommandPackage cmdPackage = new ptz.CommandPackage();
            foreach (ptz.Command cmd in commandList)
            {
                cmdPackage.AddCommand(cmd);
            }

            // Packages for the SamsungSPC protocol get RepeatCount set to CMD_REPEAT_COUNT (2);
            // other protocols keep the package default.
            if( управляемаяКамера.PTZ_Протокол == PTZ.ProtocolType.SamsungSPC )
            {
                cmdPackage.RepeatCount = CMD_REPEAT_COUNT;
            }
            управляемаяКамера.Сервер.послатьПакетPTZКоманд( управляемаяКамера.ПорядковыйНомер, delay, 0, cmdPackage.GetBytes());
            return true;
        }

        /// <summary>
        /// Blinks the validity zone on one cell for a limited time, then hides it and removes
        /// itself from the cell's services.
        /// </summary>
        private class ВыключательЗоныВалидностиНаЯчейке
        {
            public ВыключательЗоныВалидностиНаЯчейке( Domination.VideoOutput.IVideoCell ячейка )
            {
                this.ячейка = ячейка;
                timer = new System.Windows.Forms.Timer();
                timer.Tick += new EventHandler( timer_Tick );
                timer.Interval = 300;
            }

            public void выключитьЧерез( int секунд )
            {
                // Uses integer division: 2 seconds at a 300 ms interval give 2000 / 300 = 6 ticks.
                тиковОсталось = секунд * 1000 / timer.Interval;
                if( !подписаныНаТики )
                {
                    timer.Start();
                    подписаныНаТики = true;
                }
            }

            void  timer_Tick(object sender, EventArgs e)
            {
                // With 6 ticks the count goes 5, 4, 3, 2, 1, showing the zone on odd counts and
                // hiding it on even ones; the sixth tick reaches 0 and stops.
                if( --тиковОсталось > 0 )
                {
                    // инвертация
                    ячейка.ПоказыватьЗонуВалидности( тиковОсталось % 2 != 0 );
                }
                else  // останов
                {
                    timer.Stop();
                    // The timer is disposed here and the service removed below, so the next
                    // request creates a fresh helper.
                    timer.Dispose();
                    подписаныНаТики = false;
                    ячейка.ПоказыватьЗонуВалидности( false );
                    ((IServiceContainer) ячейка).RemoveService( typeof( ВыключательЗоныВалидностиНаЯчейке) ); 
                }
            }
        
            #region Закрытые поля
            private Domination.VideoOutput.IVideoCell ячейка;
            private int тиковОсталось;      // = секунд * 1000 / timer.Interval
            private bool подписаныНаТики;
            private System.Windows.Forms.Timer timer;
            #endregion
        }
        #endregion
        #region Открытые методы
        static public AbsoluteRectangle GetRelativeCoords(AbsoluteRectangle rect, System.Drawing.Rectangle boundsRect, int relativeCoordsScale)
        {
            // A zero-sized cell would mean dividing by zero, so AbsoluteRectangle.Empty is
            // returned instead.
            if (boundsRect.Width == 0 || boundsRect.Height == 0)
                return AbsoluteRectangle.Empty;

            float X = ((float)(rect.X - boundsRect.X)) / boundsRect.Width;
            float Y = ((float)(rect.Y - boundsRect.Y)) / boundsRect.Height;
            float Width = ((float)(rect.Width)) / boundsRect.Width;
            float Height = ((float)(rect.Height)) / boundsRect.Height;
            // Each value is capped at 1 before scaling, with no lower limit. Example: rect.X 150,
            // bounds X 100 and width 400 give 50/400 = 0.125, and 0.125 × 4095 = 511.875 truncates
            // to 511.
            return new AbsoluteRectangle((int)(Math.Min(1, X) * relativeCoordsScale), (int)(Math.Min(1, Y) * relativeCoordsScale),
                (int)(Math.Min(1, Width) * relativeCoordsScale), (int)(Math.Min(1, Height) * relativeCoordsScale));
        }

        #endregion
        #region Закрытые методы
        private static bool проверкаЗоныВалидности(Rectangle зонаВалидности, AbsoluteRectangle zoomRect)
        {
            // The rectangle must lie wholly inside the zone; touching an edge still counts as
            // inside.
            return zoomRect.Left >= зонаВалидности.Left && zoomRect.Right <= зонаВалидности.Right &&
                   zoomRect.Top >= зонаВалидности.Top && zoomRect.Bottom <= зонаВалидности.Bottom;
        }

        private ptz.Command[] построитьКоманду(ВидеоКлиент.Imp.Видеовход управляемаяPTZКамера, ДиспетчерПодчинённойКамеры диспетчерПодчинённойКамеры, AbsoluteRectangle zoomRect)
        {
            double pan, tilt;
            double zoom = 0;
            const double minimalScale = 8;//для такого порога масштаб попадает в норму

            // Both sides must exceed 8 relative units for a zoomed move; otherwise only pan and
            // tilt are set, aimed at the rectangle's top-left corner.
            if (zoomRect.Width > minimalScale && zoomRect.Height > minimalScale)
            {
                диспетчерПодчинённойКамеры.SolvePanTiltZoom(zoomRect.Left, zoomRect.Top, zoomRect.Right, zoomRect.Bottom, out pan, out tilt, out zoom);                
                return управляемаяPTZКамера.PTZ.SetPTZ(pan, tilt, zoom);
            }
            else
            {
                диспетчерПодчинённойКамеры.SolvePanTilt(zoomRect.Left, zoomRect.Top, out pan, out tilt);
                return управляемаяPTZКамера.PTZ.SetPTZ(pan, tilt);
            }
        }
        #endregion

        public МеханизмУправленияПодчинённойПоворотнойКамерой(ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов, vi.ILogSystem logSystem)
        {
            this.диспетчерСерверов = диспетчерСерверов;
            this.logSystem = logSystem;
        }

        #region Закрытые поля
        private ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов;
        vi.ILogSystem logSystem;
        /// <summary>
        /// Passed as the delay argument with every PTZ package this mechanism sends.
        /// </summary>
        public const int delay = 5;
        #endregion
        private const int CMD_REPEAT_COUNT = 2;
        private const int X_Y_WHOLE = 4095;
    }
}
