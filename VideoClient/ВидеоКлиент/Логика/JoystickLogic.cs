/*
 * Drives the PTZ camera currently returned by getCamera from a joystick device. The constructor
 * builds the device from the settings and subscribes to its pan/tilt and zoom events. Each event
 * converts the stick position into a command and a speed scaled by the configured maximum, sends
 * it to the camera and echoes it to the "joystick" CLI log. Dispose releases the device.
 */
using System;

using Domination.Net;

using ВидеоКлиент.Imp;

using vi;

namespace ВидеоКлиент.Логика
{
    public class JoystickLogic
    {
        private readonly JoystickSettings joystickSettings;
        private readonly ILogSystem logSystem;
        /// <summary>
        /// Queried on every stick event, so commands follow whichever camera is current at that
        /// moment.
        /// </summary>
        private readonly Func<IВидеовход> getCamera;

        private JoystickDevice joystick;
        private readonly Action<string> cliLog;

        public JoystickLogic(JoystickSettings joystickSettings, ILogSystem logSystem, Func<IВидеовход> getCamera, CLIDispatcher cliDispatcher)
        {
            this.joystickSettings = joystickSettings;
            this.logSystem = logSystem;
            this.getCamera = getCamera;
            cliLog = cliDispatcher.AddLogger("joystick");
            CreateJoystick();
        }

        private void CreateJoystick()
        {
            // Releases any earlier device, so recreating the joystick never leaves two devices
            // raising events.
            Dispose();
            // With no settings no device exists, and the handlers never fire.
            if (joystickSettings == null)
                return;
            try
            {
                joystick = new JoystickDevice(joystickSettings.Id);
                joystick.Precision = joystickSettings.Precision;
                joystick.MaxDeviation = 16;
                joystick.PanTilt += JoystickOnPanTilt;
                joystick.Zoom += JoystickOnZoom;
            }
            catch (Exception ex)
            {
                // A device that can't be opened is reported as an event and leaves joystick null.
                // The client then runs on without joystick control.
                logSystem.log_добавитьСобытие(new Событие("Ошибка подключения джойстика: " + ex.Message,
                            ТипСобытияEnum.УмеренныйВажнойности));
            }
        }

        private void JoystickOnZoom(JoystickDevice.PTZPosition position)
        {
            var camera = getCamera();
            // The stick is ignored when there is no current camera or the camera has no PTZ.
            if (camera == null || !camera.IsPTZ)
                return;

            // Period is set from the current camera's pan/tilt interval on each event, so it
            // tracks camera switches.
            joystick.Period = camera.PanTiltTimeInterval;
            var zs = position.ToZoomAndSpeed(joystickSettings.ZoomMaxSpeed);
            camera.command_zoom(zs.Item1, zs.Item2, false);
            cliLog(string.Format("Zoom {{{0}}} zoom = {1}, speed = {2}", position, zs.Item1, zs.Item2));
        }

        private void JoystickOnPanTilt(JoystickDevice.PTZPosition position)
        {
            var camera = getCamera();
            if (camera == null || !camera.IsPTZ)
                return;

            joystick.Period = camera.PanTiltTimeInterval;
            var zs = position.ToDirectionAndSpeed(joystickSettings.PanTiltMaxSpeed);

            camera.command_pantilt(zs.Item1, zs.Item2, false);
            cliLog(string.Format("PanTilt {{{0}}} direction = {1}, speed = {2}", position, zs.Item1, zs.Item2));
        }

        public void Dispose()
        {
            if (joystick == null)
                return;
            joystick.Dispose();
            joystick = null;
        }
    }
}
