using ВидеоКлиент.Imp.Onvif;

namespace ВидеоКлиент.Imp
{
    /// <summary>The ONVIF settings dialog's results taken over by the camera.</summary>
    public partial class IPКамера
    {
        /// <summary>
        /// The search for ONVIF cameras on the server's network (its editor opens the finder; the camera chosen there
        /// gives this one its address, ports, account and streams); shows the camera's ONVIF address.
        /// </summary>
        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Найти камеру Onvif")]
        [System.ComponentModel.Editor(typeof(utils.Editors.FindOnvifКамеруEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string НайтиКамеруOnvif => IP + ":" + PortOnvif;

        /// <summary>
        /// The streams chosen in the ONVIF dialog (null: unchanged, empty: the second stream off),
        /// the number of inputs and relays the server polls, and the camera's ONVIF data (profile,
        /// services) saved to the server.
        /// </summary>
        public void GrabOnvifSettings(string url1, string url2, int digitalInputsCount, int relaysCount, IOnvifManager onvifManager)
        {
            if (url1 != null)
                URL = url1;
            if (url2 != null)
                URL2 = url2;
            изменитьНастройку("gpio.numinpins", digitalInputsCount);
            изменитьНастройку("gpio.numoutpins", relaysCount);
            if (onvifManager == null)
                return;
            if (OnvifCameraDispatcher.OnvifCameraManager != onvifManager)
                OnvifCameraDispatcher.OnvifCameraManager = onvifManager;
            OnvifCameraDispatcher.SaveOnvifManagerToServer();
        }

        /// <summary>
        /// The inputs and relays as the camera is now set (after the dialog sent them): the pins
        /// follow their number, a relay's ONVIF token makes its output switched through ONVIF
        /// (GPIOOnvifOutPin), and their states are read again.
        /// </summary>
        public void GrabOnvifGPIO(DigitalInputConfig[] digitalInputs, RelayConfig[] relays)
        {
            for (int i = 0; i < (relays?.Length ?? 0); i++)
                изменитьНастройку("gpio.outpins.[" + i + "].token", relays[i].Token);
            изменитьНастройку("gpio.numinpins", digitalInputs?.Length ?? 0);
            изменитьНастройку("gpio.numoutpins", relays?.Length ?? 0);
            GPIO.ResetStates();
        }
    }
}
